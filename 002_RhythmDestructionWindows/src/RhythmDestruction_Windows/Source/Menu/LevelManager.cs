/*
 * Loads the level catalogue and keeps it in memory for the level-select menu, as a single shared
 * instance. LoadContent decrypts and parses the level list, builds one LevelObj per entry, groups
 * the non-tutorial levels into LevelTier lists and then builds flat arrays of full and short
 * names. Lookups go either by tier and position (GetLevel, GetLevelFromIndex) or by name, and all
 * of them read the same tier lists. LoadLeaderboardData fetches scores from the web server and
 * writes them into the matching levels' score arrays. SetTiersUnlocked recomputes the
 * unlocked-tier count from the current profile's pass records, and LevelObj.Draw reads that count.
 */
using DPSF;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using RhythmDestruction_Windows.Source.Audio;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace RhythmDestruction_Windows.Source.Menu
{
    class LevelManager
    {
        private static readonly LevelManager instance;
        /// <summary>
        /// Both indices start at -1, meaning nothing is selected yet.
        /// </summary>
        private int currentLevelIndex = -1;
        /// <summary>
        /// LoadContent also uses this field to notice tier changes, so after loading it holds the
        /// tier of the last entry read.
        /// </summary>
        private int currentTierIndex = -1;
        private List<LevelTier> levelTiers = new List<LevelTier>();
        /// <summary>
        /// Starts at 999 so that every tier counts as unlocked until SetTiersUnlocked runs.
        /// </summary>
        public int tiersUnlocked = 999;
        /// <summary>
        /// Counts only levels with a tier other than 0, so the tutorial is not included.
        /// </summary>
        private int totalLevels;
        public LevelObj loadedLevel;
        public LevelObj tutorial;
        /// <summary>
        /// Filled at the end of LoadContent in flat-index order, in parallel with levelNamesShort.
        /// </summary>
        private string[] levelNames;

        /// <summary>
        /// Compares short names without regard to case and has no early exit, so if short names
        /// repeat, the last match wins. Returns an empty string before loading or when nothing
        /// matches.
        /// </summary>
        public string GetFullLevelNameFromShort(string shortName)
        {
            string ret = "";
            if (this.levelNames != null)
            {
                for (int i = 0; i < this.GetNumLevels(); i++)
                {
                    if (this.levelNamesShort[i].ToLower() == shortName.ToLower())
                    {
                        ret = this.levelNames[i];
                    }
                }

            }

            return ret;
        }
        /// <summary>
        /// Holds each level's file name at the same flat index as its full title in levelNames.
        /// </summary>
        private string[] levelNamesShort;

        public int GetNumLevels()
        {
            return this.totalLevels;
        }

        /// <summary>
        /// Matches on the full level title with case counted. The break ends only the inner loop,
        /// so the remaining tiers are still scanned. Ranks outside 0 to NUM_HIGH_SCORE_RESULTS-1
        /// are ignored, which drops any extra entries the server sends.
        /// </summary>
        public void SetHighScore(string song, string user, string score, string points, int rank)
        {
            if (rank < 0 || rank >= LevelObj.NUM_HIGH_SCORE_RESULTS)
            {
                return;
            }
            for (int j = 0; j < this.levelTiers.Count; j++)
            {
                for (int i = 0; i < this.levelTiers[j].levels.Count; i++)
                {
                    if (this.levelTiers[j].levels[i].levelTitle == song)
                    {
                        this.levelTiers[j].levels[i].scoreOverallUser[rank] = user;
                        this.levelTiers[j].levels[i].scoreOverallScore[rank] = score;
                        this.levelTiers[j].levels[i].scoreOverallPoints[rank] = points;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Works like SetHighScore but writes to the friends arrays.
        /// </summary>
        public void SetHighScoreFriends(string song, string user, string score, string points, int rank)
        {
            if (rank < 0 || rank >= LevelObj.NUM_HIGH_SCORE_RESULTS)
            {
                return;
            }
            for (int j = 0; j < this.levelTiers.Count; j++)
            {
                for (int i = 0; i < this.levelTiers[j].levels.Count; i++)
                {
                    if (this.levelTiers[j].levels[i].levelTitle == song)
                    {
                        this.levelTiers[j].levels[i].scoreOverallUserFriends[rank] = user;
                        this.levelTiers[j].levels[i].scoreOverallScoreFriends[rank] = score;
                        this.levelTiers[j].levels[i].scoreOverallPointsFriends[rank] = points;
                        break;
                    }
                }
            }


            // The achievement check runs even when no level matched the song. It needs the current
            // profile at rank 0 and a friend list of at least ten.
            if (rank == 0 && user == ProfileManager.Instance.GetCurrentProfileName() && ProfileManager.Instance.friends != null && ProfileManager.Instance.friends.Count >= 10)
            {
                AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.BEST_OVERALL_OF_10_FRIENDS);
            }
        }

        /// <summary>
        /// Works like SetHighScore but writes to the recent-score arrays.
        /// </summary>
        public void SetRecentScore(string song, string user, string score, string points, int rank)
        {
            if (rank < 0 || rank >= LevelObj.NUM_HIGH_SCORE_RESULTS)
            {
                return;
            }
            for (int j = 0; j < this.levelTiers.Count; j++)
            {
                for (int i = 0; i < this.levelTiers[j].levels.Count; i++)
                {
                    if (this.levelTiers[j].levels[i].levelTitle == song)
                    {
                        this.levelTiers[j].levels[i].scoreRecentUser[rank] = user;
                        this.levelTiers[j].levels[i].scoreRecentScore[rank] = score;
                        this.levelTiers[j].levels[i].scoreRecentPoints[rank] = points;
                        break;
                    }
                }
            }
        }

        public int GetCurrentLevelIndex()
        {
            return this.currentLevelIndex;
        }

        public int GetCurrentTierIndex()
        {
            return this.currentTierIndex;
        }

        public void SetCurrentLevelIndex(int idx)
        {
            this.currentLevelIndex = idx;
        }

        public void SetCurrentTierIndex(int idx)
        {
            this.currentTierIndex = idx;
        }

        /// <summary>
        /// Sets the tier and the position within it together. Note that the parameters come in the
        /// order level, then tier.
        /// </summary>
        public void SetCurrentLevelIndex(int num, int tier)
        {
            this.currentTierIndex = tier;
            this.currentLevelIndex = num;
        }

        /// <summary>
        /// The argument is a position in the list, not a tier id.
        /// </summary>
        public LevelTier GetTier(int tier)
        {
            return this.levelTiers[tier];
        }

        public int GetNumTiers()
        {
            return this.levelTiers.Count;
        }

        /// <summary>
        /// Case-insensitive search of the flat short-name array. Returns the first matching flat
        /// index, or -1 if there is none.
        /// </summary>
        public int GetLevelIndexFromName(string str)
        {
            int ret = -1;
            for (int i = 0; i < this.levelNamesShort.Length; i++)
            {
                if (this.levelNamesShort[i].ToLower() == str.ToLower())
                {
                    ret = i;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Turns a flat index into a position within a tier by subtracting the size of each tier in
        /// list order. The tier number starts at 1 and rises by one per tier skipped. For example,
        /// with tiers of 3 and 4 levels, index 5 becomes index 2 in tier 2.
        /// </summary>
        public LevelObj GetLevelFromIndex(int index)
        {
            if (index < 0)
            {
                return null;
            }
            int tier = 1;
            for (int i = 0; i < this.levelTiers.Count; i++)
            {
                if (index < this.levelTiers[i].levels.Count)
                {
                    break;
                }
                index -= this.levelTiers[i].levels.Count;
                tier++;
            }
            return GetLevel(index, tier);
        }

        /// <summary>
        /// Tier 0 returns the tutorial whatever the index is, as long as the index is not negative.
        /// Otherwise the tier is found by id. An index past that tier's end rolls over once into
        /// the next tier in the list, so with tier 1 holding 3 levels, GetLevel(4, 1) gives index 1
        /// of the following tier. Returns null if no tier has that id or there is no next tier.
        /// </summary>
        public LevelObj GetLevel(int index, int tier)
        {
            if (index < 0) return null;
            if (tier == 0) return this.tutorial;
            for (int i = 0; i < this.levelTiers.Count; i++)
            {
                if (this.levelTiers[i].id == tier)
                {
                    if (index >= this.levelTiers[i].levels.Count)
                    {
                        index -= this.levelTiers[i].levels.Count;
                        i++;
                        if (i >= this.levelTiers.Count)
                        {
                            return null;
                        }
                    }
                    return this.levelTiers[i].levels[index];
                }
            }
            return null;
        }

        public static LevelManager Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// The static constructor builds the single instance, and the private constructor below
        /// stops any other code from creating one.
        /// </summary>
        static LevelManager()
        {
            instance = new LevelManager();
        }

        private LevelManager()
        {
        }

        /// <summary>
        /// Must run before any lookup, because the name arrays and tier lists are filled only here.
        /// Each call adds to levelTiers again without clearing it.
        /// </summary>
        public void LoadContent(ContentManager content)
        {

            Crypto3DES crip = new Crypto3DES();


            string txt = File.ReadAllText("Content/Levels/levels.dat");
            string decrypt = crip.Decrypt3DES(txt);
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;
            settings.IgnoreWhitespace = true;
            // Strips null characters left over from decryption, which are not valid XML and would
            // stop the reader.
            decrypt = decrypt.Trim(new char[] { '\0' });
            XmlReader reader = XmlReader.Create(new StringReader(decrypt), settings);
            this.totalLevels = 0;
            int illIter = 0;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "Level")
                {
                    // Attributes are read by position, not by name, so each Level element must
                    // list them in this exact order: title, file, tier, length, bpm, artist,
                    // difficulty, hyperScrollRate, numnotes, offset, bg, start, preLength.
                    reader.MoveToFirstAttribute();
                    string title = reader.ReadContentAsString();
                    reader.MoveToNextAttribute();
                    string file = reader.ReadContentAsString();
                    reader.MoveToNextAttribute();
                    int tier = reader.ReadContentAsInt();
                    reader.MoveToNextAttribute();
                    int length = reader.ReadContentAsInt();
                    reader.MoveToNextAttribute();
                    string bpm = reader.ReadContentAsString();
                    reader.MoveToNextAttribute();
                    string artist = reader.ReadContentAsString();
                    reader.MoveToNextAttribute();
                    string strDifficulty = reader.ReadContentAsString();

                    reader.MoveToNextAttribute();
                    float hyperScrollRate = reader.ReadContentAsFloat();

                    reader.MoveToNextAttribute();
                    string numnotes = reader.ReadContentAsString();

                    reader.MoveToNextAttribute();
                    int offset = reader.ReadContentAsInt();

                    reader.MoveToNextAttribute();
                    int bg = reader.ReadContentAsInt();

                    reader.MoveToNextAttribute();
                    int start = reader.ReadContentAsInt();
                    reader.MoveToNextAttribute();
                    int preLength = reader.ReadContentAsInt();
                    int image = -1;
                    int bannerImage = -1;
                    // The two tutorial entries load no banner images, so they keep -1. LevelObj
                    // then skips the grayscale copies and draws nothing for them.
                    if (file != "Tutorial" && file != "PlayableTutorial")
                    {
                        image = MediaManager.Instance.LoadImage(content, "menuItems\\levelSelectMenu\\banners\\" + file + "banner", 1, 158, 158);
                        bannerImage = MediaManager.Instance.LoadImage(content, "menuItems\\levelSelectMenu\\banners\\b_" + file.ToLower(), 1, 158, 158);

                    }

                    LevelObj level = new LevelObj(image, bannerImage);
                    level.length = length;
                    level.offset = offset;
                    level.bg = bg;
                    level.hyperScrollRate = hyperScrollRate;
                    level.previewStart = start;
                    level.previewLength = preLength;
                    // Gives each level its position within its tier. The counter is reset to 0
                    // when the tier differs from the previous entry's tier. For example, starting
                    // from -1, a run of three tier-1 entries gets 0, 1 and 2. This relies on the
                    // entries of each tier being listed together.
                    illIter++;
                    if (tier != this.currentTierIndex)
                    {
                        illIter = 0;
                        this.currentTierIndex = tier;
                    }
                    level.Init(file, title, strDifficulty, bpm, tier, artist, illIter, numnotes);
                    // A sound keyed by the file name is loaded for every entry, tutorials
                    // included.
                    SoundEngine.Instance.LoadSound(file, "Content\\Levels\\" + file + "\\" + file + ".rda", 1);
                    // Tier 0 is kept apart from the tier lists. If there are several tier-0
                    // entries, the last one read becomes the tutorial.
                    if (level.tier == 0)
                    {
                        tutorial = level;
                    }
                    else
                    {
                        bool createNew = true;
                        for (int i = 0; i < this.levelTiers.Count; i++)
                        {
                            if (this.levelTiers[i].id == level.tier)
                            {
                                this.levelTiers[i].levels.Add(level);
                                createNew = false;
                                break;
                            }
                        }
                        if (createNew)
                        {
                            LevelTier lt = new LevelTier();
                            lt.id = level.tier;
                            lt.levels = new List<LevelObj>();
                            lt.levels.Add(level);
                            // The tier image is numbered by the order in which tiers first appear,
                            // not by tier id. Its grayscale copy is made once here for locked
                            // display.
                            lt.tierImage = MediaManager.Instance.LoadImage(content, "menuItems\\levelSelectMenu\\tier" + (this.levelTiers.Count + 1), 1, 158, 158);
                            lt.tierImageGrayScale = Source.Helper.Helper.MakeGrayscale(MediaManager.Instance.ContentList[lt.tierImage].spriteContainer);
                            this.levelTiers.Add(lt);

                        }
                        totalLevels++;
                    }

                }
            }
            reader.Close();
            // Walks the flat indices through GetLevelFromIndex, so the names follow tier-list
            // order and then order within each tier.
            this.levelNames = new string[totalLevels];
            this.levelNamesShort = new string[totalLevels];
            for (int i = 0; i < totalLevels; i++)
            {
                LevelObj obj = GetLevelFromIndex(i);
                this.levelNames[i] = obj.levelTitle;
                this.levelNamesShort[i] = obj.fileName;
            }

        }

        /// <summary>
        /// Case-insensitive match on the file name. The tutorial is not in levelTiers, so it is
        /// never found here.
        /// </summary>
        public LevelObj GetLevelFromSongShortName(string levelName)
        {
            for (int j = 0; j < this.levelTiers.Count; j++)
            {
                for (int i = 0; i < this.levelTiers[j].levels.Count; i++)
                {
                    if (this.levelTiers[j].levels[i].fileName.ToLower() == levelName.ToLower())
                    {
                        return this.levelTiers[j].levels[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Counts upward from 1. Each tier is checked only if every earlier tier was fully passed,
        /// because the count must equal i+1. For example, if tier 1 is all passed and tier 2 is
        /// missing one song, the result is 2. A tier with no levels counts as passed, since 0 &gt;=
        /// 0.
        /// </summary>
        public void SetTiersUnlocked()
        {
            tiersUnlocked = 1;
            for (int i = 0; i < levelTiers.Count; i++)
            {
                if (tiersUnlocked == i + 1)
                {
                    int maxSongs = levelTiers[i].levels.Count;
                    int songsBeat = 0;
                    for (int j = 0; j < levelTiers[i].levels.Count; j++)
                    {
                        LevelStatsObj ob = ProfileManager.Instance.GetLevelInfo(levelTiers[i].levels[j].fileName, true);
                        if (ob.passed >= 1)
                        {
                            songsBeat++;
                        }
                    }
                    if (songsBeat >= maxSongs)
                    {
                        tiersUnlocked++;
                    }
                }
            }
        }

        /// <summary>
        /// Sends the current login as URL-escaped form fields, using an empty string when a value
        /// is null, and calls the grabHighScoresLevelSelect function. A null reply leaves every
        /// score unchanged.
        /// </summary>
        public void LoadLeaderboardData()
        {
            string postString = "loginName=" + Uri.EscapeDataString(ProfileManager.Instance.GetCurrentProfileName() ?? "");
            postString += "&password=" + Uri.EscapeDataString(ProfileManager.Instance.GetCurrentPassword() ?? "");
            postString += "&functionToCall=grabHighScoresLevelSelect";
            string str = WebManager.Instance.HttpPost(postString, Game1.WEBSERVER + "misc.php");
            if (str != null)
            {

                // The reply has three parts separated by ';': overall top scores, friends' scores
                // and recent scores.
                string[] retString = str.Split(';');
                // Each part holds records separated by '{'. A record is the song title, then '[',
                // then entries separated by '|', each entry written as user,score,points. For
                // example, "SongA[bob,1200,50|amy,900,40" stores bob at rank 0 and amy at rank 1.
                string[] results = retString[0].Split('{');

                for (int i = 0; i < results.Length; i++)
                {
                    int idx = results[i].IndexOf('[');
                    string song = results[i].Substring(0, idx);
                    string substr = results[i].Substring(idx + 1);
                    string[] list = substr.Split('|');
                    for (int j = 0; j < list.Length; j++)
                    {
                        string[] vals = list[j].Split(',');
                        string user = vals[0];
                        string score = vals[1];
                        string points = vals[2];
                        // An entry's position in the list becomes its rank.
                        Instance.SetHighScore(song, user, score, points, j);
                    }
                }
                string[] resultsFriends = retString[1].Split('{');

                for (int i = 0; i < resultsFriends.Length; i++)
                {
                    int idx = resultsFriends[i].IndexOf('[');
                    string song = resultsFriends[i].Substring(0, idx);
                    string substr = resultsFriends[i].Substring(idx + 1);
                    // Friends and recent records with no entries after '[' are skipped. The
                    // overall section has no such check.
                    if (substr != "")
                    {
                        string[] list = substr.Split('|');
                        for (int j = 0; j < list.Length; j++)
                        {
                            string[] vals = list[j].Split(',');
                            string user = vals[0];
                            string score = vals[1];
                            string points = vals[2];
                            Instance.SetHighScoreFriends(song, user, score, points, j);
                        }
                    }
                }

                string[] resultsRecent = retString[2].Split('{');

                for (int i = 0; i < resultsRecent.Length; i++)
                {
                    int idx = resultsRecent[i].IndexOf('[');
                    string song = resultsRecent[i].Substring(0, idx);
                    string substr = resultsRecent[i].Substring(idx + 1);
                    if (substr != "")
                    {
                        string[] list = substr.Split('|');
                        for (int j = 0; j < list.Length; j++)
                        {
                            string[] vals = list[j].Split(',');
                            string user = vals[0];
                            string score = vals[1];
                            string points = vals[2];
                            Instance.SetRecentScore(song, user, score, points, j);
                        }
                    }
                }
            }
        }
    }
}
