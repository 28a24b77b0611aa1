/*
 * Enumerates every achievement the game tracks, from combo, accuracy and score goals to play-time,
 * streak, social, challenge, level, leaderboard and per-song goals. No member has an explicit
 * value, so each one's integer is its position in the declaration, starting at 0.
 */
namespace RhythmDestruction_Windows.Source.Menu
{
    public enum ACHIEVEMENTS
    {
        /// <summary>
        /// Values start at 0 here and run to 88 at PLATINUM_MACHINERHYTHM, for 89 members in all.
        /// </summary>
        FULL_COMBO_T1_ACHIEVEMENT,
        FULL_COMBO_T2_ACHIEVEMENT,
        FULL_COMBO_T3_ACHIEVEMENT,
        FULL_COMBO_T4_ACHIEVEMENT,
        PERCENT_90_ACHIEVEMENT,
        PERCENT_95_ACHIEVEMENT,
        PERCENT_100_ACHIEVEMENT,
        PERCENT_100_T5_ACHIEVEMENT,
        SCORE_300K_ACHIEVEMENT,
        PASS_5_IN_A_ROW,
        PASS_10_IN_A_ROW,
        PASS_25_IN_A_ROW,
        PLAYTIME_5_HOURS,
        PLAYTIME_10_HOURS,
        PLAYTIME_25_HOURS,
        PLAYTIME_100_HOURS,
        PASS_ALL_SONGS,
        PASS_100_SONGS,
        PASS_1000_SONGS,
        PLAY_EVERY_STAGE_10_TIMES,
        PLAY_A_SINGLE_STAGE_100_TIMES,
        BEAT_FRIENDS_SCORE,
        BEFRIEND_SOMEONE,
        GET_10_FRIENDS,
        BEST_OVERALL_OF_10_FRIENDS,
        PLAY_5_CONSECUTIVE_DAYS_IN_A_ROW,
        PLAY_10_CONSECUTIVE_DAYS_IN_A_ROW,
        POST_A_SCORE_ON_FACEBOOK,
        UPLOAD_A_SCORE_TO_LEADERBOARDS,
        VIEW_CREDITS,
        AVG_90_ON_ALL_SONGS,
        AVG_95_ON_ALL_SONGS,
        AVG_99_ON_ALL_SONGS,
        AVG_100_ON_ALL_SONGS,
        REACH_TOP_100_ON_A_SONG,
        REACH_TOP_25_ON_A_SONG,
        REACH_NUM_1_ON_A_SONG,
        REACH_NUM_100_OVERALL,
        REACH_NUM_25_OVERALL,
        REACH_NUM_1_OVERALL,
        PASS_VAE_VICTIS_AND_EPILOGUE,
        FIRE_NO_SHOTS_ON_T5,
        FULL_COMBO_WITH_NO_PERFECTS,
        PASS_A_STAGE_WITH_VOLUME_AT_0,
        EQUIP_4_MEDALS,
        SEND_A_CHALLENGE,
        PLAY_10_CHALLENGES_AGAINST_SAME_PLAYER,
        REACH_LV_2,
        REACH_LV_5,
        REACH_LV_10,
        REACH_LV_20,
        WIN_10_CHALLENGES_IN_A_ROW,
        WIN_100_CHALLENGES,
        WIN_CHALLENGE_AGAINST_IDLE_OPPONENT,
        WIN_A_CHALLENGE_AGAINST_PLAYERS_10_LEVELS_LOWER,
        DEFEAT_OPPONENT_WITH_NEW_PB_OVER_85,
        LOSE_CHALLENGE_WITH_NEW_PB_OVER_85,
        AFTER_50_CHALLENGES_WIN_LOSS_RATIO_50,
        AFTER_50_CHALLENGES_WIN_LOSS_RATIO_75,
        DEFEAT_OPPONENT_5_LEVELS_HIGHER,
        CHALLENGE_LEADER_TOP_100,
        CHALLENGE_LEADER_TOP_25,
        CHALLENGE_LEADER_TOP_5,
        CHALLENGE_LEADER_NUM_1,
        BETTER_THAN_RUU,
        GOALS_SUPREMACY,
        GOALS_DYNAMO,
        GOALS_WHO,
        GOALS_LANDOFTHELOST,
        GOALS_ESPERANZA,
        GOALS_OASIS,
        GOALS_THEMESSAGE,
        GOALS_YOUBRINGTHERAIN,
        GOALS_TEMPO,
        GOALS_MACHINERHYTHM,
        GOALS_GOALIE,

        /// <summary>
        /// Its integer comes after all the GOALS members rather than next to the other full-combo
        /// tiers, so inserting any member above it shifts its value and the value of every later
        /// member.
        /// </summary>
        FULL_COMBO_T5_ACHIEVEMENT,

        KICKSTARTER,

        TOURNAMENT_CHAMP,

        /// <summary>
        /// The PLATINUM members follow the GOALS song list, except that GOALS_GOALIE has no
        /// PLATINUM counterpart.
        /// </summary>
        PLATINUM_SUPREMACY,
        PLATINUM_DYNAMO,
        PLATINUM_WHO,
        PLATINUM_LANDOFTHELOST,
        PLATINUM_ESPERANZA,
        PLATINUM_OASIS,
        PLATINUM_THEMESSAGE,
        PLATINUM_YOUBRINGTHERAIN,
        PLATINUM_TEMPO,
        PLATINUM_MACHINERHYTHM

    }
}
