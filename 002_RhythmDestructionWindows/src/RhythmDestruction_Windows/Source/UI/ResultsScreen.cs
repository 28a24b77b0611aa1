/*
 * Shows the end-of-stage results screen. It tallies each note's grade, timing offset and proximity
 * bonus along with the collected powerups. In online Normal mode it then uploads the result,
 * unlocks achievements named by markers in the server reply, posts per-song goals and fetches
 * leaderboard rows. OnScreenLoad resets the tallies, creates the note list and calls PrepForShow,
 * which must run before UploadScore because the upload and CheckForGoals read the counts, flags
 * and notes it fills in. The finishedLoading flag holds back input, mouse handling and the star
 * display until the upload finishes, or sets them free at once for offline or non-Normal plays.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Menu;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Net;
using RhythmDestruction_Windows.Source.Map;
using RhythmDestruction_Windows.Source.Audio;
using RhythmDestruction_Windows.Source.Player;

namespace RhythmDestruction_Windows.Source.UI
{
    public class ResultsScreen : MenuScreen
    {
        /// <summary>
        /// Index into MediaManager.ContentList for the results panel drawn at screenOffset;
        /// spriteIdx holds the full-screen backdrop drawn beneath it.
        /// </summary>
        private int bgIndex;

        /// <summary>
        /// Notes gathered from the song in PrepForShow; CheckForGoals walks this list and
        /// PrepForHide empties it on exit. OnScreenLoad creates the list, so PrepForShow must not
        /// run before it.
        /// </summary>
        private List<Note> notes;

        /// <summary>
        /// Goal indices, 0 to 4, met on this play. CheckForGoals rebuilds the list only when the
        /// profile is online and the stage was passed. UploadScore then posts each index and hands
        /// the list to LevelGoalManager.
        /// </summary>
        private List<int> goalsCompleted;

        /// <summary>
        /// Grade tallies: a grade of 1 counts as fantastic, 2 as excellent, 3 as decent, and MISS
        /// or NO_GRADE as a miss. Secondary notes add to the same counters, so a two-button note
        /// can count twice.
        /// </summary>
        int numFantastic = 0;
        int numExcellent = 0;
        int numDecent = 0;
        int numMiss = 0;
        /// <summary>
        /// Percentage from RhythmEngine; it sets the star grade in Draw, feeds the challenge total
        /// and is tested against 95 in every song's goal 3.
        /// </summary>
        float percentScore = 0;

        /// <summary>
        /// Sum of absolute primary and secondary offsets, divided by the note count and rounded at
        /// the end of PrepForShow.
        /// </summary>
        double avgMillisecondsOffBeat = 0;

        /// <summary>
        /// Average proximity bonus. A bonus of -1 counts as 0, and a note with a secondary adds its
        /// bonus twice before the sum is divided by the note count.
        /// </summary>
        float avgProxBonus = 0;

        /// <summary>
        /// points is RhythmEngine's current score; overallScore is the challenge total computed in
        /// UploadScore.
        /// </summary>
        int points = 0;
        int overallScore = 0;
        /// <summary>
        /// Copied from RhythmEngine.asteroidSectionGrade and weighted by tier in the challenge
        /// total.
        /// </summary>
        float asteroidSectionScore;

        /// <summary>
        /// noShooting is true when no note earned grade 1, 2 or 3 and the player survived.
        /// challengePlayed swaps the play-again button for the challenges button.
        /// </summary>
        bool noShooting = false;
        bool challengePlayed = false;

        /// <summary>
        /// songName is the display title. songNameShort is the lowercased file name, used as the
        /// key for goals, profile lookups and server requests.
        /// </summary>
        string songName = "";
        string songNameShort = "";

        /// <summary>
        /// Starts as the level's stored length; UploadScore replaces it with RhythmEngine.playTime
        /// divided by 1000 before sending it as playTime.
        /// </summary>
        int levelLength;

        LevelObj curLevel;

        /// <summary>
        /// Per-level profile statistics; Draw shows the passed and attempts counts from it when
        /// online.
        /// </summary>
        LevelStatsObj curLevelProfileInfo;

        /// <summary>
        /// True when the player is not dead at the end of the stage; noShooting, the pass streak
        /// and CheckForGoals all depend on it.
        /// </summary>
        bool didWePass = false;

        /// <summary>
        /// Gates Update's animation and mouse handling, HandleInput and the star drawing.
        /// OnScreenLoad sets it for offline or non-Normal plays, and UploadScore sets it once the
        /// upload has gone through.
        /// </summary>
        bool finishedLoading = false;

        /// <summary>
        /// Preformatted text for Draw: the points with thousands commas, and the percent padded to
        /// two decimals inside parentheses.
        /// </summary>
        string pointsString = "";
        string percentString = "";

        /// <summary>
        /// Content indices of the four star images; Draw picks one by percent band.
        /// </summary>
        int bronzeStar;
        int silverStar;
        int goldStar;
        int diamondStar;

        /// <summary>
        /// Five grow-in eases, one per star, plus a single ease that swings the scale of lit stars.
        /// OnScreenLoad nulls both, so Update rebuilds them on each showing.
        /// </summary>
        List<SimpleEase> starScaleEases;

        SimpleEase starExtraEase;

        /// <summary>
        /// challengesButton and playAgainButton share the same position; only the one that matches
        /// challengePlayed is drawn, hovered or clicked.
        /// </summary>
        PopupButton challengesButton;
        PopupButton playAgainButton;
        PopupButton levelSelectButton;
        PopupButton mainMenuButton;

        /// <summary>
        /// Content index of the label image drawn at the panel's top right.
        /// </summary>
        int stageResultsLabelImage;

        /// <summary>
        /// Computed in PrepForShow and read by the goal checks; fullComboBoss covers only boss
        /// notes and lost lives.
        /// </summary>
        bool collectedAllPowerups = false;
        bool gotFullCombo = false;
        bool fullComboBoss = false;

        /// <summary>
        /// Count of collected powerups. bonusBonusPoints sums Points over the collected
        /// PointsPowerup instances.
        /// </summary>
        int numPowerupsCollected = 0;

        int bonusBonusPoints = 0;

        /// <summary>
        /// Lives per level minus the lives left, taken when PrepForShow runs.
        /// </summary>
        int livesLost = 0;


        /// <summary>
        /// Top-left corner of the results panel; the banner and label positions are offsets from
        /// it.
        /// </summary>
        Vector2 screenOffset = new Vector2(80, 40);

        /// <summary>
        /// Highlighted action button: 0 is play again or challenges, 1 is level select, 2 is main
        /// menu. It starts on level select.
        /// </summary>
        int curButton = 1;

        /// <summary>
        /// Rows from the leaderboard reply as name, percent and score; relativeRanking rows carry a
        /// rank as a fourth field.
        /// </summary>
        List<string[]> overallRanking;

        List<string[]> relativeRanking;

        // Is the menu in the middle of buffering down input?
        bool menuBuffered = false;

        /// <summary>
        /// Starts with no menu items and selection 0, sets level select as the previous menu and
        /// turns fog off. Images and buttons are created in Initialize.
        /// </summary>
        public ResultsScreen()
        {
            menuItems = new List<MenuItem>();
            curSelection = 0;
            previousMenuID = MenuManager.LEVEL_SELECT_ID;

            allowFog = false;
        }

        /// <summary>
        /// Loads every image once through MediaManager and keeps the returned indices for Draw. It
        /// then builds four 248 by 45 buttons on the row at y 595. Each callback calls the same
        /// exit method that HandleInput uses, so mouse and keyboard actions follow one path.
        /// </summary>
        public override void Initialize()
        {
            overallRanking = new List<string[]>();
            relativeRanking = new List<string[]>();

            // Load the background
            spriteIdx = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"MenuItems\resultsScreen\BG", 1, 1, 1, 1.0f);

            bgIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"MenuItems\resultsScreen\resultBG", 1, 1, 1, 1.0f);

            int playAgainImg = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"MenuItems\resultsScreen\playAgain", 1, 1, 1, 1.0f);
            int playAgainHilightImg = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"MenuItems\resultsScreen\playAgainHilight", 1, 1, 1, 1.0f);
            int challengesImg = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"MenuItems\resultsScreen\challenges", 1, 1, 1, 1.0f);
            int challengesHilightImg = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"MenuItems\resultsScreen\challengesHilight", 1, 1, 1, 1.0f);
            int levelSelectImg = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"MenuItems\resultsScreen\levelSelect", 1, 1, 1, 1.0f);
            int levelSelectHilightImg = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"MenuItems\resultsScreen\levelSelectHilight", 1, 1, 1, 1.0f);
            int mainMenuImg = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"MenuItems\resultsScreen\mainMenu", 1, 1, 1, 1.0f);
            int mainMenuHilightImg = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"MenuItems\resultsScreen\mainMenuHilight", 1, 1, 1, 1.0f);

            stageResultsLabelImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"MenuItems\resultsScreen\stageResults", 1, 1, 1, 1.0f);

            bronzeStar = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"MenuItems\resultsScreen\grades\bronzeStar", 1, 1, 1, 1.0f);
            silverStar = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"MenuItems\resultsScreen\grades\silverStar", 1, 1, 1, 1.0f);
            goldStar = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"MenuItems\resultsScreen\grades\goldStar", 1, 1, 1, 1.0f);
            diamondStar = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"MenuItems\resultsScreen\grades\diamondStar", 1, 1, 1, 1.0f);

            playAgainButton = new PopupButton("");
            playAgainButton.imgIndex = playAgainImg;
            playAgainButton.imgHighlightIndex = playAgainHilightImg;
            playAgainButton.position = new Vector2(100, 595);
            playAgainButton.width = 248;
            playAgainButton.height = 45;

            // Attempt to re-play the stage
            playAgainButton.callback = () =>
            {
                ReplayStage();
            };

            // There should also be a quick link/button to use the challenges system
            challengesButton = new PopupButton("");
            challengesButton.imgIndex = challengesImg;
            challengesButton.imgHighlightIndex = challengesHilightImg;
            // Same spot as playAgainButton; Update and Draw choose between the two by
            // challengePlayed, so they never appear together.
            challengesButton.position = new Vector2(100, 595);
            challengesButton.width = 248;
            challengesButton.height = 45;

            // Go to the challenge mode
            challengesButton.callback = () =>
            {
                ExitToChallengeMode();
            };

            levelSelectButton = new PopupButton("");
            levelSelectButton.imgIndex = levelSelectImg;
            levelSelectButton.imgHighlightIndex = levelSelectHilightImg;
            levelSelectButton.position = new Vector2(358, 595);
            levelSelectButton.width = 248;
            levelSelectButton.height = 45;

            // Go back to level select
            levelSelectButton.callback = () =>
            {
                ExitToLevelSelect();
            };

            mainMenuButton = new PopupButton("");
            mainMenuButton.imgIndex = mainMenuImg;
            mainMenuButton.imgHighlightIndex = mainMenuHilightImg;
            mainMenuButton.position = new Vector2(615, 595);
            mainMenuButton.width = 248;
            mainMenuButton.height = 45;

            // Go back to the main menu
            mainMenuButton.callback = () =>
            {
                ExitToMainMenu();
            };
        }

        /// <summary>
        /// Computes every tally and flag for the stage that just ended. It reads live engine,
        /// player, powerup and note state, so it must run before any of that is reset. It also
        /// needs notes to exist, which OnScreenLoad ensures. In online Normal mode it ends by
        /// opening a SAVING popup that UploadScore later closes.
        /// </summary>
        public void PrepForShow()
        {
            // Taken from the engine now; UploadScore and Draw recompute lives lost from their own
            // calls instead of reusing this value.
            livesLost = PlayerContainer.LIVES_PER_LEVEL - GameEngine.Instance.GetPlayerLives();
            fullComboBoss = false;
            collectedAllPowerups = false;
            gotFullCombo = false;
            // Any current challenge index other than -1 marks this play as a challenge.
            challengePlayed = !(ProfileManager.Instance.CurrentChallenge == -1);

            // Fresh lists, so Draw shows no rows from an earlier showing before
            // LoadLeaderboardData fills them again.
            overallRanking = new List<string[]>();
            relativeRanking = new List<string[]>();

            // Get the notes from the song and check for achievements, do scoring, etc
            numFantastic = 0;
            numExcellent = 0;
            numDecent = 0;
            numMiss = 0;
            percentScore = 0;
            avgMillisecondsOffBeat = 0;

            avgProxBonus = 0;

            numPowerupsCollected = 0;
            bonusBonusPoints = 0;

            // Counts collected powerups and sums the points of the collected PointsPowerup ones.
            // Example: collected PointsPowerups worth 500 and 250 give bonusBonusPoints 750.
            for (int i = 0; i < PowerupManager.Instance.powerups.Count; i++)
            {
                if (PowerupManager.Instance.powerups[i].collected)
                {
                    numPowerupsCollected++;

                    if (PowerupManager.Instance.powerups[i] is PointsPowerup)
                    {
                        bonusBonusPoints += ((PointsPowerup)PowerupManager.Instance.powerups[i]).Points;
                    }
                }
            }

            // Check to see if they collected all the powerups
            if (numPowerupsCollected >= PowerupManager.Instance.powerups.Count)
            {
                // The test uses >=, so a stage with no powerups counts as all collected, since 0
                // >= 0.
                collectedAllPowerups = true;
            }

            points = RhythmEngine.Instance.CurrentScore;

            asteroidSectionScore = (float)RhythmEngine.Instance.asteroidSectionGrade;

            // The same level, found by current level and tier index, supplies the title, the file
            // name and the length.
            songName = LevelManager.Instance.GetLevel(LevelManager.Instance.GetCurrentLevelIndex(), LevelManager.Instance.GetCurrentTierIndex()).levelTitle;
            songNameShort = LevelManager.Instance.GetLevel(LevelManager.Instance.GetCurrentLevelIndex(), LevelManager.Instance.GetCurrentTierIndex()).fileName.ToLower();

            levelLength = LevelManager.Instance.GetLevel(LevelManager.Instance.GetCurrentLevelIndex(), LevelManager.Instance.GetCurrentTierIndex()).length;

            // curLevel is looked up again from the lowercased file name. Draw and UploadScore read
            // its banner, artist, difficulty, tier and file name.
            curLevel = LevelManager.Instance.GetLevelFromIndex(LevelManager.Instance.GetLevelIndexFromName(songNameShort));

            curLevelProfileInfo = ProfileManager.Instance.GetLevelInfo(songNameShort);

            didWePass = !GameEngine.Instance.GetPlayer().isDead;

            // Inserts a comma every three digits from the right. After an insert at i, the
            // post-decrement and the loop step move i back two places, and the skipped odd-j pass
            // moves it one more, making three. Trace for 1234567: i=4 gives 1234,567; i=2 is
            // skipped; i=1 gives 1,234,567.
            pointsString = points.ToString();
            int j = 0;
            for (int i = pointsString.Length - 3; i > 0; i--, j++)
            {
                if (j % 2 == 0)
                {
                    pointsString = pointsString.Insert(i--, ",");
                }
            }

            // A value with one decimal is padded to two: 9.5 becomes 9.50 and 95.5 becomes 95.50.
            // Values such as 100 or 95.25 are left unchanged before the parentheses are added.
            percentScore = RhythmEngine.Instance.GetScorePercentage();
            percentString = percentScore.ToString();
            if (percentString.Length == 3)
            {
                if (percentString[1] == '.')
                {
                    percentString += "0";
                }
            }
            else if (percentString.Length == 4)
            {
                if (percentString[2] == '.')
                {
                    percentString += "0";
                }
            }

            percentString = "(" + percentString + "%)";

            // fullComboBoss starts true. It is cleared if any life was lost, or if any boss note
            // has a primary or secondary grade of 3, MISS or NO_GRADE.
            fullComboBoss = true;
            if (PlayerContainer.LIVES_PER_LEVEL != GameEngine.Instance.GetPlayerLives())
            {
                fullComboBoss = false;
            }

            // Now grab each note's grade
            for (int i = 0; i < RhythmEngine.Instance.SongNotes.GetNotesCount(); i++)
            {
                // Each note adds its primary grade to the tallies, then its secondary grade when
                // SecondButtonId is not -1. A grade outside 1, 2, 3, MISS and NO_GRADE adds to no
                // counter.
                bool thisIsaBossNote = false;
                if (RhythmEngine.Instance.SongNotes.getNotes(i).isAPartOfBoss == true)
                {
                    thisIsaBossNote = true;
                }
                if (RhythmEngine.Instance.SongNotes.getNotes(i).getGrade() == 1)
                    numFantastic++;
                else if (RhythmEngine.Instance.SongNotes.getNotes(i).getGrade() == 2)
                    numExcellent++;
                else if (RhythmEngine.Instance.SongNotes.getNotes(i).getGrade() == 3)
                {
                    if (thisIsaBossNote == true)
                    {
                        fullComboBoss = false;
                    }

                    numDecent++;
                }
                else if (RhythmEngine.Instance.SongNotes.getNotes(i).getGrade() == Note.MISS ||
                        RhythmEngine.Instance.SongNotes.getNotes(i).getGrade() == Note.NO_GRADE)
                {
                    if (thisIsaBossNote == true)
                    {
                        fullComboBoss = false;
                    }

                    numMiss++;
                }

                // Also check if we have secondary notes
                if (RhythmEngine.Instance.SongNotes.getNotes(i).SecondButtonId != -1)
                {
                    if (RhythmEngine.Instance.SongNotes.getNotes(i).getSecondNoteGrade() == 1)
                        numFantastic++;
                    else if (RhythmEngine.Instance.SongNotes.getNotes(i).getSecondNoteGrade() == 2)
                        numExcellent++;
                    else if (RhythmEngine.Instance.SongNotes.getNotes(i).getSecondNoteGrade() == 3)
                    {
                        if (thisIsaBossNote == true)
                        {
                            fullComboBoss = false;
                        }

                        numDecent++;
                    }
                    else if (RhythmEngine.Instance.SongNotes.getNotes(i).getSecondNoteGrade() == Note.MISS ||
                            RhythmEngine.Instance.SongNotes.getNotes(i).getSecondNoteGrade() == Note.NO_GRADE)
                    {
                        if (thisIsaBossNote == true)
                        {
                            fullComboBoss = false;
                        }

                        numMiss++;
                    }
                }


                // Uses absolute offsets so early and late hits don't cancel out.
                avgMillisecondsOffBeat += Math.Abs(RhythmEngine.Instance.SongNotes.getNotes(i).MSecOff);

                // The Proximity bonus thing
                int localProx = RhythmEngine.Instance.SongNotes.getNotes(i).proximityBonus != -1 ? RhythmEngine.Instance.SongNotes.getNotes(i).proximityBonus : 0;
                // Do the secondary now
                if (RhythmEngine.Instance.SongNotes.getNotes(i).SecondButtonId != -1)
                {
                    // With a secondary, its offset and the same proximity bonus are added again.
                    // Such a note weighs double in the sums, while the divisor below stays the
                    // note count.
                    avgMillisecondsOffBeat += Math.Abs(RhythmEngine.Instance.SongNotes.getNotes(i).SecondaryOff);
                    avgProxBonus += localProx;
                }
                
                avgProxBonus += localProx;

                // Keeps the note for CheckForGoals, which runs later from UploadScore.
                notes.Add(RhythmEngine.Instance.SongNotes.getNotes(i));
            }

            // A full combo needs no decent or missed grade, primary or secondary, and no lost
            // life.
            if (numDecent > 0 ||
                numMiss > 0 ||
                PlayerContainer.LIVES_PER_LEVEL != GameEngine.Instance.GetPlayerLives())
            {
                gotFullCombo = false;
            }
            else
            {
                gotFullCombo = true;
            }

            // True when the player survived and no note was graded 1, 2 or 3, so every note was
            // missed or left ungraded.
            noShooting = (numFantastic == 0 &&
                          numExcellent == 0 &&
                          numDecent == 0 &&
                          didWePass);

            // Get average off
            if (RhythmEngine.Instance.SongNotes.getNumNotes() > 0)
            {
                // Runs only when there are notes; otherwise both sums stay 0. Example: offsets 20,
                // 40 and 31 over three notes average 30.33 and round to 30. Math.Round rounds
                // exact halves to the even neighbour.
                int totalNotes = RhythmEngine.Instance.SongNotes.getNumNotes();
                avgMillisecondsOffBeat /= (RhythmEngine.Instance.SongNotes.getNumNotes());
                avgProxBonus /= (RhythmEngine.Instance.SongNotes.getNumNotes());
                avgMillisecondsOffBeat = Math.Round(avgMillisecondsOffBeat);
                avgProxBonus = (float)Math.Round(avgProxBonus);
            }



            // Only online Normal-mode plays upload. The popup stays up until UploadScore closes
            // it, and Update holds the star animation while any popup is open.
            if (ProfileManager.Instance.GetIsOnline() && LevelSelectScreen.currentlySelectedMode == LevelSelectScreen.GameMode.Normal)
            {
                // Give the popup a popup
                List<PopupButton> buttons = new List<PopupButton>();

                MenuManager.Instance.CreatePopup("Please Wait", "SAVING", buttons);
            }
        }

        /// <summary>
        /// Uploads the play, then unlocks achievements named by medal markers in the reply and
        /// updates the pass streak. It also posts goals and saves challenge data before it closes
        /// the popup, sets finishedLoading and loads the leaderboard. Outside online Normal mode it
        /// does nothing. Without a connection it shows a reconnect popup with this method as the
        /// callback, so the whole upload runs again from the start. Every request is a blocking
        /// HttpPost.
        /// </summary>
        public void UploadScore()
        {
            if (ProfileManager.Instance.GetIsOnline() && LevelSelectScreen.currentlySelectedMode == LevelSelectScreen.GameMode.Normal)
            {
                if (WebManager.Instance.IsConnected())
                {
                    // First store the result in our quick little stat converter
                    LevelResultsObj resultHolder = new LevelResultsObj();
                    // A summary of the play is added to ProfileManager's per-session list before
                    // any request is sent.
                    resultHolder.levelName = songName;
                    resultHolder.livesLost = PlayerContainer.LIVES_PER_LEVEL - GameEngine.Instance.GetPlayerLives();
                    resultHolder.passed = didWePass;
                    resultHolder.percent = percentScore;
                    resultHolder.score = points;
                    resultHolder.fantasticCount = numFantastic;
                    resultHolder.excellentCount = numExcellent;
                    resultHolder.decentCount = numDecent;
                    resultHolder.missCount = numMiss;
                    ProfileManager.Instance.levelsPlayedThisSession.Add(resultHolder);


                    // noShooting on a tier 5 level unlocks this achievement before the server is
                    // contacted.
                    if (noShooting && curLevel.tier == 5)
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.FIRE_NO_SHOTS_ON_T5);
                    }

                    // Must run before the goal posts below because it rebuilds goalsCompleted; it
                    // also resets the current level index.
                    CheckForGoals();

                    // The engine's play time, divided by 1000, replaces the stored level length
                    // for the playTime field.
                    levelLength = RhythmEngine.Instance.playTime / 1000;

                    // Form-style parameters for submitScore.php. The server's grade names map as
                    // follows: phenomenal is numFantastic, acceptable is numExcellent, poor is
                    // numDecent and atrocious is numMiss. enemiesKilled counts every note graded
                    // 1, 2 or 3.
                    string param = "loginName=" + ProfileManager.Instance.GetCurrentProfileName();
                    param += "&password=" + ProfileManager.Instance.GetCurrentPassword();
                    param += "&songName=" + songNameShort;
                    param += "&score=" + percentScore;
                    param += "&points=" + points;
                    param += "&enemiesKilled=" + (numFantastic + numExcellent + numDecent);
                    param += "&playTime=" + levelLength;
                    param += "&passed=" + (didWePass == true ? 1 : 0);
                    param += "&msoff=" + avgMillisecondsOffBeat;
                    param += "&noshooting=" + (noShooting == true ? 1 : 0);
                    param += "&phenomenal=" + numFantastic;
                    param += "&acceptable=" + numExcellent;
                    param += "&poor=" + numDecent;
                    param += "&atrocious=" + numMiss;
                    param += "&avgProx=" + avgProxBonus;

                    // The reply is searched for markers of the form medal[N]. The five full-combo
                    // tier checks below form an else-if chain, so at most one of them unlocks per
                    // upload, and only when no life was lost.
                    string webserverResponse = WebManager.Instance.HttpPost(param, Game1.WEBSERVER + "submitScore.php");

                    // If we died, then we can't unlock the full combo achievement
                    if (livesLost == 0)
                    {
                        // Check for each tier to see if we can unlock that level achievement
                        if (webserverResponse.Contains("medal[" + 0 + "]"))
                        {
                            AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.FULL_COMBO_T1_ACHIEVEMENT);
                        }
                        else if (webserverResponse.Contains("medal[" + 1 + "]"))
                        {
                            AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.FULL_COMBO_T2_ACHIEVEMENT);
                        }
                        else if (webserverResponse.Contains("medal[" + 2 + "]"))
                        {
                            AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.FULL_COMBO_T3_ACHIEVEMENT);
                        }
                        else if (webserverResponse.Contains("medal[" + 3 + "]"))
                        {
                            AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.FULL_COMBO_T4_ACHIEVEMENT);
                        }
                        else if (webserverResponse.Contains("medal[" + 76 + "]"))
                        {
                            AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.FULL_COMBO_T5_ACHIEVEMENT);
                        }
                    }

                    // From here on, each marker is checked on its own, so one reply can unlock
                    // several achievements.
                    if (webserverResponse.Contains("medal[" + 30 + "]"))
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.AVG_90_ON_ALL_SONGS);
                    }

                    if (webserverResponse.Contains("medal[" + 31 + "]"))
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.AVG_95_ON_ALL_SONGS);
                    }

                    if (webserverResponse.Contains("medal[" + 32 + "]"))
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.AVG_99_ON_ALL_SONGS);
                    }

                    if (webserverResponse.Contains("medal[" + 33 + "]"))
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.AVG_100_ON_ALL_SONGS);
                    }


                    if (webserverResponse.Contains("medal[" + 7 + "]"))
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PERCENT_100_T5_ACHIEVEMENT);
                    }

                    if (webserverResponse.Contains("medal[" + 6 + "]"))
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PERCENT_100_ACHIEVEMENT);
                    }

                    if (webserverResponse.Contains("medal[" + 5 + "]"))
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PERCENT_95_ACHIEVEMENT);
                    }

                    if (webserverResponse.Contains("medal[" + 4 + "]"))
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PERCENT_90_ACHIEVEMENT);
                    }

                    if (webserverResponse.Contains("medal[" + 8 + "]"))
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.SCORE_300K_ACHIEVEMENT);
                    }

                    if (webserverResponse.Contains("medal[" + 16 + "]"))
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PASS_ALL_SONGS);
                    }

                    if (webserverResponse.Contains("medal[" + 18 + "]"))
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PASS_1000_SONGS);
                    }

                    if (webserverResponse.Contains("medal[" + 17 + "]"))
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PASS_100_SONGS);
                    }

                    if (webserverResponse.Contains("medal[" + 19 + "]"))
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PLAY_EVERY_STAGE_10_TIMES);
                    }

                    if (webserverResponse.Contains("medal[" + 20 + "]"))
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PLAY_A_SINGLE_STAGE_100_TIMES);
                    }

                    if (webserverResponse.Contains("medal[" + 21 + "]"))
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.BEAT_FRIENDS_SCORE);
                    }

                    if (webserverResponse.Contains("medal[" + 37 + "]"))
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.REACH_NUM_100_OVERALL);
                    }

                    if (webserverResponse.Contains("medal[" + 38 + "]"))
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.REACH_NUM_25_OVERALL);
                    }

                    if (webserverResponse.Contains("medal[" + 39 + "]"))
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.REACH_NUM_1_OVERALL);
                    }

                    // This check and those after it use only local state, not the server reply.
                    if (GameEngine.Instance.GetMusicVolume() == 0 && didWePass)
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PASS_A_STAGE_WITH_VOLUME_AT_0);
                    }

                    // Unlocks when no note was missed and none was graded 1, whatever else
                    // happened during the play.
                    if (numMiss == 0 && numFantastic == 0)
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.FULL_COMBO_WITH_NO_PERFECTS);
                    }

                    // Passing without losing a life extends the profile's pass streak, and any
                    // other outcome resets it. The thresholds add up, so a streak of 25 unlocks
                    // all three each time it is checked.
                    if (didWePass && livesLost == 0)
                    {
                        ProfileManager.Instance.NumPassedPlus1();

                        int passedInARow = ProfileManager.Instance.GetNumSongsPassedInARow();
                        if (passedInARow >= 5)
                        {
                            AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PASS_5_IN_A_ROW);
                        }
                        if (passedInARow >= 10)
                        {
                            AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PASS_10_IN_A_ROW);
                        }
                        if (passedInARow >= 25)
                        {
                            AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PASS_25_IN_A_ROW);
                        }
                    }
                    else
                    {
                        ProfileManager.Instance.ResetNumSongsPassedInARow();
                    }


                    // Counted for every uploaded play, passed or not.
                    ProfileManager.Instance.NumPlayedPlus1();

                    // Upload your score for us
                    AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.UPLOAD_A_SCORE_TO_LEADERBOARDS);


                    // Now check for goal achievements!
                    if (goalsCompleted != null)
                    {
                        // Sends one goalCompleted request for each goal index with the song key;
                        // the replies are not read. LevelGoalManager then records the same list
                        // locally.
                        for (int i = 0; i < goalsCompleted.Count; i++)
                        {
                            string param2 = "loginName=" + ProfileManager.Instance.GetCurrentProfileName();
                            param2 += "&password=" + ProfileManager.Instance.GetCurrentPassword();
                            param2 += "&functionToCall=" + "goalCompleted";
                            param2 += "&param1=" + songNameShort;
                            param2 += "&param2=" + goalsCompleted[i];

                            webserverResponse = WebManager.Instance.HttpPost(param2, Game1.WEBSERVER + "misc.php");
                        }

                        LevelGoalManager.Instance.UnlockGoals(goalsCompleted, songNameShort);
                    }

                    // Save the challenge data
                    if (!(ProfileManager.Instance.CurrentChallenge == -1))
                    {
                        // Challenge total: points, plus percent × 200 × tier, plus powerup bonus
                        // points, plus asteroid grade × 100 × tier, with each product cut to an
                        // int. Example: 100000 points, 90 percent, tier 3, 500 bonus and asteroid
                        // 80 give 100000 + 54000 + 500 + 24000 = 178500.
                        overallScore = points + (int)(percentScore * (200 * curLevel.tier)) + bonusBonusPoints + (int)((asteroidSectionScore * (100 * curLevel.tier)));
                        // Lives lost is recomputed here from the player's own life count.
                        ProfileManager.Instance.SetChallengeScore(percentScore, points, overallScore, asteroidSectionScore, numPowerupsCollected, PlayerContainer.LIVES_PER_LEVEL - GameEngine.Instance.GetPlayer().GetNumLives());
                    }

                    // Closing the SAVING popup lets Update start the star animation, and setting
                    // finishedLoading turns on input and star drawing.
                    MenuManager.Instance.ClosePopup();
                    GameEngine.Instance.loadingThread = null;
                    finishedLoading = true;

                    // Load up leaderboard info
                    LoadLeaderboardData();
                }
                else
                {
                    // Retries through the reconnect popup. finishedLoading is left as it was until
                    // a later attempt succeeds.
                    GameEngine.Instance.ShowReconnectPopup(true, false, new Game1.CALLBACK(UploadScore));
                }
            }
        }

        /// <summary>
        /// Empties the kept note list so the next showing starts clean. Each exit method calls it
        /// after ExitResultsScreen and before switching screens.
        /// </summary>
        private void PrepForHide()
        {
            notes.RemoveRange(0, notes.Count);
        }

        /// <summary>
        /// Runs each time the screen is shown. It zeroes the tallies, creates the note list that
        /// PrepForShow fills and then runs PrepForShow. Online Normal plays raise the two Game1
        /// ping flags and leave finishedLoading to UploadScore, while other plays are ready at
        /// once. Nulling the eases makes Update restart the star animation.
        /// </summary>
        public override void OnScreenLoad()
        {
            // Get the notes from the song and check for achievements, do scoring, etc
            numFantastic = 0;
            numExcellent = 0;
            numDecent = 0;
            numMiss = 0;
            percentScore = 0;
            avgMillisecondsOffBeat = 0;

            notes = new List<Note>();

            points = 0;

            PrepForShow();

            if (ProfileManager.Instance.GetIsOnline() && LevelSelectScreen.currentlySelectedMode == LevelSelectScreen.GameMode.Normal)
            {
                Game1.PING_RESULTS_LEADERBOARD_DATA = true;
                Game1.FORCE_PING = true;
            }
            else
            {
                finishedLoading = true;
            }

            starScaleEases = null;
            starExtraEase = null;
        }

        /// <summary>
        /// Requests the score table for the current level and parses the reply. The reply has two
        /// sections split by ';'; each holds rows split by '|', and each row is split into comma
        /// fields. Example: a first section reading A,98,120000|B,95,110000 yields two overall
        /// rows. A null reply leaves both lists empty. Rows need at least three fields, or four in
        /// the second section.
        /// </summary>
        public void LoadLeaderboardData()
        {
            overallRanking = new List<string[]>();
            relativeRanking = new List<string[]>();

            string param = "loginName=" + ProfileManager.Instance.GetCurrentProfileName();
            param += "&password=" + ProfileManager.Instance.GetCurrentPassword();
            param += "&functionToCall=" + "grabHighScoresResults";
            param += "&param1=" + curLevel.fileName;

            string webserverResponse = WebManager.Instance.HttpPost(param, Game1.WEBSERVER + "misc.php");

            string[] parts;

            if (webserverResponse == null)
            {
                return;
            }

            parts = webserverResponse.Split(';');

            string[] overheadParts = parts[0].Split('|');

            // Store all of the player's data
            for (int i = 0; i < overheadParts.Length; i++)
            {
                string toParse = overheadParts[i];
                char[] delimiters = { ',' };

                string[] subparts;

                subparts = toParse.Split(delimiters);

                string pName = subparts[0];
                string percentage = subparts[1];
                string score = subparts[2];

                overallRanking.Add(subparts);

                // When the current profile's name appears in the overall list, it earns the
                // top-100 achievement. overallRanking.Count then equals the row's 1-based
                // position, so a count of 25 or less also earns top 25, and a count of 1 earns
                // number one.
                if (pName == ProfileManager.Instance.GetCurrentProfileName())
                {
                    AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.REACH_TOP_100_ON_A_SONG);

                    // Top 25 check, but we gotta make sure they got a decent score
                    if (overallRanking.Count <= 25)
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.REACH_TOP_25_ON_A_SONG);
                    }

                    if (overallRanking.Count == 1)
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.REACH_NUM_1_ON_A_SONG);
                    }
                }
            }

            // Store all the closest ranking
            string[] closeParts = parts[1].Split('|');

            // Rows in the second section carry a rank field; Draw shows it before the name and
            // keeps the player's own rank for the lower panel.
            for (int i = 0; i < closeParts.Length; i++)
            {
                string toParse = closeParts[i];
                char[] delimiters = { ',' };

                string[] subparts;

                subparts = toParse.Split(delimiters);

                string pName = subparts[0];
                string percentage = subparts[1];
                string score = subparts[2];
                string distNum = subparts[3];

                relativeRanking.Add(subparts);
            }

            // We should grab our profile here!
            ProfileManager.Instance.GetOnlineProfileData(false);
        }

        /// <summary>
        /// Reports curSelection, the menu-item index, which is separate from the curButton used for
        /// the action buttons.
        /// </summary>
        public override int GetCurrentSelection()
        {
            return curSelection;
        }

        /// <summary>
        /// Vertical movement never changes the selection on this screen.
        /// </summary>
        public override bool ScrollUp()
        {
            return false;
        }

        public override bool ScrollDown()
        {
            return false;
        }

        /// <summary>
        /// Moves curSelection left, stopping at 0; the return value tells whether it moved.
        /// </summary>
        public override bool ScrollLeft()
        {
            if (curSelection > 0)
            {
                curSelection--;
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Moves right, up to GetMaxSelections minus one.
        /// </summary>
        public override bool ScrollRight()
        {
            if (curSelection < GetMaxSelections() - 1)
            {
                curSelection++;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The star eases are built and advanced only once loading has finished and no popup is
        /// open. Button hover and clicks are handled whenever loading has finished, and base.Update
        /// runs on every frame.
        /// </summary>
        public override void Update()
        {
            if (finishedLoading)
            {
                // Kick off star grade animation
                if (MenuManager.Instance.GetPopup() == null)
                {
                    // The five stars grow from 0 to 100 over 800, 900, 1000, 1100 and 1200, so
                    // they finish one after another. Draw scales each star by the ease value ×
                    // 0.01.
                    if (starScaleEases == null)
                    {
                        starScaleEases = new List<SimpleEase>();

                        SimpleEase star1 = new SimpleEase();
                        star1.easeType = SimpleEase.EASE_TYPE.QUADRIC_OUT;
                        star1.Start(0f, 100f, 800f);
                        starScaleEases.Add(star1);

                        SimpleEase star2 = new SimpleEase();
                        star2.easeType = SimpleEase.EASE_TYPE.QUADRIC_OUT;
                        star2.Start(0f, 100f, 900f);
                        starScaleEases.Add(star2);

                        SimpleEase star3 = new SimpleEase();
                        star3.easeType = SimpleEase.EASE_TYPE.QUADRIC_OUT;
                        star3.Start(0f, 100f, 1000f);
                        starScaleEases.Add(star3);

                        SimpleEase star4 = new SimpleEase();
                        star4.easeType = SimpleEase.EASE_TYPE.QUADRIC_OUT;
                        star4.Start(0f, 100f, 1100f);
                        starScaleEases.Add(star4);

                        SimpleEase star5 = new SimpleEase();
                        star5.easeType = SimpleEase.EASE_TYPE.QUADRIC_OUT;
                        star5.Start(0f, 100f, 1200f);
                        starScaleEases.Add(star5);


                        // Swing ease: it goes from 0 to 15, then back and forth between 15 and -5.
                        // Draw adds value × 0.008 to lit stars, a change of -0.04 to 0.12.
                        starExtraEase = new SimpleEase();
                        starExtraEase.easeType = SimpleEase.EASE_TYPE.SINE;
                        starExtraEase.Start(0, 15f, 500);
                    }

                    for (int i = 0; i < starScaleEases.Count; i++)
                    {
                        starScaleEases[i].Update();
                    }

                    starExtraEase.Update();

                    // When the swing stops exactly at one end, it restarts toward the other end
                    // over 1000.
                    if (!starExtraEase.IsRunning)
                    {
                        if (starExtraEase.CurrentValue == 15f)
                        {
                            starExtraEase.Start(15, -5f, 1000);
                        }
                        else if (starExtraEase.CurrentValue == -5f)
                        {
                            starExtraEase.Start(-5, 15f, 1000);
                        }
                    }
                }

                // Allow the player to select options via the mouse
                if (mainMenuButton.GetIsMouseOver())
                {
                    // Hovering moves the highlight and plays a sound only on a change. Buttons are
                    // tested in the order main menu, level select, then whichever of play again or
                    // challenges is shown.
                    if (curButton != 2)
                    {
                        curButton = 2;
                        SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.OPTION_CHANGE);
                    }
                }
                else if (levelSelectButton.GetIsMouseOver())
                {
                    if (curButton != 1)
                    {
                        curButton = 1;
                        SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.OPTION_CHANGE);
                    }
                }
                else if (!challengePlayed && playAgainButton.GetIsMouseOver())
                {
                    if (curButton != 0)
                    {
                        curButton = 0;
                        SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.OPTION_CHANGE);
                    }
                }
                else if (challengePlayed && challengesButton.GetIsMouseOver())
                {
                    if (curButton != 0)
                    {
                        curButton = 0;
                        SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.OPTION_CHANGE);
                    }
                }


                // Check mouse stuff now
                if (mainMenuButton.HandleMouse())
                {
                    // Only the first button whose HandleMouse returns true fires its callback this
                    // frame.
                    mainMenuButton.callback();
                }
                else if (levelSelectButton.HandleMouse())
                {
                    levelSelectButton.callback();
                }
                else if (!challengePlayed && playAgainButton.HandleMouse())
                {
                    playAgainButton.callback();
                }
                else if (challengePlayed && challengesButton.HandleMouse())
                {
                    challengesButton.callback();
                }
            }

            // Handle Sprite stuff
            base.Update();
        }

        /// <summary>
        /// Keyboard and gamepad control once loading has finished. Enter or A runs the highlighted
        /// button's action, and left or right moves the highlight between 0 and 2. Returns true
        /// when it acted.
        /// </summary>
        public override bool HandleInput()
        {
            if (finishedLoading)
            {
                if (Input.KeyboardKeyJustPressed(Keys.Enter) || Input.GamePadAJustPressed)
                {
                    // Button 0 leads to challenge mode after a challenge play and replays the
                    // stage otherwise.
                    if (curButton == 0)
                    {
                        if (challengePlayed)
                        {
                            ExitToChallengeMode();
                        }
                        else
                        {
                            ReplayStage();
                        }
                    }
                    else if (curButton == 1)
                    {
                        ExitToLevelSelect();
                    }
                    else if (curButton == 2)
                    {
                        ExitToMainMenu();
                    }

                    // The confirm sound plays after the screen switch has been requested.
                    SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.CONFIRM_SELECTION);

                    return true;
                }
                else if (GameEngine.Instance.IsLeftPressed(false))
                {
                    // Buffer down
                    if (!menuBuffered)
                    {
                        // menuBuffered makes a held direction move the highlight only once; it
                        // clears on a frame where neither left nor right is held. At the edge the
                        // press still sets the buffer, but nothing moves and false is returned.
                        menuBuffered = true;

                        if (curButton > 0)
                        {
                            SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.OPTION_CHANGE);

                            curButton--;
                            return true;
                        }
                    }
                }
                else if (GameEngine.Instance.IsRightPressed(false))
                {
                    // Buffer down
                    if (!menuBuffered)
                    {
                        menuBuffered = true;

                        if (curButton < 2)
                        {
                            SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.OPTION_CHANGE);

                            curButton++;
                            return true;
                        }
                    }
                }
                else
                {
                    // With neither direction held, the next press may move the highlight again.
                    menuBuffered = false;
                }
                
            }

            return false;
        }

        /// <summary>
        /// Every exit follows the same order: ExitResultsScreen, then PrepForHide, then
        /// GoToScreenId.
        /// </summary>
        public void ExitToMainMenu()
        {
            GameEngine.Instance.ExitResultsScreen();
            PrepForHide();
            MenuManager.Instance.GoToScreenId((int)MenuManager.SCREEN_IDS.MAIN_MENU_SCREEN_ID);
        }

        /// <summary>
        /// Goes to level select, the same screen the constructor set as previousMenuID.
        /// </summary>
        public void ExitToLevelSelect()
        {
            GameEngine.Instance.ExitResultsScreen();
            PrepForHide();
            MenuManager.Instance.GoToScreenId(MenuManager.LEVEL_SELECT_ID);
        }

        /// <summary>
        /// Reached through button 0 after a challenge play.
        /// </summary>
        public void ExitToChallengeMode()
        {
            GameEngine.Instance.ExitResultsScreen();
            PrepForHide();
            MenuManager.Instance.GoToScreenId((int)MenuManager.SCREEN_IDS.CHALLENGE_SCREEN_ID);
        }

        /// <summary>
        /// Goes to the loading screen, which button 0 uses after a normal play.
        /// </summary>
        public void ReplayStage()
        {
            GameEngine.Instance.ExitResultsScreen(); // Everything must stop sort of
            PrepForHide();
            MenuManager.Instance.GoToScreenId((int)MenuManager.SCREEN_IDS.LOADING_SCREEN_ID);
        }

        /// <summary>
        /// Selection is acted on in HandleInput and in the button callbacks instead.
        /// </summary>
        public override void OnSelection()
        {

        }

        /// <summary>
        /// Draws the backdrop, panel, level banner and label, then the star grade once loaded, the
        /// score strings, the leaderboard rows, the level details, the grade counts and the
        /// averages, and last the action buttons. It reads curLevel and curLevelProfileInfo, so
        /// PrepForShow must have run first.
        /// </summary>
        public override void Draw(SpriteBatch sb)
        {
            Sprite spr = MediaManager.Instance.ContentList[spriteIdx].spriteContainer;

            spr.Draw(sb, Vector2.Zero, Color.White, 0, Vector2.Zero, 1f);

            spr = MediaManager.Instance.ContentList[bgIndex].spriteContainer;

            spr.Draw(sb, screenOffset, Color.White, 0, Vector2.Zero, 1f);
            spr = MediaManager.Instance.ContentList[curLevel.GetBanner()].spriteContainer;
            spr.Draw(sb, new Vector2(screenOffset.X + 30, screenOffset.Y + 30), Color.White, 0, Vector2.Zero,1f);

            spr = MediaManager.Instance.ContentList[stageResultsLabelImage].spriteContainer;
            spr.Draw(sb, new Vector2(screenOffset.X + 808, screenOffset.Y), Color.White, 0, Vector2.Zero, 1f);

            
            // Stars appear only after Update has created the eases.
            if (finishedLoading && starScaleEases != null && starScaleEases.Count > 0)
            {
                int numStars = 0;
                int starGrade = 0;
                // The percent picks a metal and 1 to 5 stars: below 70 bronze, below 90 silver,
                // below 96 gold, otherwise diamond. Each band is split at its own cut points.
                // Example: 91.5 gives gold with 1 star, 88 gives silver with 5, and 100 gives
                // diamond with 5.
                if (percentScore < 70)
                {
                    starGrade = 0;

                    if (percentScore < 50)
                    {
                        numStars = 1;
                    }
                    else if (percentScore < 55)
                    {
                        numStars = 2;
                    }
                    else if (percentScore < 60)
                    {
                        numStars = 3;
                    }
                    else if (percentScore < 65)
                    {
                        numStars = 4;
                    }
                    else
                    {
                        numStars = 5;
                    }
                }
                else if (percentScore < 90)
                {
                    starGrade = 1;

                    if (percentScore < 75)
                    {
                        numStars = 1;
                    }
                    else if (percentScore < 80)
                    {
                        numStars = 2;
                    }
                    else if (percentScore < 83)
                    {
                        numStars = 3;
                    }
                    else if (percentScore < 87)
                    {
                        numStars = 4;
                    }
                    else
                    {
                        numStars = 5;
                    }
                }
                else if (percentScore < 96)
                {
                    starGrade = 2;

                    if (percentScore < 92)
                    {
                        numStars = 1;
                    }
                    else if (percentScore < 93)
                    {
                        numStars = 2;
                    }
                    else if (percentScore < 94)
                    {
                        numStars = 3;
                    }
                    else if (percentScore < 95)
                    {
                        numStars = 4;
                    }
                    else
                    {
                        numStars = 5;
                    }
                }
                else
                {
                    starGrade = 3;

                    if (percentScore < 97)
                    {
                        numStars = 1;
                    }
                    else if (percentScore < 98)
                    {
                        numStars = 2;
                    }
                    else if (percentScore < 99)
                    {
                        numStars = 3;
                    }
                    else if (percentScore < 100)
                    {
                        numStars = 4;
                    }
                    else
                    {
                        numStars = 5;
                    }
                }

                // Stars sit 125 apart starting at x 226, y 330. They are drawn around the origin
                // 66, 64, so scaling grows each one from that point.
                int distancePerStar = 125;
                Vector2 start = new Vector2(226, 330);

                int starDistance = numStars * distancePerStar;

                int imgStar = 0;

                switch (starGrade)
                {
                    case 0:
                        imgStar = bronzeStar;
                        break;
                    case 1:
                        imgStar = silverStar;
                        break;
                    case 2:
                        imgStar = goldStar;
                        break;
                    case 3:
                        imgStar = diamondStar;
                        break;
                }

                // Draw stars now
                for (int i = 0; i < 5; i++)
                {
                    // Draw the star
                    Color starColor = i < numStars ? Color.White : Color.Black;
                    // All five stars are drawn every time; the first numStars are white and the
                    // rest black, and only lit stars get the swing. Example: a grow value of 50
                    // and a swing of 10 give a scale of 0.5 + 0.08 = 0.58.
                    float extraScale = starScaleEases[i].CurrentValue * .01f;

                    float extraExtraScale = i < numStars ? starExtraEase.CurrentValue * .008f : 0;

                    MediaManager.Instance.ContentList[imgStar].spriteContainer.Draw(sb, start + new Vector2(distancePerStar * i, 0), starColor, 0, new Vector2(66, 64), (extraScale + extraExtraScale));
                }
            }

            // Draw text
            
            Color fontColor = new Color(32, 95, 151);
            // Both score fonts are static on Game1, so their alignment is set just before each
            // draw.
            Game1.scorePointsFont.ALIGNMENT = 1;
            Game1.scorePointsFont.DrawString(600, 110, pointsString);
            Game1.scorePercentFont.ALIGNMENT = 1;
            Game1.scorePercentFont.DrawString(600, 190, percentString);

            // Anchors for the lower rows; the label and value rows hang below them at the padding
            // offsets that follow.
            Vector2 songNamePos = new Vector2(126, 440);
            Vector2 comboPos = new Vector2(257, 440);
            Vector2 livesLostPos = new Vector2(408, 440);
            Vector2 gradesPos = new Vector2(611, 440);

            int lowLabelWidth = 120;

            int heightPadding = 40;

            int levelDescriptionLowVerticalPadding = 36;
            int levelRecordLowVerticalPadding = 36 + 35;
            int comboLowVerticalPadding = 107;

            
            // First draw ranking info
            Vector2 rankPos = new Vector2(902, 208);

            // Each ranking row sits 18 below the one before it, inside a box 263 wide, with the
            // name aligned left and the score aligned right.
            int rankingWidth = 263;
            int rankingIntraHeight = 18;

            // Field indices into a ranking row: name, percent, score and rank.
            int c1 = 0;
            int c2 = 1;
            int c3 = 2;

            int c4 = 3;

            if (overallRanking != null)
            {
                for (int i = 0; i < overallRanking.Count; i++)
                {
                    Color colorUse = fontColor;
                    // The current profile's row is drawn in white.
                    if (overallRanking[i][c1] == ProfileManager.Instance.GetCurrentProfileName())
                    {
                        colorUse = Color.White;
                    }
                    // The "0,0" format adds group separators, so 120000 becomes 120,000, and it
                    // gives "00" for a score of 0, so zero-score rows are skipped. The score field
                    // must parse as an int.
                    string ducketsFrankling = string.Format("{0:0,0}", Int32.Parse(overallRanking[i][c3]));

                    if (ducketsFrankling != "00")
                    {
                        TextDrawer.DrawText(sb, Font.VerySmallFont, (i + 1).ToString() + ". " + overallRanking[i][c1], new Rectangle((int)rankPos.X, (int)rankPos.Y + (i * rankingIntraHeight), rankingWidth, heightPadding), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, colorUse);
                        TextDrawer.DrawText(sb, Font.VerySmallFont, ducketsFrankling + " (" + overallRanking[i][c2] + "%)", new Rectangle((int)rankPos.X, (int)rankPos.Y + (i * rankingIntraHeight), rankingWidth, heightPadding), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, fontColor);
                    }
                }
            }

            // Now the relative ranking
            Vector2 relPos = new Vector2(902, 425);
            // Holds the player's rank from the near-player rows. It stays empty when the player is
            // not among them, and it is drawn in the lower panel.
            string curPlayerRanking = "";
            if (relativeRanking != null)
            {
                for (int i = 0; i < relativeRanking.Count; i++)
                {
                    Color colorUse = fontColor;
                    if (relativeRanking[i][c1] == ProfileManager.Instance.GetCurrentProfileName())
                    {
                        colorUse = Color.White;
                        curPlayerRanking = relativeRanking[i][c4];
                    }

                    string ducketsFrankling = string.Format("{0:0,0}", Int32.Parse(relativeRanking[i][c3]));

                    if (ducketsFrankling != "00")
                    {
                        // Near-player rows show the server's rank, not the row position.
                        TextDrawer.DrawText(sb, Font.VerySmallFont, relativeRanking[i][c4] + ". " + relativeRanking[i][c1], new Rectangle((int)relPos.X, (int)relPos.Y + (i * rankingIntraHeight), rankingWidth, heightPadding), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, colorUse);
                        TextDrawer.DrawText(sb, Font.VerySmallFont, ducketsFrankling + " (" + relativeRanking[i][c2] + "%)", new Rectangle((int)relPos.X, (int)relPos.Y + (i * rankingIntraHeight), rankingWidth, heightPadding), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, fontColor);
                    }
                }
            }



            TextDrawer.DrawText(sb, Font.VerySmallFont, songName.ToUpper(), new Rectangle((int)songNamePos.X, (int)songNamePos.Y, lowLabelWidth * 3, heightPadding), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, fontColor);
            TextDrawer.DrawText(sb, Font.VerySmallFont, curLevel.levelArtist.ToUpper(), new Rectangle((int)songNamePos.X, (int)songNamePos.Y + levelDescriptionLowVerticalPadding, lowLabelWidth, heightPadding), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, fontColor);

            // A best score of 0 formats as "00" and is shown as "0" instead.
            string value = string.Format("{0:0,0}", (int)ProfileManager.Instance.GetHighestScorePointsForLevel(songNameShort));

            if (value == "00")
            {
                value = "0";
            }


            TextDrawer.DrawText(sb, Font.VerySmallFont, value + " (" + ProfileManager.Instance.GetHighestScoreForLevel(songNameShort) + "%)", new Rectangle((int)songNamePos.X, (int)songNamePos.Y + levelRecordLowVerticalPadding, lowLabelWidth, heightPadding), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, fontColor);
            Sprite starImg = MediaManager.Instance.ContentList[Game1.starImageIndex].spriteContainer;
            Sprite halfStarImg = MediaManager.Instance.ContentList[Game1.halfStarImageIndex].spriteContainer;
            int padding = 0;
            // Difficulty counts half stars. Each pair draws a full star, 17 apart, and an odd
            // remainder adds a half star. Example: 7 draws full stars at offsets 0, 17 and 34 and
            // a half star at 51.
            int difficultyStars = int.Parse(curLevel.levelDifficulty);
            for (int i = 0; i < difficultyStars / 2; i++)
            {
                starImg.DrawWholeImage(sb, new Vector2(songNamePos.X + padding, songNamePos.Y + comboLowVerticalPadding + 1));
                padding += 17;
            }
            if (difficultyStars % 2 == 1)
            {
                halfStarImg.DrawWholeImage(sb, new Vector2(songNamePos.X + padding, songNamePos.Y + comboLowVerticalPadding + 1));
            }

            // The highest combo is read from the engine at draw time.
            TextDrawer.DrawText(sb, Font.VerySmallFont, RhythmEngine.Instance.HighestCombo.ToString(), new Rectangle((int)comboPos.X, (int)comboPos.Y + levelRecordLowVerticalPadding, lowLabelWidth, heightPadding), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, fontColor);
            // Lives lost is recomputed from the player's life count on every frame.
            TextDrawer.DrawText(sb, Font.VerySmallFont, (PlayerContainer.LIVES_PER_LEVEL - GameEngine.Instance.GetPlayer().GetNumLives()).ToString(), new Rectangle((int)comboPos.X, (int)comboPos.Y + comboLowVerticalPadding, lowLabelWidth, heightPadding), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, fontColor);

            // The passed and attempt counts from the profile appear only when online.
            if (ProfileManager.Instance.GetIsOnline())
            {
                TextDrawer.DrawText(sb, Font.VerySmallFont, curLevelProfileInfo.passed.ToString().ToUpper() + "/" + curLevelProfileInfo.attempts.ToString().ToUpper(), new Rectangle((int)livesLostPos.X, (int)comboPos.Y + levelRecordLowVerticalPadding, lowLabelWidth, heightPadding), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, fontColor);
            }
            

            TextDrawer.DrawText(sb, Font.VerySmallFont, curPlayerRanking, new Rectangle((int)livesLostPos.X, (int)livesLostPos.Y + comboLowVerticalPadding, lowLabelWidth, heightPadding), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, fontColor);

            // Label column. The counts sit right-aligned in boxes ending at x 828, on rows 17
            // apart that match the labels.
            TextDrawer.DrawText(sb, Font.VerySmallFont, "PHENOMENAL", new Rectangle((int)gradesPos.X, (int)gradesPos.Y, lowLabelWidth, heightPadding), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, fontColor);
            TextDrawer.DrawText(sb, Font.VerySmallFont, "ACCEPTABLE", new Rectangle((int)gradesPos.X, (int)gradesPos.Y + 17, lowLabelWidth, heightPadding), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, fontColor);
            TextDrawer.DrawText(sb, Font.VerySmallFont, "POOR", new Rectangle((int)gradesPos.X, (int)gradesPos.Y + 34, lowLabelWidth, heightPadding), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, fontColor);
            TextDrawer.DrawText(sb, Font.VerySmallFont, "MISS", new Rectangle((int)gradesPos.X, (int)gradesPos.Y + 51, lowLabelWidth, heightPadding), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, fontColor);

            TextDrawer.DrawText(sb, Font.VerySmallFont, numFantastic.ToString(), new Rectangle(828 - lowLabelWidth, (int)gradesPos.Y, lowLabelWidth, heightPadding), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, fontColor);
            TextDrawer.DrawText(sb, Font.VerySmallFont, numExcellent.ToString(), new Rectangle(828 - lowLabelWidth, (int)gradesPos.Y + 17, lowLabelWidth, heightPadding), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, fontColor);
            TextDrawer.DrawText(sb, Font.VerySmallFont, numDecent.ToString(), new Rectangle(828 - lowLabelWidth, (int)gradesPos.Y + 34, lowLabelWidth, heightPadding), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, fontColor);
            TextDrawer.DrawText(sb, Font.VerySmallFont, numMiss.ToString(), new Rectangle(828 - lowLabelWidth, (int)gradesPos.Y + 51, lowLabelWidth, heightPadding), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, fontColor);

            // The averages are shown as they were rounded in PrepForShow.
            TextDrawer.DrawText(sb, Font.VerySmallFont, "Avg. Proximity Bonus", new Rectangle((int)gradesPos.X, (int)gradesPos.Y + 90, lowLabelWidth + 200, heightPadding), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, fontColor);
            TextDrawer.DrawText(sb, Font.VerySmallFont, "Avg. Milliseconds Off", new Rectangle((int)gradesPos.X, (int)gradesPos.Y + 107, lowLabelWidth + 200, heightPadding), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, fontColor);
            TextDrawer.DrawText(sb, Font.VerySmallFont, avgProxBonus.ToString(), new Rectangle(828 - lowLabelWidth, (int)gradesPos.Y + 90, lowLabelWidth, heightPadding), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, fontColor);
            TextDrawer.DrawText(sb, Font.VerySmallFont, avgMillisecondsOffBeat.ToString(), new Rectangle(828 - lowLabelWidth, (int)gradesPos.Y + 107, lowLabelWidth, heightPadding), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, fontColor);

            // Menu items are drawn with curSelection marked; the action buttons below use
            // curButton instead.
            for (int i = 0; i < menuItems.Count; i++)
            {
                bool selected = curSelection == i;
                menuItems[i].Draw(sb, selected);

                Color colorUse = Color.White;
                if (selected)
                    colorUse = Color.Blue;
            }

            // Slot 0 draws either the challenges button or the play-again button, never both.
            if (challengePlayed)
            {
                challengesButton.Draw(sb, (curButton == 0));
            }
            else
            {
                playAgainButton.Draw(sb, (curButton == 0));
            }

            levelSelectButton.Draw(sb, (curButton == 1));

            mainMenuButton.Draw(sb, (curButton == 2));
        }


        /// <summary>
        /// Decides which per-song goals the play met, keyed on songNameShort, and unlocks platinum
        /// achievements for high points. It runs only when online and passed and replaces
        /// goalsCompleted; a song with no case leaves the list empty. In every case, index 3 means
        /// a percent of at least 95 and index 4 a per-song points threshold. Indices 0 to 2 are
        /// song-specific checks over notes and player or boss flags.
        /// </summary>
        private void CheckForGoals()
        {
            if (ProfileManager.Instance.GetIsOnline() && didWePass)
            {
                goalsCompleted = new List<int>();

                switch (songNameShort)
                {
                    case "supremacy": // 25 note streak Goal 0
                        {
                            // Goal 0
                            int curStreak = 0;
                            // Streak of grade-1 results that must reach 25. A secondary is checked
                            // before its primary; each grade of 1 adds one and anything else
                            // resets the streak. Example: after 24 perfect notes, a note with both
                            // grades 1 reaches 25 on its secondary.
                            for (int i = 0; i < notes.Count; i++)
                            {
                                if (notes[i].SecondButtonId != -1)
                                {
                                    if (notes[i].getSecondNoteGrade() == 1)
                                    {
                                        curStreak++;

                                        if (curStreak >= 25)
                                        {
                                            goalsCompleted.Add(0);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        curStreak = 0;
                                    }
                                }

                                if (notes[i].getGrade() == 1)
                                {
                                    curStreak++;

                                    if (curStreak >= 25)
                                    {
                                        goalsCompleted.Add(0);
                                        break;
                                    }
                                }
                                else
                                {
                                    curStreak = 0;
                                }
                            }

                            // Goal 1
                            bool perfectsInBoss = true;
                            // Passes when every boss note has a primary grade of 1 and, if it has
                            // one, a secondary grade of 1. A stage with no boss notes passes.
                            for (int i = 0; i < notes.Count; i++)
                            {
                                if (notes[i].isAPartOfBoss == true)
                                {
                                    if (!(notes[i].getGrade() == 1 &&
                                        (notes[i].SecondButtonId == -1 ||
                                         (notes[i].SecondButtonId != -1 && notes[i].getSecondNoteGrade() == 1))))
                                    {
                                        perfectsInBoss = false;
                                        break;
                                    }
                                }

                            }

                            if (perfectsInBoss)
                            {
                                goalsCompleted.Add(1);
                            }

                            // Goal 2 Full combo
                            if (collectedAllPowerups &&
                                gotFullCombo)
                            {
                                goalsCompleted.Add(2);
                            }

                            // Goal 3 Score
                            if (percentScore >= 95)
                            {
                                goalsCompleted.Add(3);
                            }

                            // Score goal
                            if (points >= 70000)
                            {
                                goalsCompleted.Add(4);
                            }

                            // The platinum threshold sits above the goal 4 threshold, 78000 here
                            // against 70000.
                            if (points >= 78000)
                            {
                                AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PLATINUM_SUPREMACY);
                            }
                        }
                        break;
                    case "dynamo": // Don't hit the down button, no misses / up movement Goal 0
                        {
                            // Notes on button 0 must have their primary and any secondary graded
                            // MISS. A note on another button fails on a primary MISS or 3, or on a
                            // secondary MISS. The secondary grade-3 test is applied even when
                            // there is no second button.
                            bool dontHitDownNoMisses = true;
                            for (int i = 0; i < notes.Count; i++)
                            {
                                if (notes[i].ButtonID == 0)
                                {
                                    if (notes[i].getGrade() != Note.MISS)
                                    {
                                        dontHitDownNoMisses = false;
                                        break;
                                    }
                                    if (notes[i].SecondButtonId != -1 &&
                                        notes[i].getSecondNoteGrade() != Note.MISS)
                                    {
                                        dontHitDownNoMisses = false;
                                        break;
                                    }
                                }

                                if (notes[i].getGrade() == Note.MISS || notes[i].getGrade() == 3)
                                {
                                    if (notes[i].ButtonID != 0)
                                    {
                                        dontHitDownNoMisses = false;
                                        break;
                                    }
                                }
                                if ((notes[i].SecondButtonId != -1 &&
                                     notes[i].getSecondNoteGrade() == Note.MISS) ||
                                    (notes[i].getSecondNoteGrade() == 3))
                                {
                                    if (notes[i].ButtonID != 0)
                                    {
                                        dontHitDownNoMisses = false;
                                        break;
                                    }
                                }
                            }

                            if (dontHitDownNoMisses)
                            {
                                goalsCompleted.Add(0);
                            }

                            // Goal 1 - no Miss
                            bool noMisses = true;
                            // Fails on any MISS and also on any grade of 1, primary or secondary.
                            for (int i = 0; i < notes.Count; i++)
                            {
                                if (notes[i].getGrade() == Note.MISS || notes[i].getGrade() == 1)
                                {
                                    noMisses = false;
                                    break;
                                }
                                if ((notes[i].SecondButtonId != -1 &&
                                   notes[i].getSecondNoteGrade() == Note.MISS) ||
                                  (notes[i].getSecondNoteGrade() == 1))
                                {
                                    noMisses = false;
                                    break;
                                }
                            }

                            if (noMisses == true)
                            {
                                goalsCompleted.Add(1);
                            }

                            // Goal 2 - Fire full combo, never moved, no powerups except health
                            if (!GameEngine.Instance.GetPlayer().moveAndShot &&
                                gotFullCombo)
                            {
                                // Needs the player's moveAndShot flag to be false and a full
                                // combo.
                                goalsCompleted.Add(2);
                            }

                            // Goal 3 Score
                            if (percentScore >= 95)
                            {
                                goalsCompleted.Add(3);
                            }

                            // Goal 4 Score
                            if (points >= 140000)
                            {
                                goalsCompleted.Add(4);
                            }

                            if (points >= 152000)
                            {
                                AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PLATINUM_DYNAMO);
                            }
                        }
                        break;
                    case "who": // Stay under the boss for entirety of boss Goal 0
                        {
                            bool goalFailed;
                            // Passes when the boss's stayedCloseToBoss flag and fullComboBoss are
                            // both true and the boss's diedDuringBoss flag is false.
                            if (MapManager.Instance.GetCurrentBoss().stayedCloseToBoss && fullComboBoss)
                            {
                                goalFailed = MapManager.Instance.GetCurrentBoss().diedDuringBoss;
                            }
                            else
                            {
                                goalFailed = true;
                            }
                            if (!goalFailed)
                            {
                                goalsCompleted.Add(0);
                            }

                            // Goal 1 - Never be more then one note off
                            bool neverGetSecondNote = true;
                            // Fails if any note's proximityBonus is exactly 0, while -1 is
                            // ignored; the goal also needs every powerup.
                            for (int i = 0; i < notes.Count; i++)
                            {
                                if (notes[i].proximityBonus != -1 &&
                                     notes[i].proximityBonus == 0)
                                {
                                    neverGetSecondNote = false;
                                    break;
                                }
                            }

                            if (neverGetSecondNote && collectedAllPowerups)
                            {
                                goalsCompleted.Add(1);
                            }

                            // Goal 2 - Never hit red or blue, full combo, collect all powerups
                            bool neverHitRedBlue = true;
                            // For each note, a missed primary on button 0 or 1 fails, and a
                            // primary on button 2 or 3 that is not MISS fails. The secondary is
                            // judged the same way by SecondButtonId. Passing therefore means every
                            // note on 0 or 1 was hit and every note on 2 or 3 was missed.
                            for (int i = 0; i < notes.Count; i++)
                            {
                                if (notes[i].getGrade() == Note.MISS)
                                {
                                    if (notes[i].ButtonID == 0 || notes[i].ButtonID == 1)
                                    {
                                        neverHitRedBlue = false;
                                        break;
                                    }
                                }
                                else if (notes[i].ButtonID == 2 || notes[i].ButtonID == 3)
                                {
                                    neverHitRedBlue = false;
                                    break;
                                }

                                if (notes[i].SecondButtonId != -1)
                                {
                                    if (notes[i].getSecondNoteGrade() == Note.MISS)
                                    {
                                        if (notes[i].SecondButtonId == 0 || notes[i].SecondButtonId == 1)
                                        {
                                            neverHitRedBlue = false;
                                            break;
                                        }
                                    }
                                    else if (notes[i].SecondButtonId == 2 || notes[i].SecondButtonId == 3)
                                    {
                                        neverHitRedBlue = false;
                                        break;
                                    }
                                }
                            }

                            if (neverHitRedBlue)
                            {
                                goalsCompleted.Add(2);
                            }

                            // Goal 3 Score
                            if (percentScore >= 95)
                            {
                                goalsCompleted.Add(3);
                            }

                            // Score Goal
                            if (points >= 125000)
                            {
                                goalsCompleted.Add(4);
                            }

                            if (points >= 138000)
                            {
                                AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PLATINUM_WHO);
                            }
                        }
                        break;
                    case "esperanza": // Asteroid section grade Goal 0
                        {
                            // Reads the engine's asteroid grade directly; 100 or more passes.
                            if (RhythmEngine.Instance.asteroidSectionGrade >= 100)
                            {
                                goalsCompleted.Add(0);
                            }

                            if (gotFullCombo &&
                                collectedAllPowerups)
                            {
                                goalsCompleted.Add(1);
                            }

                            // The percent at the first downward move must be 33 or more. The first
                            // upward move must either never have happened, shown as -1, or also
                            // have come at 33 or more.
                            if (GameEngine.Instance.GetPlayer().percentScoreAtFirstDownMovement >= 33 &&
                                (GameEngine.Instance.GetPlayer().percentScoreAtFirstUpMovement == -1 ||
                                 GameEngine.Instance.GetPlayer().percentScoreAtFirstUpMovement >= 33))
                            {
                                goalsCompleted.Add(2);
                            }

                            // Goal 3 Score
                            if (percentScore >= 95)
                            {
                                goalsCompleted.Add(3);
                            }

                            if (points >= 220000)
                            {
                                goalsCompleted.Add(4);
                            }

                            if (points >= 233000)
                            {
                                AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PLATINUM_ESPERANZA);
                            }
                        }
                        break;
                    case "landofthelost":  // Don't get hit Goal 0
                        {
                            bool goalFailed;
                            // noShooting already implies a pass; with every powerup collected, the
                            // goal then needs no lost life.
                            if (noShooting && collectedAllPowerups)
                            {
                                goalFailed = livesLost != 0;
                            }
                            else
                            {
                                goalFailed = true;
                            }

                            if (!goalFailed)
                            {
                                goalsCompleted.Add(0);
                            }

                            // Passes on the boss's lastHitDecidedVictory flag.
                            if (MapManager.Instance.GetCurrentBoss().lastHitDecidedVictory)
                            {
                                goalsCompleted.Add(1);
                            }

                            // avgProxBonus is already rounded, so an average of 1.4 becomes 1 and
                            // passes. bonusBonusPoints must be 0, so no collected PointsPowerup
                            // may carry points.
                            if (avgProxBonus <= 1 &&
                                gotFullCombo &&
                                bonusBonusPoints == 0)
                            {
                                goalsCompleted.Add(2);
                            }

                            // Goal 3 Score
                            if (percentScore >= 95)
                            {
                                goalsCompleted.Add(3);
                            }

                            // Score goal
                            if (points >= 195000)
                            {
                                goalsCompleted.Add(4);
                            }

                            if (points >= 212000)
                            {
                                AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PLATINUM_LANDOFTHELOST);
                            }
                        }
                        break;
                    case "oasis": // No long jacks Goal 0
                        {
                            bool noLongJacks = true;
                            bool previousJack = false;
                            // A note is part of a close pair when the next note's MSIntoSong is
                            // less than 500 × 100 / (bpm + 0.001) later; at 120 bpm that is about
                            // 416.7. Such notes, and the note right after a run of them, must be
                            // MISS. Every other note fails on a MISS in its primary or secondary
                            // grade. The 0.001 keeps a bpm of 0 from dividing by zero.
                            for (int i = 0; i < notes.Count; i++)
                            {
                                Note note = notes[i];
                                Note future = (i + 1 < notes.Count ? notes[i + 1] : null);

                                if(future != null &&
                                    (future.MSIntoSong - note.MSIntoSong) < (500f * (100f/(RhythmEngine.Instance.getBPM() + 0.001f))))
                                {
                                    previousJack = true;
                                    if (note.getGrade() != Note.MISS)
                                    {
                                        noLongJacks = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (previousJack)
                                    {
                                        if (note.getGrade() != Note.MISS)
                                        {
                                            noLongJacks = false;
                                            break;
                                        }
                                        else
                                        {
                                            previousJack = false;
                                        }
                                    }
                                    else
                                    {
                                        if(note.getGrade() == Note.MISS || note.getSecondNoteGrade() == Note.MISS)
                                        {
                                            noLongJacks = false;
                                            break;
                                        }
                                    }
                                }
                            }

                            if (noLongJacks)
                            {
                                goalsCompleted.Add(0);
                            }

                            // Goal 1 Proximity bonus on every note
                            bool amassDash = true;
                            // Every note needs a proximityBonus above 0, so both 0 and -1 fail.
                            for (int i = 0; i < notes.Count; i++)
                            {
                                if (notes[i].proximityBonus <= 0)
                                {
                                    amassDash = false;
                                    break;
                                }
                            }

                            if (amassDash)
                            {
                                goalsCompleted.Add(1);
                            }

                            // Goal 2 boss art
                            bool bossArt = true;
                            // Uses the same all-perfect rule for boss notes as supremacy goal 1.
                            for (int i = 0; i < notes.Count; i++)
                            {
                                if (notes[i].isAPartOfBoss == true)
                                {
                                    if (!(notes[i].getGrade() == 1 &&
                                        (notes[i].SecondButtonId == -1 ||
                                         (notes[i].SecondButtonId != -1 && notes[i].getSecondNoteGrade() == 1))))
                                    {
                                        bossArt = false;
                                        break;
                                    }
                                }
                            }


                            if (bossArt)
                            {
                                goalsCompleted.Add(2);
                            }

                            // Goal 3 Score
                            if (percentScore >= 95)
                            {
                                goalsCompleted.Add(3);
                            }

                            // Score Goal
                            if (points >= 210000)
                            {
                                goalsCompleted.Add(4);
                            }

                            if (points >= 228000)
                            {
                                AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PLATINUM_OASIS);
                            }
                        }
                        break;
                    case "youbringtherain": // No perfects no goods Goal 0
                        {
                            bool goalFailed;
                            // Needs the player's stayedInUpperAreaOfScreen flag and a full combo.
                            if (GameEngine.Instance.GetPlayer().stayedInUpperAreaOfScreen)
                            {
                                goalFailed = !gotFullCombo;
                            }
                            else
                            {
                                goalFailed = true;
                            }
                            if (!goalFailed)
                            {
                                goalsCompleted.Add(0);
                            }

                            // Goal 1 never move down and always break streaks
                            bool neverMovedDown = true;
                            bool previousJack = false;
                            // Uses the close-pair test from oasis with the grades reversed.
                            // Close-pair notes, and the note that ends a run, must not be MISS.
                            // Every other note must have a MISS primary and, when it has a second
                            // button, a secondary that is not MISS.
                            for (int i = 0; i < notes.Count; i++)
                            {
                                Note note = notes[i];
                                Note future = (i + 1 < notes.Count ? notes[i + 1] : null);

                                if (future != null &&
                                    (future.MSIntoSong - note.MSIntoSong) < (500f * (100f / (RhythmEngine.Instance.getBPM() + 0.001f))))
                                {
                                    previousJack = true;
                                    if (note.getGrade() == Note.MISS)
                                    {
                                        neverMovedDown = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (previousJack)
                                    {
                                        if (note.getGrade() == Note.MISS)
                                        {
                                            neverMovedDown = false;
                                            break;
                                        }
                                        else
                                        {
                                            previousJack = false;
                                        }
                                    }
                                    else
                                    {
                                        if (note.getGrade() != Note.MISS ||
                                            (note.SecondButtonId != -1 && note.getSecondNoteGrade() == Note.MISS))
                                        {
                                            neverMovedDown = false;
                                            break;
                                        }
                                    }
                                }
                            }

                            if (neverMovedDown)
                            {
                                goalsCompleted.Add(1);
                            }

                            // Goal 2 full combo with less than 75000 points
                            if (gotFullCombo &&
                                points < 75000)
                            {
                                // A full combo that still keeps points under 75000.
                                goalsCompleted.Add(2);
                            }

                            // Goal 3 Score
                            if (percentScore >= 95)
                            {
                                goalsCompleted.Add(3);
                            }

                            if (points >= 365000)
                            {
                                goalsCompleted.Add(4);
                            }

                            if (points >= 390000)
                            {
                                AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PLATINUM_YOUBRINGTHERAIN);
                            }
                        }
                        break;
                    case "themessage": // Go with full dash, full combo, never get hit, don't move in first minute nor need to / no powerups besides life Goal 0
                        {
                            bool goalFailed;
                            // Same rule as landofthelost goal 0.
                            if (noShooting && collectedAllPowerups)
                            {
                                goalFailed = livesLost != 0;
                            }
                            else
                            {
                                goalFailed = true;
                            }
                            if (!goalFailed)
                            {
                                goalsCompleted.Add(0);
                            }

                            // Go for 50 dashes
                            //Goal 1
                            int dashes = 0;
                            // Counts the notes whose proximityBonus reaches Note.MAX_PROX_BONUS;
                            // 50 or more pass.
                            for (int i = 0; i < notes.Count; i++)
                            {
                                if (notes[i].proximityBonus >= Note.MAX_PROX_BONUS)
                                {
                                    dashes++;
                                }
                            }

                            if (dashes >= 50)
                            {
                                goalsCompleted.Add(1);
                            }

                            // Goal 2 - Never move up or down
                            bool neverMoveUDOrDown = ((GameEngine.Instance.GetPlayer().timeMovedFirstUp == -1 || GameEngine.Instance.GetPlayer().timeMovedFirstUp >= 147000) &&
                                                      (GameEngine.Instance.GetPlayer().timeMovedFirstDown == -1 || GameEngine.Instance.GetPlayer().timeMovedFirstDown >= 147000) &&
                                                      livesLost == 0);
                            // The first up-move time and the first down-move time must each be -1
                            // or at least 147000, and no life may be lost.
                            if (neverMoveUDOrDown)
                            {
                                goalsCompleted.Add(2);
                            }

                            // Goal 3 Score
                            if (percentScore >= 95)
                            {
                                goalsCompleted.Add(3);
                            }

                            if (points >= 255000)
                            {
                                goalsCompleted.Add(4);
                            }

                            if (points >= 270000)
                            {
                                AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PLATINUM_THEMESSAGE);
                            }
                        }
                        break;
                    case "tempo": // Proximity bonus through the boss section Goal 0
                        {
                            // Boss section bounds
                            int minTime = RhythmEngine.Instance.SongNotes.bossSections[0].msIntoSong;
                            // Reads the first two boss-section entries as start and end, so this
                            // song needs at least two. Notes from minTime to maxTime inclusive
                            // must each have a proximityBonus above 0, and the boss's
                            // diedDuringBoss flag must be false.
                            int maxTime = RhythmEngine.Instance.SongNotes.bossSections[1].msIntoSong;

                            bool neverGotSecondNote = true;
                            for (int i = 0; i < notes.Count; i++)
                            {
                                if (!(notes[i].MSIntoSong < minTime || notes[i].MSIntoSong > maxTime))
                                {
                                    if (notes[i].proximityBonus <= 0)
                                    {
                                        neverGotSecondNote = false;
                                        break;
                                    }
                                }
                            }

                            if (neverGotSecondNote)
                            {
                                if (!MapManager.Instance.GetCurrentBoss().diedDuringBoss)
                                {
                                    goalsCompleted.Add(0);
                                }
                            }

                            // Goal 1 - 50 note streak, no misses
                            {
                                // Same streak rule as supremacy goal 0, but the streak must reach
                                // 50.
                                int curStreak = 0;
                                for (int i = 0; i < notes.Count; i++)
                                {
                                    if (notes[i].SecondButtonId != -1)
                                    {
                                        if (notes[i].getSecondNoteGrade() == 1)
                                        {
                                            curStreak++;

                                            if (curStreak >= 50)
                                            {
                                                goalsCompleted.Add(1);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            curStreak = 0;
                                        }
                                    }

                                    if (notes[i].getGrade() == 1)
                                    {
                                        curStreak++;

                                        if (curStreak >= 50)
                                        {
                                            goalsCompleted.Add(1);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        curStreak = 0;
                                    }
                                }
                            }

                            // Goal 2 - No powerups besides life
                            if (noShooting && collectedAllPowerups && livesLost == 0)
                            {
                                // Same condition as landofthelost goal 0.
                                goalsCompleted.Add(2);
                            }

                            // Goal 3 Score
                            if (percentScore >= 95)
                            {
                                goalsCompleted.Add(3);
                            }

                            if (points >= 365000)
                            {
                                goalsCompleted.Add(4);
                            }

                            if (points >= 390000)
                            {
                                AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PLATINUM_TEMPO);
                            }
                        }
                        break;
                    case "machinerhythm": // Stayed closer in the upper area, Full combo, no powerups besides life Goal 0
                        {
                            // Goal 0 needs only the upper-area flag; goals 1 and 2 also need every
                            // powerup and no lost life.
                            if (GameEngine.Instance.GetPlayer().stayedInUpperAreaOfScreen)
                            {
                                goalsCompleted.Add(0);
                            }

                            // Go with no shooting
                            if (noShooting && collectedAllPowerups && livesLost == 0)
                            {
                                goalsCompleted.Add(1);
                            }

                            // Goal 2 Go with full combo
                            if (gotFullCombo && collectedAllPowerups && livesLost == 0)
                            {
                                goalsCompleted.Add(2);
                            }

                            // Goal 3 Score
                            if (percentScore >= 95)
                            {
                                goalsCompleted.Add(3);
                            }

                            if (points >= 255000)
                            {
                                goalsCompleted.Add(4);
                            }

                            if (points >= 280000)
                            {
                                AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PLATINUM_MACHINERHYTHM);
                            }
                        }
                        break;
                }
                

                // Clears the level index once goals are decided; songNameShort and curLevel were
                // captured earlier in PrepForShow.
                LevelManager.Instance.SetCurrentLevelIndex(-1, -1);
            }
        }
    }
}
