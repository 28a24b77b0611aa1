/*
 * Holds the player's profile state as one shared instance: local profiles, the online login,
 * friends, challenges, equipped medals, skins and per-song stats downloaded from the game's web
 * server. GetOnlineProfileData posts the user name, cuts the reply into marked sections and
 * name=value fields with ParseOnlineData, and fills onlineLevelScores, equippedMedals, customSkins
 * and the challenge streak. It also unlocks achievements through AchievementManager. The per-song
 * getters read only onlineLevelScores, so they give defaults until a fetch has run and OnlineMode
 * is on. Medal, title and challenge-score changes are posted to misc.php with the stored login and
 * password, and are also applied to the local fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using RhythmDestruction_Windows.Source.Net;

namespace RhythmDestruction_Windows.Source.Menu
{
    /// <summary>
    /// Best results for one song, built by GetOnlineProfileData from one song record; the parse
    /// there never sets afScore, bestStreak, difficulty or overallRank, so those keep their
    /// defaults.
    /// </summary>
    class LevelStatsObj
    {
        public string levelName = "";
        public float highScore = 0;
        public float highScorePoints = 0;
        public float afScore = 0;
        public string difficulty = "";
        public int attempts = 0;
        public int msoff = 0; //ms off        
        public int passed = 0;
        public int failed = 0;
        public int bestStreak = 0;
        /// <summary>
        /// Goal flags split from a '|'-separated field; an entry equal to "1" counts as a completed
        /// goal.
        /// </summary>
        public string[] goalsCompleted = null;
        public int overallRank = 0;
    }

    /// <summary>
    /// Element type of levelsPlayedThisSession.
    /// </summary>
    class LevelResultsObj
    {
        public string levelName;
        public bool passed;
        public float percent;
        public int score;
        public int fantasticCount;
        public int excellentCount;
        public int decentCount;
        public int missCount;
        public int livesLost;

    }

    /// <summary>
    /// A local profile; GetProfile and GetCurrentProfile return these by position in the profiles
    /// list.
    /// </summary>
    class Profile
    {
        public string name;

        public int totalEnemiesKilled;
        public int totalFantastics;
        public int totalMisses;

        public List<Achievement> achievements = new List<Achievement>();
        
        public List<LevelStatsObj> levelsStats = new List<LevelStatsObj>();
    }

    /// <summary>
    /// One entry of the friends list; SetFriends takes these as given, while SetPendingFriends
    /// builds entries with only username and isPending set.
    /// </summary>
    class Friend
    {
        public string username;
        public bool online;
        public bool isPending = false;
        public string lastOnline;

        public int challengeLevel;
        public int challengePoints;
        public int challengeWins;
        public int challengeLosses;
        public int challengeStreak;

        public bool confirmedFriend = false;


    }

    /// <summary>
    /// Both sides' results for one challenge, split into challenger and opponent fields;
    /// SetChallengeScore fills the side whose name equals the current profile name.
    /// </summary>
    public class Challenge
    {
        public static string[] challengeTypes = { "Most Points", "Highest Percent", "Overall Score" };

        public string message = "";

        public enum Status
        {
            CHALLENGE_TIMED_OUT = -1,
            CHALLENGE_ISSUED = 0,
            CHALLENGE_ACCEPTED = 1,
            CHALLENGE_COMPLETE = 2,
            CHALLENGE_DENIED = 3
        };

        public string challenger;
        public float challengerScore;
        public int challengerScorePoints;
        public float challengerAFScore;
        public int challengerPickups;
        public int challengerDeaths;
        public int challengerAllAroundScore;
        public int challengerCP;

        public string opponent;
        public float opponentScore;
        public int opponentScorePoints;
        public float opponentAFScore;
        public int opponentPickups;
        public int opponentDeaths;
        public int opponentAllAroundScore;
        public int opponentCP;

        public Status currentStatus;
        public string songName;
        public int id;
        public ChallengeGoalType goalType;
        public string winner;
        public string completedTimestamp;
        public string expireTimer;
        public int user1ViewedResults;
        public int user2ViewedResults;
        public string vsRecord;
        public int vsWins = 0;
        public int vsLosses = 0;

        public string vsHeadToHead;
        public string vsTotalCP;
        public string vsLevel;
        public string vsPersonalBestPoints;
        public string vsPersonalBestPercent;
        public string vsLBRank;

        
    }

    public class MailMessage
    {
        public string to;
        public string from;
        public string message;
        public bool read;

        public string timeStamp; 
        public int id;
    }

    /// <summary>
    /// Reached through the static Instance property, whose object is created once when the type is
    /// first used.
    /// </summary>
    class ProfileManager
    {
        private static readonly ProfileManager instance = new ProfileManager();

        /// <summary>
        /// Index into profiles, stored unchecked by SetCurrentProfile; GetCurrentProfile indexes
        /// with it directly, so it must be within range.
        /// </summary>
        private int currentProfile = 0;

        private List<Profile> profiles = new List<Profile>();
        private string defaultOfflineProfileName;

        //Skins
        public List<int> customSkins = new List<int>();

        /// <summary>
        /// Index into customSkins, not a skin value; GetCurrentShipSkinName reads
        /// customSkins[currentSkinIndex].
        /// </summary>
        public int currentSkinIndex = 0;

        

        /// <summary>
        /// Empty means no online login, and GetCurrentProfileName then falls back to the local
        /// profile's name.
        /// </summary>
        private string OnlineUserName = "";
        private string OnlinePassword = "";

        private bool AutoLogin = false;
        private bool OnlineMode = false;

        //friends
        private int numFriendsOnline = 0;
        public int numPendingFriends = 0;

        /// <summary>
        /// Null until GetOnlineProfileData runs; the per-song getters loop over it whenever
        /// OnlineMode is on, so it must be filled by then.
        /// </summary>
        public List<LevelStatsObj> onlineLevelScores;
        /// <summary>
        /// Null until SetFriends or SetPendingFriends runs; GetAreFriends treats null as having no
        /// friends.
        /// </summary>
        public List<Friend> friends;
        public Challenge[] challenges;
        public List<MailMessage> mailMessages;

        //challenges
        private int numChallenges = -1;
        private int numPendingChallenges = 0;
        /// <summary>
        /// Index into challenges of the challenge being played, -1 for none; SetChallengeScore
        /// reads it and then sets it back to -1.
        /// </summary>
        public int CurrentChallenge = -1;
        
        public int challengeLevel = 1;
        public int challengePoints = 0;

        public bool mailMessagesDirty = true;

        /// <summary>
        /// Holds positions in AchievementManager's list, not medal ids: SetEquippedMedal and
        /// UnEquipMedal first convert a medal id to that index. SetEquippedMedal keeps the newest
        /// first and trims to four.
        /// </summary>
        public List<int> equippedMedals = new List<int>();
        public string currentTitle = "";

        public int receiveChallenges = 0;

        public int challengeRank = -1;
        public int currentChallengeStreak = 0;

        public int challengeWins = 0;
        public int challengeLosses = 0;
        
        /// <summary>
        /// Kept in memory only: NumPlayedPlus1 and NumPassedPlus1 raise these counts and
        /// ResetNumSongsPassedInARow clears the streak.
        /// </summary>
        private int numSongsPlayed = 0;
        private int numSongsPassedInARow = 0;

        public List<LevelResultsObj> levelsPlayedThisSession = new List<LevelResultsObj>();

        /// <summary>
        /// Seeds customSkins with the value 0 so that currentSkinIndex 0 is valid before any skins
        /// are loaded.
        /// </summary>
        public ProfileManager()
        {
            this.customSkins = new List<int>();
            this.customSkins.Add(0);
        }

        public string GetCurrentShipSkinName()
        {
            // Maps the skin value at the current index to a name; any value other than the two
            // listed gives "Default".
            switch (this.customSkins[currentSkinIndex])
            {
                case (int)SKINS.SHIP_DEFAULT:
                    return "Default";
                case (int)SKINS.SHIP_KICKSTARTER:
                    return "KickStarter";
                default:
                    return "Default";
            }
        }

        public void NumPlayedPlus1()
        {
            this.numSongsPlayed++;
        }

        /// <summary>
        /// Exact, case-sensitive match on username; pending entries inserted by SetPendingFriends
        /// count as friends here too.
        /// </summary>
        public bool GetAreFriends(string user)
        {
            if (friends != null)
            {
                for (int i = 0; i < friends.Count; i++)
                {
                    if (friends[i].username == user)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the achievement index for medalID and returns early when no achievement has that
        /// id or it is already equipped. It posts and equips only when that achievement is
        /// unlocked.
        /// </summary>
        public void SetEquippedMedal(int medalID)
        {
            int achievementNum = -1;

            for (int i = 0; i < AchievementManager.Instance.GetNumAchievements(); i++)
            {
                if ((int)AchievementManager.Instance.GetAchievement(i).id == medalID)
                {
                    achievementNum = i;
                    break;
                }
            }

            if (achievementNum == -1) return;

            for (int i = 0; i < this.equippedMedals.Count; i++)
            {
                if (this.equippedMedals[i] == achievementNum) return;
            }

            if (AchievementManager.Instance.GetAchievement(achievementNum).unlocked)
            {
                // The server reply is not read; the local list changes once HttpPost returns,
                // whatever the reply says.
                string postString = "loginName=" + Instance.GetCurrentProfileName();
                postString += "&password=" + Instance.GetCurrentPassword();
                postString += "&functionToCall=equipMedal";
                postString += "&param1=" + achievementNum;

                string resultHTML = WebManager.Instance.HttpPost(postString, Game1.WEBSERVER + "misc.php");

                // Keeps the list at four: with [a,b,c,d], index 3 (d) is dropped and the new medal
                // goes to the front, giving [n,a,b,c].
                if (this.equippedMedals.Count > 3)
                {
                    this.equippedMedals.RemoveAt(3);
                }

                this.equippedMedals.Insert(0, achievementNum);
            }

            // Reached even when nothing was equipped in this call, such as for a locked medal, so
            // a list that already holds four also triggers this unlock.
            if (this.equippedMedals.Count == 4)
            {
                AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.EQUIP_4_MEDALS);
            }
        }

        /// <summary>
        /// Uses the same id-to-index lookup; nothing happens unless the medal is both equipped and
        /// unlocked, and the server is posted to before the local entry is removed.
        /// </summary>
        public void UnEquipMedal(int medalID)
        {
            int achievementNum = -1;

            for (int i = 0; i < AchievementManager.Instance.GetNumAchievements(); i++)
            {
                if ((int)AchievementManager.Instance.GetAchievement(i).id == medalID)
                {
                    achievementNum = i;
                    break;
                }
            }

            if (achievementNum == -1) return;

            bool unEquipped = false;
            int indExt = -1;
            for (int i = 0; i < this.equippedMedals.Count; i++)
            {
                if (this.equippedMedals[i] == achievementNum)
                {
                    unEquipped = true;
                    indExt = i;
                    break;
                }
            }

            if (unEquipped)
            {
                if (AchievementManager.Instance.GetAchievement(achievementNum).unlocked)
                {
                    string postString = "loginName=" + Instance.GetCurrentProfileName();
                    postString += "&password=" + Instance.GetCurrentPassword();
                    postString += "&functionToCall=unequipMedal";
                    postString += "&param1=" + achievementNum;

                    string resultHTML = WebManager.Instance.HttpPost(postString, Game1.WEBSERVER + "misc.php");

                    this.equippedMedals.RemoveAt(indExt);
                }
            }
        }

        public void SetNumChallenges(int num, int pendingChallenges)
        {
            this.numChallenges = num;
            this.numPendingChallenges = pendingChallenges;
        }

        public int GetNumChallenges()
        {
            return this.numChallenges;
        }

        public int GetNumPendingChallenges()
        {
            return this.numPendingChallenges;
        }

        public int GetNumSongsPlayed()
        {
            return this.numSongsPlayed;
        }

        public int GetNumFriendsOnline()
        {
            return this.numFriendsOnline;
        }

        public int GetNumPendingFriends()
        {
            return this.numPendingFriends;
        }

        public void NumPassedPlus1()
        {
            this.numSongsPassedInARow++;
        }

        public int GetNumSongsPassedInARow()
        {
            return this.numSongsPassedInARow;
        }

        public void ResetNumSongsPassedInARow()
        {
            this.numSongsPassedInARow = 0;
        }

        /// <summary>
        /// Rebuilds the list from the array, dropping nulls and moving each online friend to the
        /// top as it is met. Online friends end up in reverse of their array order: [A online, B
        /// offline, C online] becomes [C, A, B].
        /// </summary>
        public void SetFriends(Friend[] ourFriends, int numOnline)
        {
            friends = new List<Friend>();
            friends.AddRange(ourFriends);

            for (int i = 0; i < friends.Count; i++)
            {
                if (friends[i] == null)
                {
                    // Stepping i back makes the loop look at the element that slid into the
                    // removed slot.
                    friends.RemoveAt(i);
                    i--;
                    continue;
                }

                if (friends[i].online)//move friend up to top of list
                {
                    Friend curFriend = friends[i];
                    // Moving item i to the front shifts the earlier items down by one, so index
                    // i+1 still points at a friend not yet visited.
                    friends.RemoveAt(i);
                    friends.Insert(0, curFriend);
                }
            }

            // Taken from the caller, not counted from the list.
            numFriendsOnline = numOnline;
        }

        /// <summary>
        /// Inserts one pending entry per name at the first offline friend's position, so pending
        /// names sit between online and offline friends. Each insert uses the same position, so the
        /// names appear in reverse order. If no friend is offline or the list is empty, friendPos
        /// stays 0 and the names go to the very top.
        /// </summary>
        public void SetPendingFriends(string[] pendingFriends)
        {
            if (this.friends == null)
            {
                this.friends = new List<Friend>();
            }

            int friendPos = 0;

            for (int i = 0; i < this.friends.Count; i++)
            {
                if (!this.friends[i].online)
                {
                    friendPos = i;
                    break;
                }
            }

            for (int i = 0; pendingFriends != null && i < pendingFriends.Length; i++)
            {
                string curFriend = pendingFriends[i];
                Friend pendingFriend = new Friend();
                pendingFriend.username = curFriend;
                pendingFriend.isPending = true;
                this.friends.Insert(friendPos, pendingFriend);
            }

            numPendingFriends = pendingFriends == null ? 0 : pendingFriends.Length;
        }

        public bool GetIsOnline()
        {
            return OnlineMode;
        }

        public void SetOnlineMode(bool val)
        {
            OnlineMode = val;
        }

        /// <summary>
        /// The title is set locally before the post, so it stays set even if the post throws; any
        /// exception is swallowed.
        /// </summary>
        public void SetTitle(string title)
        {
            try
            {
                this.currentTitle = title;

                string postString = "loginName=" + Instance.GetCurrentProfileName();
                postString += "&password=" + Instance.GetCurrentPassword();
                postString += "&functionToCall=setTitle";
                postString += "&param1=" + title;

                string resultHTML = WebManager.Instance.HttpPost(postString, Game1.WEBSERVER + "misc.php");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Needs challenges set and CurrentChallenge to be a valid index into it. Only percent and
        /// points are written into the local Challenge, on the side matching the current profile
        /// name. Every value is sent to the server, and then the current challenge is cleared and
        /// the server is pinged again.
        /// </summary>
        public void SetChallengeScore(float percent,
            int points,
            int overallScore,
            float afScore,
            int pickups,
            int deaths)
        {
            Challenge curChallenge = challenges[this.CurrentChallenge];

            if (curChallenge.challenger == Instance.GetCurrentProfileName())
            {
                curChallenge.currentStatus = Challenge.Status.CHALLENGE_TIMED_OUT;
                curChallenge.challengerScore = percent;
                curChallenge.challengerScorePoints = points;
            }
            else if (curChallenge.opponent == Instance.GetCurrentProfileName())
            {
                curChallenge.currentStatus = Challenge.Status.CHALLENGE_TIMED_OUT;
                curChallenge.opponentScore = percent;
                curChallenge.opponentScorePoints = points;
            }

            // Posted even when neither side's name matches the current profile name.
            string postString = "loginName=" + Instance.GetCurrentProfileName();
            postString += "&password=" + Instance.GetCurrentPassword();
            postString += "&functionToCall=setChallengeScore";
            postString += "&param1=" + curChallenge.id;
            postString += "&param2=" + percent;
            postString += "&param3=" + points;
            postString += "&param4=" + afScore;
            postString += "&param5=" + pickups;
            postString += "&param6=" + deaths;
            postString += "&param7=" + overallScore;

            string resultHTML = WebManager.Instance.HttpPost(postString, Game1.WEBSERVER + "misc.php");

            this.CurrentChallenge = -1;
            Program.game.RePingServer();
        }

        /// <summary>
        /// Stores the login and fetches with force set, so the download runs even while OnlineMode
        /// is still off.
        /// </summary>
        public void SetOnlineProfile(string name, string pw, bool autoLogin)
        {
            OnlineUserName = name;
            OnlinePassword = pw;
            AutoLogin = autoLogin;

            GetOnlineProfileData(true);
        }

        /// <summary>
        /// Gives false for an unknown medal id: achievementNum stays -1, which SetEquippedMedal
        /// never stores and the loader filters out.
        /// </summary>
        public bool GetIsMedalEquipped(int medalID)
        {
            int achievementNum = -1;

            for (int i = 0; i < AchievementManager.Instance.GetNumAchievements(); i++)
            {
                if ((int)AchievementManager.Instance.GetAchievement(i).id == medalID)
                {
                    achievementNum = i;
                    break;
                }
            }

            for (int i = 0; i < this.equippedMedals.Count; i++)
            {
                if (this.equippedMedals[i] == achievementNum)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs only when online or forced. Any exception, such as a missing section marker or a
        /// number that fails to parse, ends the fetch silently and leaves whatever was already
        /// replaced. onlineLevelScores is reset to an empty list first, so after a failure it holds
        /// only the songs parsed before the failure.
        /// </summary>
        public void GetOnlineProfileData(bool force)
        {
            try
            {
                if (Instance.GetIsOnline() || force)
                {
                    onlineLevelScores = new List<LevelStatsObj>();

                    string postString = "username=" + this.OnlineUserName;
                    string resultHTML = WebManager.Instance.HttpPost(postString, Game1.WEBSERVER + "AllUserStats.php");

                    //process medals
                    int indstart = resultHTML.IndexOf("AllMedals{") + 11;
                    // Section length, measured from indstart, which points past the opening
                    // marker, up to the start of the closing marker.
                    int indend = resultHTML.IndexOf("}EndAllMedals") - indstart;
                    string allMedals = resultHTML.Substring(indstart, indend);

                    // The full medal list, '|'-separated, goes to AchievementManager before the
                    // unlocked ids are applied.
                    string[] allMedalsList = allMedals.Split('|');
                    AchievementManager.Instance.SetAchievements(allMedalsList);

                    indstart = resultHTML.IndexOf("Medals{") + 7;
                    indend = resultHTML.IndexOf("}EndMedals") - indstart;
                    string medals = resultHTML.Substring(indstart, indend);
                    string[] medalsList = medals.Split(',');

                    // Length - 1 skips the last piece, which is the empty text after a trailing
                    // comma: "3,7," splits to ["3","7",""] and only 3 and 7 are unlocked.
                    for (int i = 0; i < medalsList.Length - 1; i++)
                    {
                        AchievementManager.Instance.SetAchievementUnlocked(Convert.ToInt32(medalsList[i]));
                    }

                    // These two medals are detected by a "medal[n]" tag anywhere in the reply
                    // rather than through the id list above.
                    if (resultHTML.Contains("medal[" + (int)ACHIEVEMENTS.PLAY_5_CONSECUTIVE_DAYS_IN_A_ROW + "]"))
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PLAY_5_CONSECUTIVE_DAYS_IN_A_ROW);
                    }

                    if (resultHTML.Contains("medal[" + (int)ACHIEVEMENTS.PLAY_10_CONSECUTIVE_DAYS_IN_A_ROW + "]"))
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.PLAY_10_CONSECUTIVE_DAYS_IN_A_ROW);
                    }

                    //process songs
                    string[] userStats = resultHTML.Substring(0, resultHTML.IndexOf("percentAvg=")).Split(';');
                    // userStats, cut from the text before "percentAvg=", holds one ';'-terminated
                    // record per song; Length - 1 skips the piece after the last ';'.
                    int numSongsUnlocked = 0;
                    for (int i = 0; i < userStats.Length - 1; i++)
                    {
                        LevelStatsObj checkStats = new LevelStatsObj();

                        // Each field is found by name inside this song's record and read up to the
                        // next comma.
                        checkStats.levelName = ParseOnlineData(userStats[i], "songName", ',');
                        checkStats.highScorePoints = (float)System.Convert.ToDouble(ParseOnlineData(userStats[i], "points", ','));
                        checkStats.highScore = (float)System.Convert.ToDouble(ParseOnlineData(userStats[i], "score", ','));
                        checkStats.attempts = System.Convert.ToInt32(ParseOnlineData(userStats[i], "attempts", ','));
                        checkStats.passed = System.Convert.ToInt32(ParseOnlineData(userStats[i], "passed", ','));
                        checkStats.failed = System.Convert.ToInt32(ParseOnlineData(userStats[i], "failed", ','));
                        checkStats.msoff = (int)System.Convert.ToDouble(ParseOnlineData(userStats[i], "msoff", ','));
                        checkStats.goalsCompleted = ParseOnlineData(userStats[i], "goals", ',').Split('|');

                        int goalsCount = 0;
                        for (int x = 0; x < checkStats.goalsCompleted.Length; x++)
                        {
                            if (checkStats.goalsCompleted[x] == "1")
                            {
                                goalsCount++;
                            }
                        }

                        // A song counts once at least five goal flags equal "1"; one of the listed
                        // song names also unlocks that song's own goals medal.
                        if (goalsCount >= 5)
                        {
                            numSongsUnlocked++;

                            switch (checkStats.levelName)
                            {
                                case "supremacy":
                                    AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.GOALS_SUPREMACY);
                                    break;
                                case "dynamo":
                                    AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.GOALS_DYNAMO);
                                    break;
                                case "esperanza":
                                    AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.GOALS_ESPERANZA);
                                    break;
                                case "who":
                                    AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.GOALS_WHO);
                                    break;
                                case "landofthelost":
                                    AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.GOALS_LANDOFTHELOST);
                                    break;
                                case "youbringtherain":
                                    AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.GOALS_YOUBRINGTHERAIN);
                                    break;
                                case "tempo":
                                    AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.GOALS_TEMPO);
                                    break;
                                case "machinerhythm":
                                    AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.GOALS_MACHINERHYTHM);
                                    break;
                                case "oasis":
                                    AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.GOALS_OASIS);
                                    break;
                                case "themessage":
                                    AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.GOALS_THEMESSAGE);
                                    break;
                            }

                        }

                        onlineLevelScores.Add(checkStats);
                    }

                    // GOALS_GOALIE needs at least one parsed song and every parsed song to meet
                    // the five-goal rule.
                    if (onlineLevelScores.Count > 0 && numSongsUnlocked >= onlineLevelScores.Count)
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.GOALS_GOALIE);
                    }


                    // The fields after the song records are read up to the next '|'.
                    float percentAvg = (float)System.Convert.ToDouble(ParseOnlineData(resultHTML, "percentAvg", '|'));
                    string preEquippedMedals = ParseOnlineData(resultHTML, "equippedMedals", '|');
                    string[] _medals = preEquippedMedals.Split(',');
                    // Replaced rather than merged; "-1" and empty entries are skipped.
                    this.equippedMedals = new List<int>();
                    for (int i = 0; i < _medals.Length; i++)
                    {
                        if (_medals[i] != "-1" && _medals[i] != "")
                        {
                            this.equippedMedals.Add(Convert.ToInt32(_medals[i]));
                        }
                    }


                    currentTitle = ParseOnlineData(resultHTML, "currentTitle", '|');

                    currentChallengeStreak = int.Parse(ParseOnlineData(resultHTML, "challengeStreak", '|'));

                    // Skins are appended after the existing entries, which include the 0 added by
                    // the constructor.
                    string skinOptions = ParseOnlineData(resultHTML, "customSkins", '|');
                    if (skinOptions.Length > 0)
                    {
                        string[] _skins = skinOptions.Split(',');
                        for (int i = 0; i < _skins.Length; i++)
                        {
                            customSkins.Add(int.Parse(_skins[i]));
                        }
                    }

                    if (currentChallengeStreak >= 10)
                    {
                        AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.WIN_10_CHALLENGES_IN_A_ROW);
                    }

                    // Stored in ChallengeScreen's static default, not in this.receiveChallenges.
                    ChallengeScreen.defaultReceiveType = (ChallengeReceiveType)Convert.ToInt32(ParseOnlineData(resultHTML, "receiveChallenges", '|'));

                    LevelManager.Instance.SetTiersUnlocked();
                }
            }
            catch (Exception e)
            {
                string ee = e.ToString();
            }
        }

        /// <summary>
        /// Finds the first occurrence of optionName, skips it plus one character (the '=' in the
        /// replies parsed here), then copies characters until the delimiter or the end of the text.
        /// For "points=120,score=95" and "points": valueStart = 0 + 6 + 1 = 7, giving "120".
        /// </summary>
        public string ParseOnlineData(string configFile, string optionName, char delimiter)
        {
            int optionStart = configFile.IndexOf(optionName);
            string value = "";
            int valueStart = optionStart + optionName.Length + 1;

            while (configFile[valueStart] != delimiter)
            {
                value += configFile[valueStart++];
                // Ends the copy at the end of the text when no delimiter follows the last value.
                if (valueStart >= configFile.Length)
                {
                    break;
                }
            }
            return value;
        }

        public int GetNumProfiles()
        {
            return profiles.Count;
        }

        public void SetDefaultOfflineProfileName(string name)
        {
            defaultOfflineProfileName = name;
        }

        public Profile GetProfile(int index)
        {
            return profiles[index];
        }

        public Profile GetCurrentProfile()
        {
            return profiles[currentProfile];
        }

        /// <summary>
        /// The online login name wins; otherwise the selected local profile's name, or "" when
        /// there are no profiles.
        /// </summary>
        public string GetCurrentProfileName()
        {
            if (this.OnlineUserName != "")
            {
                return this.OnlineUserName;
            }
            else if (currentProfile >= 0 && profiles.Count > 0)
            {
                return profiles[currentProfile].name;
            }
            else
            {
                return "";
            }

        }

        public string GetCurrentPassword()
        {
            return OnlinePassword;
        }

        public bool GetLoginAutomatically()
        {
            return AutoLogin;
        }

        public static ProfileManager Instance
        {
            get
            {
                return instance;
            }
        }

        public void LoadContent(ContentManager content)
        {
            try
            {
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// No range check; GetCurrentProfile indexes profiles with this value directly.
        /// </summary>
        public void SetCurrentProfile(int num)
        {
            currentProfile = num;
        }

        /// <summary>
        /// Case-insensitive match on levelName, and the first match wins; gives 0 when offline or
        /// when the song is not in the list.
        /// </summary>
        public float GetHighestScoreForLevel(string songName)
        {
            float result = 0;
            if (this.OnlineMode)
            {
                for (int i = 0; i < this.onlineLevelScores.Count; i++)
                {
                    if (this.onlineLevelScores[i].levelName.ToLower() == songName.ToLower())
                    {
                        result = this.onlineLevelScores[i].highScore;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same lookup as GetHighestScoreForLevel, returning afScore.
        /// </summary>
        public float GetHighestAFScoreForLevel(string songName)
        {
            float result = 0;

            if (this.OnlineMode)
            {
                for (int i = 0; i < this.onlineLevelScores.Count; i++)
                {
                    if (this.onlineLevelScores[i].levelName.ToLower() == songName.ToLower())
                    {
                        result = this.onlineLevelScores[i].afScore;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same lookup as GetHighestScoreForLevel, returning highScorePoints.
        /// </summary>
        public float GetHighestScorePointsForLevel(string songName)
        {
            float result = 0;

            if (this.OnlineMode)
            {
                for (int i = 0; i < this.onlineLevelScores.Count; i++)
                {
                    if (this.onlineLevelScores[i].levelName.ToLower() == songName.ToLower())
                    {
                        result = this.onlineLevelScores[i].highScorePoints;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same lookup as GetHighestScoreForLevel; the int bestStreak is returned as a float.
        /// </summary>
        public float GetBestStreakForLevel(string songName)
        {
            float result = 0;

            if (this.OnlineMode)
            {
                for (int i = 0; i < this.onlineLevelScores.Count; i++)
                {
                    if (this.onlineLevelScores[i].levelName.ToLower() == songName.ToLower())
                    {
                        result = this.onlineLevelScores[i].bestStreak;
                        break;
                    }
                }
            }

            return result;
        }

        public LevelStatsObj GetLevelInfo(string songName)
        {
            return GetLevelInfo(songName, false);
        }

        /// <summary>
        /// force skips the OnlineMode check; gives null when the song is not found, or when offline
        /// and force is false.
        /// </summary>
        public LevelStatsObj GetLevelInfo(string songName, bool force)
        {
            if (OnlineMode || force)
            {
                for (int i = 0; i < this.onlineLevelScores.Count; i++)
                {
                    if (this.onlineLevelScores[i].levelName.ToLower() == songName.ToLower())
                    {
                        return this.onlineLevelScores[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gives the player's own online name when online and "" otherwise; songName is not read.
        /// </summary>
        public string GetUserWithHighestScoreForLevel(string songName)
        {
            string result = "";
            if (OnlineMode)
            {
                result = OnlineUserName;
            }
            
            return result;
        }
    }

}
