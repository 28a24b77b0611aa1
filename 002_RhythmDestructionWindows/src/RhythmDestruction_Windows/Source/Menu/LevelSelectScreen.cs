/*
 * Runs the level select menu: a vertical list of every level across all tiers with a banner for
 * the selected one, a stats and goals panel, a leaderboard panel, a Normal/Casual mode picker and
 * a looping audio preview of the selected song. Update reads keyboard, gamepad and mouse input,
 * changes the selection through ScrollUp and ScrollDown, and fades the preview volume in. Draw
 * renders everything and also advances the scroll animation each frame. The selection lives in the
 * static fields currentLevelSelected and currentLevelTier, which the static LoadLevel later reads
 * to set up the chosen stage; tiers there are counted from 1, while LevelManager.GetTier takes a
 * 0-based index. OnScreenLoad starts the first preview, and StartLevel either refuses a locked
 * tier or stops the preview and moves to the loading screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.UI;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Audio;

namespace RhythmDestruction_Windows.Source.Menu
{
    class LevelSelectScreen
    {
        /// <summary>
        /// Vertical step in pixels between consecutive entries in the level list. ScrollUp and
        /// ScrollDown move the scroll destination by this plus SIZE_OF_MARGIN, so with the margin
        /// at 0 each step is 68.
        /// </summary>
        public static int SIZE_OF_THUMBNAIL = 68;
        public static int SIZE_OF_MARGIN = 0;
        /// <summary>
        /// Extra vertical space, 210 - 68 = 142 pixels, inserted from the selected entry downward,
        /// so the selected entry and everything after it sit lower inside a 210-pixel banner area.
        /// </summary>
        public static int SIZE_OF_CUBE_MARGIN = 210 - SIZE_OF_THUMBNAIL;

        private int spriteBGIdx;
        /// <summary>
        /// Current scroll position of the list in pixels; Draw moves it toward destination and
        /// subtracts it from every entry's Y.
        /// </summary>
        private float yOffset = 0.0f;
        private bool animateLeft = false;
        private bool animateRight = false;
        /// <summary>
        /// Index of the selected level within its tier. It is static, together with
        /// currentLevelTier, so the static LoadLevel can read the selection without an instance.
        /// </summary>
        private static int currentLevelSelected;
        /// <summary>
        /// Copies of the selection taken at the start of Update. DrawLevelInfo reads these rather
        /// than the live statics, so its panel shows the selection as of the last Update.
        /// </summary>
        private int levelDisplayed = 0;
        /// <summary>
        /// 1-based tier number of the selection; subtract one before passing it to
        /// LevelManager.GetTier.
        /// </summary>
        private static int currentLevelTier = 1;
        private int tierDisplayed = 1;

        private int frontFace = 0;
        private float percentRotated = 1.0f;
        /// <summary>
        /// Target scroll offset in pixels. ScrollDown adds 68 and ScrollUp subtracts 68, and the
        /// animation in Draw ends once yOffset passes this value.
        /// </summary>
        private int destination = 0;

        private Rectangle textPosition;
        /// <summary>
        /// Percentage shown beside the personal best points in DrawLevelInfo; UpdateHighScoreData
        /// fills it whenever the selection changes.
        /// </summary>
        private float currentHighScore;
        private string highScoreName;

        private string curDifficulty;
        private int curBannerBG;
        private int frameBG;
        private int leaderboardBGOverall;
        private int leaderboardBGFriends;
        private int leaderboardBGLatest;

        /// <summary>
        /// Environment.TickCount value in milliseconds when the current preview last started.
        /// Update restarts the preview once more than curLevelPreviewLength has elapsed since then.
        /// </summary>
        private int prevTime = 0;
        /// <summary>
        /// Preview duration in milliseconds. It stays 10000 until OnScreenLoad or a scroll copies
        /// the level's previewLength.
        /// </summary>
        private int curLevelPreviewLength = 10000;

        public static int lockIcon;
        private int bannerLockedTextBG;
        private int upArrowIndex;
        private int downArrowIndex;
        private int stageSelectArrow;
        private int modeSelectImage;
        private int casualImage;
        private int casualHLImage;
        private int normalImage;
        private int normalHLImage;

        /// <summary>
        /// Static, so the chosen mode can be read without an instance of this screen; LoadContent
        /// resets it to Normal.
        /// </summary>
        public static GameMode currentlySelectedMode = GameMode.Normal;
        private int casualModeOverlay;
        /// <summary>
        /// ToggleGameMode treats MAX_GAMEMODES as the last real value, so a mode added after Casual
        /// needs MAX_GAMEMODES moved to it.
        /// </summary>
        public enum GameMode
        {
            Normal,
            Casual,
            MAX_GAMEMODES = Casual
        }

        private BitmapFont arialBlack15;

        /// <summary>
        /// Leaderboard page. Update steps through these with ++ and -- and wraps using OVERALL and
        /// RECENT as the ends, so the declaration order is the cycle order.
        /// </summary>
        private enum LeaderBoardState
        {
            OVERALL,
            FRIENDS,
            RECENT,
        }
        private LeaderBoardState leaderboardState = LeaderBoardState.OVERALL;
        /// <summary>
        /// Preview music volume from 0 to 1. It is set to 0 whenever a preview starts and raised a
        /// little each Update to fade the preview in.
        /// </summary>
        private float curVolumeMusic = 0.0f;

        /// <summary>
        /// Takes the content index of the menu background sprite and resets the shared selection to
        /// the first level of tier 1. destination and yOffset start at 0, which matches that first
        /// entry.
        /// </summary>
        public LevelSelectScreen(int bgIndex)
        {
            spriteBGIdx = bgIndex;
            currentLevelSelected = 0;
            currentLevelTier = 1;
        }

        /// <summary>
        /// Loads every sprite this screen draws and stores the returned content indices, which Draw
        /// later looks up in MediaManager.ContentList. lockIcon is public and static, so its index
        /// is reachable without an instance.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            curBannerBG = MediaManager.Instance.LoadImage(content, "MenuItems\\levelSelectMenu\\curBannerBG", 1, 1, 1, 1.0f);
            frameBG = MediaManager.Instance.LoadImage(content, "MenuItems\\levelSelectMenu\\lvlSelectBG", 1, 1, 1, 1.0f);
            leaderboardBGOverall = MediaManager.Instance.LoadImage(content, "MenuItems\\levelSelectMenu\\leaderboardtop5ovr", 1, 1, 1, 1.0f);
            leaderboardBGFriends = MediaManager.Instance.LoadImage(content, "MenuItems\\levelSelectMenu\\leaderboardtop5friends", 1, 1, 1, 1.0f);
            leaderboardBGLatest = MediaManager.Instance.LoadImage(content, "MenuItems\\levelSelectMenu\\leaderboardlast5", 1, 1, 1, 1.0f);
            lockIcon = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\levelSelectMenu\\tierLock", 1, 1, 1, 1.0f);
            upArrowIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\levelSelectMenu\\stageSelectArrow", 1, 1, 1, 1.0f);
            downArrowIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\levelSelectMenu\\stageSelectArrow", 1, 1, 1, 1.0f);
            bannerLockedTextBG = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\levelSelectMenu\\stageBannerBox", 1, 1, 1, 1.0f);
            stageSelectArrow = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\levelSelectMenu\\stageSelectArrow", 1, 1, 1, 1.0f);
            modeSelectImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\levelSelectMenu\\selectMode", 1, 1, 1, 1.0f);
            casualImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\levelSelectMenu\\casual", 1, 1, 1, 1.0f);
            casualHLImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\levelSelectMenu\\casualHilight", 1, 1, 1, 1.0f);
            normalImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\levelSelectMenu\\normal", 1, 1, 1, 1.0f);
            normalHLImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\levelSelectMenu\\normalHilight", 1, 1, 1, 1.0f);
            casualModeOverlay = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\levelSelectMenu\\casualModeOverlay", 1, 1, 1, 1.0f);
            arialBlack15 = new BitmapFont("Content\\Fonts\\arialBlack15White.xml");
            arialBlack15.Reset(Program.game.GraphicsDevice);
            arialBlack15.ALIGNMENT = TextAlignment.LEFT;
            // Each load of this screen's content starts in Normal mode, whatever mode was chosen
            // before.
            currentlySelectedMode = GameMode.Normal;
        }

        public void UnloadContent()
        {

        }

        /// <summary>
        /// Handles input and audio each frame; the list's scroll animation itself is advanced in
        /// Draw, not here.
        /// </summary>
        public void Update()
        {
            levelDisplayed = currentLevelSelected;
            tierDisplayed = currentLevelTier;

            // Number keys 1 to 3 jump straight to a leaderboard page; if several are held, the
            // first one tested wins.
            if (Helper.Input.Keyboard.IsKeyDown(Keys.D1))
                leaderboardState = LeaderBoardState.OVERALL;
            else if (Helper.Input.Keyboard.IsKeyDown(Keys.D2))
                leaderboardState = LeaderBoardState.FRIENDS;
            else if (Helper.Input.Keyboard.IsKeyDown(Keys.D3))
                leaderboardState = LeaderBoardState.RECENT;

            // Shoulder buttons step through the pages with wrap-around. Stepping back from OVERALL
            // (0) gives -1, which is reset to RECENT; stepping forward from RECENT (2) gives 3,
            // which is reset to OVERALL.
            if (Helper.Input.GamePadLBJustPressed)
            {
                leaderboardState--;
                if (leaderboardState < 0)
                    leaderboardState = LeaderBoardState.RECENT;
            }
            else if (Helper.Input.GamePadRBJustPressed)
            {
                leaderboardState++;
                if (leaderboardState > LeaderBoardState.RECENT)
                    leaderboardState = LeaderBoardState.OVERALL;
            }

            // Mouse clicks on the mode picker: in Casual, the Normal button at (1090, 280)
            // switches back; in Normal, the Casual button at (1090, 335) switches over. The
            // else-if keeps one click from switching the mode and then switching it back in the
            // same frame.
            if (GameEngine.leftMouseClicked && currentlySelectedMode == GameMode.Casual)
            {
                if (SimpleCollision.Instance.PointInRect(Game1.mousePosition,
                    new Rectangle(1090, 280, 240, 55)))
                {
                    currentlySelectedMode = GameMode.Normal;
                    SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.CONFIRM_LEVEL);
                }
            }
            else if (GameEngine.leftMouseClicked && currentlySelectedMode == GameMode.Normal)
            {
                if (SimpleCollision.Instance.PointInRect(Game1.mousePosition,
                    new Rectangle(1090, 335, 240, 55)))
                {
                    currentlySelectedMode = GameMode.Casual;
                    SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.CONFIRM_LEVEL);
                }
            }

            // Clicks in the list column, with X between 720 and 1080, scroll the list: Y from 460
            // to 670 scrolls down and Y below 260 scrolls up. Clicks between those bands do
            // nothing here.
            if (Game1.mousePosition.X > 720 && Game1.mousePosition.X < 720 + 360)
            {
                if (GameEngine.leftMouseClicked && Game1.mousePosition.Y > 460 &&
                    Game1.mousePosition.Y < 460 + 210)
                {
                    ScrollDown();
                }
                else if (GameEngine.leftMouseClicked && Game1.mousePosition.Y < 460 - 200)
                {
                    ScrollUp();
                }
            }
            // Fades the preview in by 0.01 times the engine speed factor per Update. At a factor
            // of 1 it takes 100 updates to reach full volume, and the last step can take the value
            // slightly above 1.
            if (curVolumeMusic < 1)
            {
                LevelObj preview = LevelManager.Instance.GetLevel(currentLevelSelected, currentLevelTier);
                curVolumeMusic += 0.01f * GameEngine.GetSpeedOffset();
                SoundEngine.Instance.ModifyMusicVolume(preview.fileName, curVolumeMusic);
            }
            // Loops the preview: once the elapsed time exceeds the preview length, the song
            // restarts at previewStart, the volume drops to 0 so the fade above repeats, and the
            // timer restarts.
            if (Environment.TickCount - prevTime > curLevelPreviewLength)
            {
                LevelObj preview = LevelManager.Instance.GetLevel(currentLevelSelected, currentLevelTier);
                SoundEngine.Instance.PlaySound(preview.fileName, preview.previewStart);
                curVolumeMusic = 0.0f;
                SoundEngine.Instance.ModifyMusicVolume(preview.fileName, curVolumeMusic);

                prevTime = Environment.TickCount;
            }
        }

        /// <summary>
        /// Fills the info panel for the level in levelDisplayed and tierDisplayed: goals with check
        /// marks, title, difficulty stars, artist, length, BPM and note count. When online with
        /// stats it then adds pass counts, the personal best and the chosen leaderboard page;
        /// otherwise it draws N/A placeholders. Every position is a fixed pixel coordinate offset
        /// from the three column anchors.
        /// </summary>
        public void DrawLevelInfo(SpriteBatch sb)
        {
            LevelObj curLevel = LevelManager.Instance.GetLevel(levelDisplayed, tierDisplayed);
            // levelStats can be null; every use below checks it first.
            LevelStatsObj levelStats = ProfileManager.Instance.GetLevelInfo(curLevel.fileName);
            Font fontToUse = Font.Arial14;
            Font fontTitle = Font.ArialBlack14;

            Color colorToUse = new Color(48, 136, 218);
            Color grayish = new Color(32, 95, 151);

            textPosition = new Rectangle(530, 460, 168, 168);
            int rowOffset = 20;

            Vector2 leftColumn = new Vector2(238f, 281f);
            Vector2 middleColumn = new Vector2(445f, 281f);
            Vector2 rightColumn = new Vector2(537f, 281f);

            int yTextMargin1 = 36;
            int yTextMargin = 73;
            int starsOffset = 107;

            int overallResultMargin = 18;

            // When offline, a note is drawn near the top of the panel, and the online-only values
            // further down fall back to N/A.
            if (!ProfileManager.Instance.GetIsOnline())
            {
                TextDrawer.DrawText(sb, Font.Arial12, "(MUST BE CONNECTED ONLINE)",
                   new Rectangle((int)leftColumn.X + 130, 79, 500,
                                 textPosition.Height), TextHorizontalAlignment.Left,
                                 TextVerticalAlignment.Top, Color.White);

            }
            // Each goal is one line, 18 pixels below the previous, starting at Y 98. A check mark
            // follows a goal when goalsCompleted at the same index is "1". Its X is the measured
            // width of the goal text plus 25, so it sits just after the text. goalsCompleted needs
            // at least as many entries as goalDescription.
            if (curLevel.levelGoals != null)
            {
                for (int i = 0; i < curLevel.levelGoals.goalDescription.Count; i++)
                {
                    TextDrawer.DrawText(sb, Font.VerySmallFont, curLevel.levelGoals.goalDescription[i],
                        new Rectangle((int)leftColumn.X + 15, 98 + (i * overallResultMargin), 500,
                                  textPosition.Height), TextHorizontalAlignment.Left,
                                  TextVerticalAlignment.Top, grayish);

                    if (levelStats != null && levelStats.goalsCompleted[i] == "1")
                    {
                        Sprite checkMarkSprite = MediaManager.Instance.ContentList[ChallengeScreen.checkMarkImageIndex].spriteContainer;
                        checkMarkSprite.DrawWholeImage(sb, new Vector2(leftColumn.X + TextDrawer.VerySmallFont.MeasureString(curLevel.levelGoals.goalDescription[i]).X + 25f, 98 + (i * overallResultMargin)));
                    }
                }
            }
            TextDrawer.DrawText(sb, Font.VerySmallFont, curLevel.levelTitle.ToUpper(),
                new Rectangle((int)leftColumn.X, (int)leftColumn.Y, textPosition.Width,
                              textPosition.Height), TextHorizontalAlignment.Left,
                              TextVerticalAlignment.Top, grayish);

            Sprite starSprite = MediaManager.Instance.ContentList[Game1.starImageIndex].spriteContainer;
            Sprite starHalfSprite = MediaManager.Instance.ContentList[Game1.halfStarImageIndex].spriteContainer;

            int starX = 0;
            // levelDifficulty is a string counted in half stars and parsed with int.Parse, which
            // throws on non-numeric text. A value of 7 draws 3 full stars at X offsets 0, 17 and
            // 34, then a half star at 51.
            int starCount = int.Parse(curLevel.levelDifficulty);

            for (int i = 0; i < starCount / 2; i++)
            {
                starSprite.DrawWholeImage(sb, new Vector2(leftColumn.X + starX, leftColumn.Y + starsOffset + 1));
                starX += 17;
            }
            if (starCount % 2 == 1)
            {
                starHalfSprite.DrawWholeImage(sb, new Vector2(leftColumn.X + starX, leftColumn.Y + starsOffset + 1));
            }

            TextDrawer.DrawText(sb, Font.VerySmallFont, curLevel.levelArtist.ToUpper(),
                new Rectangle((int)leftColumn.X, (int)leftColumn.Y + yTextMargin1,
                              textPosition.Width, textPosition.Height),
                              TextHorizontalAlignment.Left,
                              TextVerticalAlignment.Top, grayish);

            // Formats length as minutes:seconds with the seconds padded to two digits. For 185:
            // 185 % 60 = 5 gives "05", and 185 / 60 is integer division giving 3, so the text is
            // "3:05"; Math.Floor receives an already whole number.
            int seconds = curLevel.length % 60;
            string zerosPadded = "";

            if (seconds < 10)
                zerosPadded = "0" + seconds;
            else
                zerosPadded = seconds.ToString();

            string timeDisplayed = Math.Floor((double)(curLevel.length / 60)).ToString() + ":" + zerosPadded;

            TextDrawer.DrawText(sb, Font.VerySmallFont, timeDisplayed,
                new Rectangle((int)middleColumn.X, (int)middleColumn.Y,
                              textPosition.Width, textPosition.Height),
                              TextHorizontalAlignment.Left,
                              TextVerticalAlignment.Top, grayish);

            TextDrawer.DrawText(sb, Font.VerySmallFont, curLevel.levelBPM.ToUpper(),
                new Rectangle((int)middleColumn.X, (int)middleColumn.Y + yTextMargin,
                              textPosition.Width, textPosition.Height),
                              TextHorizontalAlignment.Left,
                              TextVerticalAlignment.Top,
                              grayish);

            TextDrawer.DrawText(sb, Font.VerySmallFont, curLevel.levelNumNotes,
                new Rectangle((int)middleColumn.X, (int)middleColumn.Y + yTextMargin1,
                              textPosition.Width, textPosition.Height),
                              TextHorizontalAlignment.Left,
                              TextVerticalAlignment.Top, grayish);

            // The pass count is shown as passed/attempts in the row level with the stars. The
            // personal best is levelStats.highScorePoints with thousands separators, followed by
            // currentHighScore as a percentage.
            if (ProfileManager.Instance.GetIsOnline() && levelStats != null)
            {
                TextDrawer.DrawText(sb, Font.VerySmallFont,
                    levelStats.passed.ToString().ToUpper() + "/" + levelStats.attempts.ToString().ToUpper(),
                    new Rectangle((int)middleColumn.X, (int)middleColumn.Y + starsOffset,
                                  textPosition.Width, textPosition.Height),
                                  TextHorizontalAlignment.Left,
                                  TextVerticalAlignment.Top, grayish);

                TextDrawer.DrawText(sb, Font.VerySmallFont, string.Format("{0:#,###0}", levelStats.highScorePoints) + "  ( " + currentHighScore + "% )".ToUpper(), new Rectangle((int)leftColumn.X, (int)leftColumn.Y + yTextMargin, textPosition.Width, textPosition.Height), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, grayish);

                Vector2 overallnames = new Vector2(239f, 500f);
                Vector2 overallscores = new Vector2(400f, 500f);

                // Each page lists up to LevelObj.NUM_HIGH_SCORE_RESULTS rows, 18 pixels apart from
                // Y 500, with names at X 239 and points at X 400. Rows whose points entry is null
                // are skipped but keep their slot, leaving a gap.
                switch (leaderboardState)
                {
                    case LeaderBoardState.OVERALL:
                        for (int i = 0; i < LevelObj.NUM_HIGH_SCORE_RESULTS; i++)
                        {
                            if (curLevel.scoreOverallPoints[i] != null)
                            {
                                TextDrawer.DrawText(sb, Font.VerySmallFont,
                                    curLevel.scoreOverallUser[i],
                                    new Rectangle((int)overallnames.X, (int)overallnames.Y + (i * overallResultMargin), textPosition.Width,
                                                  textPosition.Height), TextHorizontalAlignment.Left,
                                                  TextVerticalAlignment.Top, grayish);

                                // Zero is written out by hand because the custom format "{0:0,0}"
                                // turns 0 into "00". Nonzero points are parsed with int.Parse and
                                // printed with group separators, so 12345 shows as 12,345.
                                if (curLevel.scoreOverallPoints[i] != "0")
                                {
                                    TextDrawer.DrawText(sb, Font.VerySmallFont,
                                    String.Format("{0:0,0}", int.Parse(curLevel.scoreOverallPoints[i])) + " (" + curLevel.scoreOverallScore[i] + "%)",
                                    new Rectangle((int)overallscores.X, (int)overallscores.Y + (i * overallResultMargin), textPosition.Width,
                                                  textPosition.Height), TextHorizontalAlignment.Left,
                                                  TextVerticalAlignment.Top, grayish);
                                }
                                else
                                {
                                    TextDrawer.DrawText(sb, Font.VerySmallFont,
                                    "0 (" + curLevel.scoreOverallScore[i] + "%)",
                                    new Rectangle((int)overallscores.X, (int)overallscores.Y + (i * overallResultMargin), textPosition.Width,
                                                  textPosition.Height), TextHorizontalAlignment.Left,
                                                  TextVerticalAlignment.Top, grayish);
                                }
                            }
                        }
                        break;
                    case LeaderBoardState.FRIENDS:
                        // The FRIENDS and RECENT pages repeat the OVERALL layout, reading the
                        // friends and recent score arrays instead.
                        for (int i = 0; i < LevelObj.NUM_HIGH_SCORE_RESULTS; i++)
                        {
                            if (curLevel.scoreOverallPointsFriends[i] != null)
                            {
                                TextDrawer.DrawText(sb, Font.VerySmallFont,
                                    curLevel.scoreOverallUserFriends[i],
                                    new Rectangle((int)overallnames.X, (int)overallnames.Y + (i * overallResultMargin), textPosition.Width,
                                                  textPosition.Height), TextHorizontalAlignment.Left,
                                                  TextVerticalAlignment.Top, grayish);

                                if (curLevel.scoreOverallPointsFriends[i] != "0")
                                {
                                    TextDrawer.DrawText(sb, Font.VerySmallFont,
                                    String.Format("{0:0,0}", int.Parse(curLevel.scoreOverallPointsFriends[i])) + " (" + curLevel.scoreOverallScoreFriends[i] + "%)",
                                    new Rectangle((int)overallscores.X, (int)overallscores.Y + (i * overallResultMargin), textPosition.Width,
                                                  textPosition.Height), TextHorizontalAlignment.Left,
                                                  TextVerticalAlignment.Top, grayish);
                                }
                                else
                                {
                                    TextDrawer.DrawText(sb, Font.VerySmallFont,
                                    "0 (" + curLevel.scoreOverallScoreFriends[i] + "%)",
                                    new Rectangle((int)overallscores.X, (int)overallscores.Y + (i * overallResultMargin), textPosition.Width,
                                                  textPosition.Height), TextHorizontalAlignment.Left,
                                                  TextVerticalAlignment.Top, grayish);
                                }
                            }
                        }
                        break;
                    case LeaderBoardState.RECENT:
                        for (int i = 0; i < LevelObj.NUM_HIGH_SCORE_RESULTS; i++)
                        {
                            if (curLevel.scoreRecentPoints[i] != null)
                            {
                                TextDrawer.DrawText(sb, Font.VerySmallFont,
                                    curLevel.scoreRecentUser[i],
                                    new Rectangle((int)overallnames.X, (int)overallnames.Y + (i * overallResultMargin), textPosition.Width,
                                                  textPosition.Height), TextHorizontalAlignment.Left,
                                                  TextVerticalAlignment.Top, grayish);

                                if (curLevel.scoreRecentPoints[i] != "0")
                                {
                                    TextDrawer.DrawText(sb, Font.VerySmallFont,
                                    String.Format("{0:0,0}", int.Parse(curLevel.scoreRecentPoints[i])) + " (" + curLevel.scoreRecentScore[i] + "%)",
                                    new Rectangle((int)overallscores.X, (int)overallscores.Y + (i * overallResultMargin), textPosition.Width,
                                                  textPosition.Height), TextHorizontalAlignment.Left,
                                                  TextVerticalAlignment.Top, grayish);
                                }
                                else
                                {
                                    TextDrawer.DrawText(sb, Font.VerySmallFont,
                                    "0 (" + curLevel.scoreRecentScore[i] + "%)",
                                    new Rectangle((int)overallscores.X, (int)overallscores.Y + (i * overallResultMargin), textPosition.Width,
                                                  textPosition.Height), TextHorizontalAlignment.Left,
                                                  TextVerticalAlignment.Top, grayish);
                                }
                            }
                        }
                        break;
                }
            }
            else
            {
                // When offline, or when there are no stats for this level, both the pass count and
                // the personal best show N/A.
                TextDrawer.DrawText(sb, Font.VerySmallFont,
                    "N/A",
                    new Rectangle((int)middleColumn.X, (int)middleColumn.Y + starsOffset,
                                  textPosition.Width, textPosition.Height),
                                  TextHorizontalAlignment.Left,
                                  TextVerticalAlignment.Top, grayish);

                TextDrawer.DrawText(sb, Font.VerySmallFont, "N/A",
                    new Rectangle((int)leftColumn.X, (int)leftColumn.Y + yTextMargin,
                                  textPosition.Width, textPosition.Height),
                                  TextHorizontalAlignment.Left,
                                  TextVerticalAlignment.Top, grayish);
            }
        }

        /// <summary>
        /// Draws back to front: menu background, frame, scroll arrow while animating, leaderboard
        /// heading, the level list, the selected banner, the info panel and the mode picker. It
        /// also moves yOffset toward destination on each call, so the scroll speed depends on how
        /// often Draw runs, scaled by GameEngine.GetSpeedOffset.
        /// </summary>
        public void Draw(SpriteBatch sb)
        {
            LevelObj curLevel = LevelManager.Instance.GetLevel(currentLevelSelected, currentLevelTier);

            Sprite bgSprite = MediaManager.Instance.ContentList[spriteBGIdx].spriteContainer;
            bgSprite.DrawMenuBackground(sb);

            bgSprite = MediaManager.Instance.ContentList[frameBG].spriteContainer;
            bgSprite.Draw(sb, new Vector2(0f, 0f), Color.White, 0f, Vector2.Zero, 1f);

            // ScrollDown sets animateRight and ScrollUp sets animateLeft; the arrow for upward
            // scrolling is the same sprite rotated 180 degrees.
            if (animateRight)
            {
                Sprite arrowSprite = MediaManager.Instance.ContentList[stageSelectArrow].spriteContainer;
                arrowSprite.Draw(sb, new Vector2(646f, 400f),
                    Color.White, 0.0f, Vector2.Zero, 1.0f);
            }

            if (animateLeft)
            {
                Sprite arrowSprite = MediaManager.Instance.ContentList[stageSelectArrow].spriteContainer;
                arrowSprite.Draw(sb, new Vector2(673f, 269f),
                    Color.White, MathHelper.ToRadians(180f), Vector2.Zero, 1.0f);

            }
            // Picks the heading image for the active leaderboard page by reusing bgSprite. Every
            // enum value has a case, so bgSprite always ends up on one of the three headings.
            switch (leaderboardState)
            {
                case LeaderBoardState.OVERALL:
                    bgSprite = MediaManager.Instance.ContentList[leaderboardBGOverall].spriteContainer;
                    break;
                case LeaderBoardState.FRIENDS:
                    bgSprite = MediaManager.Instance.ContentList[leaderboardBGFriends].spriteContainer;
                    break;
                case LeaderBoardState.RECENT:
                    bgSprite = MediaManager.Instance.ContentList[leaderboardBGLatest].spriteContainer;
                    break;
            }

            bgSprite.Draw(sb, new Vector2(212f, 455f), Color.White, 0.0f, Vector2.Zero, 1.0f);

            // cubeIndex counts entries across all tiers, so the tiers are stacked one after
            // another in a single list. seenAlready turns true at the selected entry and stays
            // true, pushing it and every later entry down by SIZE_OF_CUBE_MARGIN.
            int cubeIndex = 0;
            bool seenAlready = false;
            float yOffsetLeft = 0f;
            // curLevel is reset to the first level of tier 1 and then replaced inside the loop by
            // the selected level, which the loop marks with notSelected == false. The banner code
            // below reads it.
            curLevel = LevelManager.Instance.GetLevel(0, 1);

            for (int j = 0; j < LevelManager.Instance.GetNumTiers(); j++)
            {
                LevelTier currentTier = LevelManager.Instance.GetTier(j);
                for (int i = 0; i < currentTier.levels.Count; i++)
                {
                    bool notSelected = true;

                    Vector2 position = new Vector2(703f, 229f);
                    // currentTier.id is compared with the 1-based selection tier, while j is the
                    // 0-based loop index.
                    if (i == currentLevelSelected && currentTier.id == currentLevelTier)
                    {
                        notSelected = false;
                        seenAlready = true;
                        // While scrolling up, only the selected entry is raised by the margin,
                        // cancelling the push it gets from seenAlready. yOffsetLeft is reset after
                        // each entry, so no other entry is affected.
                        if (animateLeft)
                        {
                            yOffsetLeft -= SIZE_OF_CUBE_MARGIN;
                        }
                    }

                    // Y = 229 + cubeIndex * 68 - yOffset, plus 142 from the selected entry on. For
                    // example, after three scrolls down from the first level, destination is 204;
                    // once yOffset settles there, entry 2 sits at 161, the selected entry 3 at 371
                    // and entry 4 at 439.
                    position.Y += (cubeIndex * SIZE_OF_THUMBNAIL + cubeIndex * SIZE_OF_MARGIN ) - yOffset + yOffsetLeft;

                    if (seenAlready)
                    {
                        position.Y += SIZE_OF_CUBE_MARGIN;
                    }

                    currentTier.levels[i].Draw(sb, position);

                    if (currentlySelectedMode == GameMode.Normal)
                    {
                        Sprite levelLock;
                        // Tier badge, drawn only in Normal mode, 299 pixels right of the entry. j
                        // + 1 turns the loop index into a tier count, so tier index 0 shows in
                        // colour once tiersUnlocked is at least 1. When offline, every tier shows
                        // in colour.
                        if (!ProfileManager.Instance.GetIsOnline() || LevelManager.Instance.tiersUnlocked >= j + 1)
                        {
                            levelLock = MediaManager.Instance.ContentList[currentTier.tierImage].spriteContainer;
                        }
                        else
                        {
                            levelLock = currentTier.tierImageGrayScale;
                        }
                        levelLock.Draw(sb, new Vector2(position.X + 299, position.Y + 20), Color.White,
                            0.0f, Vector2.Zero, Program.game.Res.MenuSizeOffset);
                    }
                    // Keeps the selected LevelObj for the banner. If no entry matches the
                    // selection, curLevel stays the first level of tier 1.
                    if (!notSelected)
                    {
                        curLevel = currentTier.levels[i];
                    }

                    cubeIndex++;
                    yOffsetLeft = 0f;
                }
            }

            Sprite bannerLockBox;

            bannerLockBox = MediaManager.Instance.ContentList[curBannerBG].spriteContainer;
            bannerLockBox.Draw(sb, new Vector2(696f, 229f), Color.White, 0.0f, Vector2.Zero, Program.game.Res.MenuSizeOffset);
            int curBannerImageIndex;

            // The banner follows the same unlock rule as the badges, comparing tiersUnlocked with
            // the level's own tier. When GetBanner returns -1, only the background box is drawn.
            if (ProfileManager.Instance.GetIsOnline() == false || LevelManager.Instance.tiersUnlocked >= curLevel.tier)
            {
                curBannerImageIndex = curLevel.GetBanner();
                if (curBannerImageIndex != -1)
                {
                    bannerLockBox = MediaManager.Instance.ContentList[curBannerImageIndex].spriteContainer;
                    bannerLockBox.Draw(sb, new Vector2(706f, 239f), Color.White, 0.0f, Vector2.Zero, Program.game.Res.MenuSizeOffset);
                }
            }
            else
            {
                // Banner locked - show the banner grayed, and a message showing what tier needs to be unlocked
                Sprite grayBanner = curLevel.GetGrayScaleBanner();
                if (grayBanner != null)
                {
                    grayBanner.Draw(sb, new Vector2(706f, 239f), Color.White, 0.0f, Vector2.Zero, Program.game.Res.MenuSizeOffset);

                    // Draws a semi-transparent box behind the lock message, stretched 1.14 times
                    // horizontally. The message names the tier just below this level's tier as the
                    // one to finish.
                    MediaManager.Instance.ContentList[bannerLockedTextBG].spriteContainer.Draw(sb, new Vector2(705f, 306f), new Color(Color.White, 0.25f), 0.0f, Vector2.Zero, new Vector2(1.14f, 1f));

                    // The same text is drawn twice: first in black one pixel down and to the
                    // right, then in the light blue on top, giving a drop shadow.
                    TextDrawer.DrawText(sb,
                        Font.ArialBlack14, "Complete every Tier " + (curLevel.tier - 1) + " stage to unlock",
                        new Rectangle(724, 240, 350, 195),
                        TextHorizontalAlignment.Center, TextVerticalAlignment.Center,
                        Color.Black);
                    TextDrawer.DrawText(sb,
                        Font.ArialBlack14, "Complete every Tier " + (curLevel.tier - 1) + " stage to unlock",
                        new Rectangle(723, 239, 350, 195),
                        TextHorizontalAlignment.Center, TextVerticalAlignment.Center,
                        Game1.RHYTHM_BLUE_LIGHT_2);
                }
            }

            DrawLevelInfo(sb);

            // Moves the list 5 pixels per call times the speed factor: downward scrolls
            // (animateRight) increase yOffset and upward scrolls decrease it.
            if (animateLeft)
            {
                yOffset -= 5f * GameEngine.GetSpeedOffset();
            }
            else if (animateRight)
            {
                yOffset += 5f * GameEngine.GetSpeedOffset();
            }
            // Once yOffset passes destination, both flags are cleared. If the matching direction
            // is still held, ScrollUp or ScrollDown is called again at once from the overshot
            // position; otherwise yOffset snaps to destination. The flags must be cleared first,
            // because ScrollUp and ScrollDown refuse to move while either is set.
            if (animateLeft)
            {
                if (yOffset < destination)
                {
                    animateLeft = false;
                    animateRight = false;
                    if (GameEngine.Instance.IsUpHeld())
                    {
                        ScrollUp();
                    }
                    else
                    {
                        yOffset = destination;
                    }
                }
            }
            else if (animateRight)
            {
                if (yOffset > destination)
                {
                    animateLeft = false;
                    animateRight = false;

                    if (GameEngine.Instance.IsDownHeld())
                    {
                        ScrollDown();
                    }
                    else
                    {
                        yOffset = destination;
                    }
                }
            }

            // Mode picker on the right: the selectMode image at the top, then the highlighted
            // image for the active mode. In Casual an extra overlay is also drawn near the top
            // left of the screen.
            Vector2 modeLocation = new Vector2(1087f, 250f);
            MediaManager.Instance.ContentList[modeSelectImage].spriteContainer.Draw(sb, new Vector2(modeLocation.X + 20, modeLocation.Y), Color.White, 0f, Vector2.Zero, 1f);

            switch (currentlySelectedMode)
            {
                case GameMode.Normal:
                    MediaManager.Instance.ContentList[normalHLImage].spriteContainer.Draw(sb, new Vector2(modeLocation.X, modeLocation.Y + 25), Color.White, 0f, Vector2.Zero, 1f);
                    MediaManager.Instance.ContentList[casualImage].spriteContainer.Draw(sb, new Vector2(modeLocation.X, modeLocation.Y + 80), Color.White, 0f, Vector2.Zero, 1f);
                    break;
                case GameMode.Casual:
                    MediaManager.Instance.ContentList[normalImage].spriteContainer.Draw(sb, new Vector2(modeLocation.X, modeLocation.Y + 25), Color.White, 0f, Vector2.Zero, 1f);
                    MediaManager.Instance.ContentList[casualHLImage].spriteContainer.Draw(sb, new Vector2(modeLocation.X, modeLocation.Y + 80), Color.White, 0f, Vector2.Zero, 1f);
                    MediaManager.Instance.ContentList[casualModeOverlay].spriteContainer.Draw(sb, new Vector2(220f, 65), Color.White, 0f, Vector2.Zero, 1f);
                    break;
            }
            // The selectMode image is drawn a second time, 135 pixels lower.
            MediaManager.Instance.ContentList[modeSelectImage].spriteContainer.Draw(sb, new Vector2(modeLocation.X + 20, modeLocation.Y + 135), Color.White, 0f, Vector2.Zero, 1f);

        }

        /// <summary>
        /// Stores the best percentage and top user name for a level from ProfileManager. A
        /// non-empty levelHighScoreName on the level replaces the name and is wrapped in
        /// parentheses.
        /// </summary>
        public void UpdateHighScoreData(LevelObj curLevel)
        {
            currentHighScore = ProfileManager.Instance.GetHighestScoreForLevel(curLevel.fileName);
            highScoreName = ProfileManager.Instance.GetUserWithHighestScoreForLevel(curLevel.fileName);
            if (curLevel.levelHighScoreName != "" && curLevel.levelHighScoreName != null)
            {
                highScoreName = "(" + curLevel.levelHighScoreName + ")";
            }
        }

        /// <summary>
        /// Cycles forward through the modes and wraps: from Casual (1) the increment gives 2, which
        /// equals MAX_GAMEMODES + 1 and resets to Normal. The confirm sound plays on every call.
        /// </summary>
        public void ToggleGameMode()
        {
            currentlySelectedMode++;
            SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.CONFIRM_LEVEL);

            if (currentlySelectedMode >= GameMode.MAX_GAMEMODES + 1)
                currentlySelectedMode = GameMode.Normal;
        }

        /// <summary>
        /// Moves the selection one entry up; at a tier's first level it crosses into the last level
        /// of the previous tier. It returns false and does nothing while a scroll animation runs or
        /// at the first level of tier 1. On success it restarts the audio preview for the new level
        /// at zero volume, resets the preview timer, refreshes the high score data and starts a
        /// 68-pixel upward animation.
        /// </summary>
        public bool ScrollUp()
        {
            bool changed = false;

            if (currentLevelSelected > 0 && animateLeft == false && animateRight == false)
            {
                LevelObj currentPreview = LevelManager.Instance.GetLevel(currentLevelSelected, currentLevelTier);
                // The old level's preview is stopped before the index changes, because afterwards
                // GetLevel returns the new level.
                SoundEngine.Instance.StopSound(currentPreview.fileName);

                changed = true;
                currentLevelSelected--;
            }
            else if (currentLevelTier > 1 && animateLeft == false && animateRight == false)
            {
                LevelObj currentPreview = LevelManager.Instance.GetLevel(currentLevelSelected, currentLevelTier);
                SoundEngine.Instance.StopSound(currentPreview.fileName);

                changed = true;
                currentLevelTier--;
                // currentLevelTier is already decremented, so GetTier(currentLevelTier - 1) is the
                // previous tier by 0-based index. From tier 3, level 0, this selects the last
                // level of GetTier(1), which is tier 2.
                currentLevelSelected = LevelManager.Instance.GetTier(currentLevelTier - 1).levels.Count - 1;
            }

            if (changed)
            {
                LevelObj currentPreview = LevelManager.Instance.GetLevel(currentLevelSelected, currentLevelTier);
                SoundEngine.Instance.StopSound(currentPreview.fileName);

                LevelObj tempPreview = LevelManager.Instance.GetLevel(currentLevelSelected, currentLevelTier);
                SoundEngine.Instance.PlaySound(tempPreview.fileName, tempPreview.previewStart);
                curVolumeMusic = 0.0f;
                SoundEngine.Instance.ModifyMusicVolume(tempPreview.fileName, curVolumeMusic);
                // Copies the new level's preview length, so Update's loop timer uses it from now
                // on.
                curLevelPreviewLength = tempPreview.previewLength;

                prevTime = Environment.TickCount;

                UpdateHighScoreData(tempPreview);
                animateLeft = true;
                // Lowers the target by 68; Draw keeps decreasing yOffset until it drops below this
                // value.
                destination -= SIZE_OF_THUMBNAIL + SIZE_OF_MARGIN;
                SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.SWITCH_LEVEL);

                return true;
            }

            return false;
        }


        /// <summary>
        /// Mirror of ScrollUp: moves one entry down, crossing to level 0 of the next tier at the
        /// end of a tier. It refuses while animating or at the last level of the last tier, and
        /// starts a 68-pixel downward animation.
        /// </summary>
        public bool ScrollDown()
        {
            bool changed = false;
            // currentLevelTier - 1 is the 0-based index of the current tier, so this tests whether
            // a later level exists in it. The tier test below reduces to currentLevelTier <
            // GetNumTiers(), meaning a later tier exists.
            if (currentLevelSelected < LevelManager.Instance.GetTier(currentLevelTier - 1).levels.Count - 1 && animateLeft == false && animateRight == false)
            {
                LevelObj currentPreview = LevelManager.Instance.GetLevel(currentLevelSelected, currentLevelTier);
                SoundEngine.Instance.StopSound(currentPreview.fileName);

                changed = true;
                currentLevelSelected++;
            }
            else if (currentLevelTier - 1 < LevelManager.Instance.GetNumTiers() - 1 &&
                animateLeft == false && animateRight == false)
            {
                LevelObj currentPreview = LevelManager.Instance.GetLevel(currentLevelSelected, currentLevelTier);
                SoundEngine.Instance.StopSound(currentPreview.fileName);

                currentLevelTier++;
                currentLevelSelected = 0;
                changed = true;
            }

            if (changed)
            {
                LevelObj tempPreview2 = LevelManager.Instance.GetLevel(currentLevelSelected, currentLevelTier);
                SoundEngine.Instance.PlaySound(tempPreview2.fileName, tempPreview2.previewStart);
                curVolumeMusic = 0.0f;
                SoundEngine.Instance.ModifyMusicVolume(tempPreview2.fileName, curVolumeMusic);
                curLevelPreviewLength = tempPreview2.previewLength;
                prevTime = Environment.TickCount;
                UpdateHighScoreData(tempPreview2);
                animateRight = true;
                destination += SIZE_OF_THUMBNAIL + SIZE_OF_MARGIN;
                SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.SWITCH_LEVEL);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows a "Please Wait" popup with no buttons and runs PlayChallengeLevel on a new thread
        /// stored in GameEngine.loadingThread. That thread closes the popup and clears the field
        /// when it finishes.
        /// </summary>
        public void StartChallenge()
        {
            List<PopupButton> buttons = new List<PopupButton>();

            MenuManager.Instance.CreatePopup("Please Wait", "LOADING", buttons);
            GameEngine.Instance.loadingThread = new System.Threading.Thread(PlayChallengeLevel);
            GameEngine.Instance.loadingThread.Start();
        }

        public static void PlayChallengeLevel()
        {
            Challenge challenge = GameEngine.Instance.GetCurrentChallenge();
            // Looks the challenge's song up by name and loads it by index, ignoring the current
            // menu selection.
            int loadedLevel = LevelManager.Instance.GetLevelIndexFromName(challenge.songName);

            // Same setup as LoadLevel: reset the rhythm engine, mark the level as loaded, record
            // its level and tier indices, set the BPM from the level's text, then load its file.
            // float.Parse throws if levelBPM is not a number.
            RhythmEngine.Instance.Initialize();
            LevelObj level = LevelManager.Instance.GetLevelFromIndex(loadedLevel);
            LevelManager.Instance.loadedLevel = level;
            LevelManager.Instance.SetCurrentLevelIndex(level.levelIndex);
            LevelManager.Instance.SetCurrentTierIndex(level.tier);

            RhythmEngine.Instance.setBPM(float.Parse(level.levelBPM));
            RhythmEngine.Instance.SongNotes.FileName = level.fileName;
            GameEngine.Instance.LoadLevel(level.fileName);
            // Closing the popup and clearing loadingThread are the last steps, so they run only
            // after loading finishes; an exception before them leaves both in place.
            MenuManager.Instance.ClosePopup();
            GameEngine.Instance.loadingThread = null;
        }

        /// <summary>
        /// Loads the level held in the static selection. Being static and parameterless, it fits a
        /// ThreadStart. Unlike LoadTutorial, it does not call GameEngine.StartLevel.
        /// </summary>
        public static void LoadLevel()
        {
            RhythmEngine.Instance.Initialize();
            LevelManager.Instance.loadedLevel = LevelManager.Instance.GetLevel(currentLevelSelected, currentLevelTier);
            // Here SetCurrentLevelIndex receives the in-tier index plus the tier, while
            // PlayChallengeLevel passes only the level's own levelIndex.
            LevelManager.Instance.SetCurrentLevelIndex(currentLevelSelected, currentLevelTier);
            LevelManager.Instance.SetCurrentTierIndex(LevelManager.Instance.loadedLevel.tier);

            RhythmEngine.Instance.setBPM(float.Parse(LevelManager.Instance.loadedLevel.levelBPM));
            RhythmEngine.Instance.SongNotes.FileName = LevelManager.Instance.loadedLevel.fileName;
            GameEngine.Instance.LoadLevel(LevelManager.Instance.loadedLevel.fileName);
            MenuManager.Instance.ClosePopup();
            GameEngine.Instance.loadingThread = null;
        }

        public static void LoadTutorial()
        {
            RhythmEngine.Instance.Initialize();
            // The tutorial level comes from LevelManager.tutorial and is registered with index 0
            // and tier 0, below the 1-based tiers this screen uses.
            LevelManager.Instance.loadedLevel = LevelManager.Instance.tutorial;
            LevelManager.Instance.SetCurrentLevelIndex(0, 0);

            RhythmEngine.Instance.setBPM(float.Parse(LevelManager.Instance.loadedLevel.levelBPM));
            RhythmEngine.Instance.SongNotes.FileName = LevelManager.Instance.loadedLevel.fileName;
            GameEngine.Instance.LoadLevel(LevelManager.Instance.loadedLevel.fileName);

            // Starts the level straight away, before closing the popup.
            GameEngine.Instance.StartLevel();
            MenuManager.Instance.ClosePopup();
            GameEngine.Instance.loadingThread = null;
        }

        /// <summary>
        /// When online, a tier above tiersUnlocked shows a timed popup and the player stays on this
        /// screen; offline, there is no lock check. Otherwise the preview stops and the menu
        /// switches to the loading screen.
        /// </summary>
        public void StartLevel()
        {
            if (ProfileManager.Instance.GetIsOnline() &&
                LevelManager.Instance.tiersUnlocked < currentLevelTier)
            {
                MenuManager.Instance.CreatePopup("Please Wait",
                    "Stage is locked until requirements are met", 2500);
            }
            else
            {
                StopPlayingMusic();
                MenuManager.Instance.GoToScreenId((int)MenuManager.SCREEN_IDS.LOADING_SCREEN_ID);
            }
        }

        public void OnScreenLoad()
        {
            // Turns vertical sync off on entering the screen, applying the change only when it was
            // on.
            if (Program.game.GetGraphicsDeviceManager().SynchronizeWithVerticalRetrace)
            {
                Program.game.GetGraphicsDeviceManager().SynchronizeWithVerticalRetrace = false;
                Program.game.GetGraphicsDeviceManager().ApplyChanges();
            }

            Game1.PING_LEVEL_DATA = true;
            Game1.FORCE_PING = true;
            LevelObj curLevel = LevelManager.Instance.GetLevel(currentLevelSelected, currentLevelTier);
            // Starts the current selection's preview at zero volume so Update fades it in, and
            // copies its preview length for the loop timer.
            SoundEngine.Instance.PlaySound(curLevel.fileName, curLevel.previewStart);
            curVolumeMusic = 0.0f;
            SoundEngine.Instance.ModifyMusicVolume(curLevel.fileName, curVolumeMusic);
            curLevelPreviewLength = curLevel.previewLength;

            // With prevTime at -1, the next loop check in Update compares TickCount + 1 against
            // the preview length.
            prevTime = -1;
            HelpManager.Instance.ClearHelpText();
        }

        /// <summary>
        /// Stops the preview of the currently selected level; StartLevel calls this before leaving
        /// for the loading screen.
        /// </summary>
        public void StopPlayingMusic()
        {
            SoundEngine.Instance.StopSound(LevelManager.Instance.GetLevel(currentLevelSelected, currentLevelTier).fileName);
        }
    }
}
