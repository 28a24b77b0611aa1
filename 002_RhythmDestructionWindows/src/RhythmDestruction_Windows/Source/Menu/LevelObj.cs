/*
 * Holds one level's metadata, its banner sprites and its three sets of online score tables, and
 * draws its menu banner. LevelManager builds each instance with image indices and then calls Init,
 * filling the other fields directly. The drawing code reads LevelManager's unlocked-tier count and
 * the profile's online state to choose between the full-colour banner and a grayscale one with a
 * lock icon.
 */
using DPSF;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Graphics;

namespace RhythmDestruction_Windows.Source.Menu
{
    class LevelObj
    {
        private int spriteBGIdx;
        private Sprite bgGrayScale;
        private int spriteBannerIndex;
        private Sprite bannerGrayScale;
        public string fileName;
        public string levelTitle;

        public string levelHighScore;
        public string levelDifficulty;
        public string levelHighScoreName;

        public string levelBPM;
        public string levelHighScorePoints;
        public string levelNumNotes;
        public int length;
        public int tier;
        public string levelArtist;
        public int levelIndex;
        public int previewStart = 15000;
        public int previewLength = 8000;
        public int offset;
        public int bg;
        public float hyperScrollRate;

        public LevelGoals levelGoals;

        /// <summary>
        /// The score arrays below take their size from this value when each object is created.
        /// Changing it later does not resize arrays that already exist.
        /// </summary>
        public static int NUM_HIGH_SCORE_RESULTS = 5;

        /// <summary>
        /// Index 0 is the top rank. LevelManager fills these arrays by rank from the server reply.
        /// </summary>
        public string[] scoreOverallUser = new string[NUM_HIGH_SCORE_RESULTS];
        public string[] scoreOverallScore = new string[NUM_HIGH_SCORE_RESULTS];
        public string[] scoreOverallPoints = new string[NUM_HIGH_SCORE_RESULTS];
        public string[] scoreOverallUserFriends = new string[NUM_HIGH_SCORE_RESULTS];
        public string[] scoreOverallScoreFriends = new string[NUM_HIGH_SCORE_RESULTS];
        public string[] scoreOverallPointsFriends = new string[NUM_HIGH_SCORE_RESULTS];
        public string[] scoreRecentUser = new string[NUM_HIGH_SCORE_RESULTS];
        public string[] scoreRecentScore = new string[NUM_HIGH_SCORE_RESULTS];
        public string[] scoreRecentPoints = new string[NUM_HIGH_SCORE_RESULTS];
        

        /// <summary>
        /// An index of -1 means the level has no images. Grayscale copies are made only when the
        /// first index is not -1, and the banner index is expected to be valid whenever the first
        /// one is.
        /// </summary>
        public LevelObj(int bgIndex, int bannerIndex)
        {
            this.spriteBGIdx = bgIndex;
            this.spriteBannerIndex = bannerIndex;
            if (spriteBGIdx != -1)
            {
                this.bgGrayScale = Source.Helper.Helper.MakeGrayscale(MediaManager.Instance.ContentList[spriteBGIdx].spriteContainer);
                this.bannerGrayScale = Source.Helper.Helper.MakeGrayscale(MediaManager.Instance.ContentList[spriteBannerIndex].spriteContainer);
            }

        }

        public int GetBanner()
        {
            return this.spriteBannerIndex;
        }

        public Sprite GetGrayScaleBanner()
        {
            return this.bannerGrayScale;
        }

        public void Init(string file, string lvTitle,string strDifficulty, string bpm, int levelTier, string artist, int index, string numNotes)
        {
            this.fileName = file;
            this.levelTitle = lvTitle;
            // Resets the local high-score strings to "0" and "". Level goals are fetched by file
            // name.
            this.levelHighScore = "0";
            this.levelHighScorePoints = "0";
            this.levelHighScoreName = "";
            this.levelDifficulty = strDifficulty;
            this.levelBPM = bpm;
            this.levelNumNotes = numNotes;
            this.tier = levelTier;
            this.levelArtist = artist;
            this.levelIndex = index;
            this.levelGoals = LevelGoalManager.Instance.GetGoalsForLevel(file);
        }

        /// <summary>
        /// Draws nothing for levels without images. When offline, or when the level's tier is at
        /// most the unlocked count, it draws in full colour. Otherwise it draws the grayscale copy
        /// with a faint lock icon 15 pixels in from the corner, at a scale of 1 instead of the menu
        /// size offset.
        /// </summary>
        public void Draw(SpriteBatch sb, Vector2 pos)
        {
            if (spriteBGIdx != -1)
            {
                Sprite bg = MediaManager.Instance.ContentList[spriteBGIdx].spriteContainer;
                if (!ProfileManager.Instance.GetIsOnline() || LevelManager.Instance.tiersUnlocked >= this.tier)
                {
                    bg.Draw(sb, pos, Color.White, 0, Vector2.Zero, Program.game.Res.MenuSizeOffset);

                }
                else
                {
                    bgGrayScale.Draw(sb, pos, Color.White, 0, Vector2.Zero, Program.game.Res.MenuSizeOffset);
                    Sprite lockIcon = MediaManager.Instance.ContentList[LevelSelectScreen.lockIcon].spriteContainer;
                    lockIcon.Draw(sb, new Vector2(pos.X + 15, pos.Y + 15), new Color(Color.White,0.25f), 0, Vector2.Zero, 1);

                }


            }

        }
    }
}
