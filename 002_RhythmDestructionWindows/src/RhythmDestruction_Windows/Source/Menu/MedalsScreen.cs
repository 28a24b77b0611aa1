/*
 * Shows the player's medals as a scrollable grid of five cells per row, with a side panel for the
 * selected medal's details and overall unlock counts. OnScreenLoad rebuilds the list of shown
 * achievements and the per-category counts from AchievementManager, then sizes a Scrollbar whose
 * callback sets the pixel offset of the grid. Update and DrawAchievements both walk the same list
 * row by row, skip rows outside the scroll window, and test the mouse against each cell. Update
 * runs before Draw each frame: it sets equipBtnHighlighted, which the draw pass reads, and it acts
 * on currentAchievementIndex, which DrawAchievementInfo copies from currentAchievement during the
 * previous draw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.UI;
using RhythmDestruction_Windows.Source.Menu;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Helper;

namespace RhythmDestruction_Windows.Source.Menu
{
    class MedalsScreen : MenuScreen
    {
        /// <summary>
        /// Image handles returned by MediaManager.LoadImage in Initialize; each is an index into
        /// MediaManager.Instance.ContentList.
        /// </summary>
        int equipButtonRemove;
        int equippedImage;
        int equipButton;
        int backgroundImage;
        int headerImage;
        int achievementEmpty;
        int selection;
        int lockedImage;
        Scrollbar scrollbar;
        /// <summary>
        /// Pixels the grid is scrolled down, set only by OnScrollBarScroll; every cell's Y position
        /// subtracts it.
        /// </summary>
        int medalOffsetPosition = 0;
        /// <summary>
        /// Index into visibleAchievements of the selected cell, kept in range by the scroll methods
        /// and by clicks in Update.
        /// </summary>
        int currentAchievement = 0;
        /// <summary>
        /// Copy of currentAchievement made in DrawAchievementInfo; Update's equip and title clicks
        /// use it, so they act on the cell selected when the last frame was drawn.
        /// </summary>
        int currentAchievementIndex = 0;
        int numUnlockedAchievements = 0;

        private int challengeRelatedAchievements = 0;
        private int gameRelatedAchievements = 0;
        private int challengeMedalsUnlocked = 0;
        private int gameMedalsUnlocked = 0;
        private int numTitlesUnlocked = 0;

        /// <summary>
        /// Set in Update when the mouse is over the selected cell's equip button, then read by
        /// DrawAchievements to draw that button white instead of gray.
        /// </summary>
        bool equipBtnHighlighted = false;
        int numAchievements = 0;

        private List<Achievement> visibleAchievements = new List<Achievement>();

        /// <summary>
        /// Starts with no menu items, leads back to the main menu and turns fog off for this
        /// screen.
        /// </summary>
        public MedalsScreen()
        {
            menuItems = new List<MenuItem>();
            curSelection = 0;
            previousMenuID = (int)MenuManager.SCREEN_IDS.MAIN_MENU_SCREEN_ID;
            allowFog = false;
        }

        /// <summary>
        /// Loads the nine textures this screen draws; spriteIdx (from MenuScreen) holds the
        /// full-screen background drawn first.
        /// </summary>
        public override void Initialize()
        {
            spriteIdx = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\medals\\BG", 1, 1, 1, 1.0f);
            backgroundImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\medals\\medalsBG", 1, 1, 1, 1.0f);
            headerImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\medals\\medalsTitle", 1, 1, 1, 1.0f);
            achievementEmpty = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\medals\\medalPlaceHolder", 1, 1, 1, 1.0f);
            selection = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\medals\\medalSelection", 1, 1, 1, 1.0f);
            lockedImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\medals\\lockIcon", 1, 1, 1, 1.0f);
            equipButton = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\medals\\medalEquipIcon", 1, 1, 1, 1.0f);
            equipButtonRemove = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\medals\\medalUnequipIcon", 1, 1, 1, 1.0f);
            equippedImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\medals\\equipped", 1, 1, 1, 1.0f);
        }

        /// <summary>
        /// Every counter and the list are reset before the rebuild because the screen can be opened
        /// again, and medals unlocked since the last visit must show up.
        /// </summary>
        public override void OnScreenLoad()
        {
            visibleAchievements = new List<Achievement>();
            currentAchievement = 0;
            currentAchievementIndex = 0;
            medalOffsetPosition = 0;
            numUnlockedAchievements = 0;
            challengeRelatedAchievements = 0;
            gameRelatedAchievements = 0;
            challengeMedalsUnlocked = 0;
            gameMedalsUnlocked = 0;
            numTitlesUnlocked = 0;
            numAchievements = 0;

            // Each visible or unlocked achievement in the "game" or "challenge" category counts
            // once in numAchievements and in visibleAchievements. Only those categories feed the totals.
            // Scrolling, hit-testing and drawing iterate up to the game + challenge count, so they
            // index visibleAchievements by that count.
            for (int i = 0; i < AchievementManager.Instance.GetNumAchievements(); i++)
            {
                // If the achievement is invisible and hasn't been unlocked, skip it
                if (!AchievementManager.Instance.GetAchievement(i).isVisible && !AchievementManager.Instance.GetAchievement(i).unlocked)
                    continue;

                // Achievements of any other category are left out of the list and out of every
                // count.
                if (AchievementManager.Instance.GetAchievement(i).category != "game" && AchievementManager.Instance.GetAchievement(i).category != "challenge")
                    continue;

                numAchievements++;
                visibleAchievements.Add(AchievementManager.Instance.GetAchievement(i));
                if (AchievementManager.Instance.GetAchievement(i).category == "game")
                {
                    gameRelatedAchievements++;
                    if (AchievementManager.Instance.GetAchievement(i).unlocked)
                    {
                        numUnlockedAchievements++;
                        gameMedalsUnlocked++;
                        // A medal counts toward unlocked titles only when it is unlocked and its
                        // unlockedTitle is not empty.
                        if (AchievementManager.Instance.GetAchievement(i).unlockedTitle != "")
                            numTitlesUnlocked++;
                    }
                }
                else if (AchievementManager.Instance.GetAchievement(i).category == "challenge")
                {
                    challengeRelatedAchievements++;
                    if (AchievementManager.Instance.GetAchievement(i).unlocked)
                    {
                        numUnlockedAchievements++;
                        challengeMedalsUnlocked++;
                        if (AchievementManager.Instance.GetAchievement(i).unlockedTitle != "")
                            numTitlesUnlocked++;
                    }
                }
            }

            // Total scroll height is one 124-pixel row per five medals, rounded up; 23 medals give
            // 5 rows, so 620 pixels. The part that can actually scroll is that total minus the
            // scrollbar's height.
            scrollbar = new Scrollbar(new Vector2(792, 93), 510, OnScrollBarScroll);
            scrollbar.totalScrollArea = (int)Math.Ceiling(GetTotalVisibleAchievements() / 5.0) * 124;
            scrollbar.totalViewableArea = scrollbar.totalScrollArea - scrollbar.height;
        }

        /// <summary>
        /// Returns the base menu cursor, which nothing in this class changes after the constructor;
        /// the grid's own selection lives in currentAchievement.
        /// </summary>
        public override int GetCurrentSelection()
        {
            return curSelection;
        }

        /// <summary>
        /// Moves the selection up one row (five cells) only when the result is still zero or more,
        /// so the first row stays put. Returning false is what the base class receives from every
        /// scroll method here.
        /// </summary>
        public override bool ScrollUp()
        {
            if (currentAchievement - 5 >= 0)
                currentAchievement -= 5;

            return false;
        }

        /// <summary>
        /// Moves the selection down one row only if that cell exists; with 12 medals and 8
        /// selected, 13 is not below 12, so the selection stays at 8.
        /// </summary>
        public override bool ScrollDown()
        {
            if (currentAchievement + 5 < GetTotalVisibleAchievements())
                currentAchievement += 5;

            return false;
        }

        /// <summary>
        /// The number of cells in the grid; it equals visibleAchievements.Count because
        /// OnScreenLoad adds to the list and to exactly one of these two counts together.
        /// </summary>
        private int GetTotalVisibleAchievements()
        {
            return gameRelatedAchievements + challengeRelatedAchievements;
        }

        /// <summary>
        /// Steps one cell back and clamps at the first cell; moving left from the first column
        /// wraps to the end of the previous row.
        /// </summary>
        public override bool ScrollLeft()
        {
            currentAchievement--;
            if (currentAchievement < 0)
                currentAchievement = 0;

            return false;
        }

        /// <summary>
        /// Steps one cell forward and clamps at the last shown medal.
        /// </summary>
        public override bool ScrollRight()
        {
            currentAchievement++;
            if (currentAchievement > GetTotalVisibleAchievements() - 1)
                currentAchievement = GetTotalVisibleAchievements() - 1;

            return false;
        }

        /// <summary>
        /// Scrollbar callback: turns the scrolled fraction into a pixel offset of the scrollable
        /// part; a fraction of 0.5 over 110 scrollable pixels gives an offset of 55.
        /// </summary>
        public void OnScrollBarScroll(Scrollbar scrollBar, float amountScrolled)
        {
            medalOffsetPosition = (int)(scrollbar.totalViewableArea * amountScrolled);
        }

        /// <summary>
        /// The scrollbar is updated first so the hit tests below use this frame's
        /// medalOffsetPosition.
        /// </summary>
        public override void Update()
        {
            scrollbar.Update();

            // START OF MEDAL CLICK CHECK ////////////////////////////////////////////////////////
            Vector2 offset = new Vector2(170, 103 - medalOffsetPosition); // 170 and 103 are the X and Y start of the achievements
            // Used as both the width and the height of a cell, so it is also the row pitch.
            int achievementButtonWidth = 124;

            // Cleared every frame so the button only stays highlighted while the mouse is over it.
            equipBtnHighlighted = false;

            // X offset of each of the five columns, picked by i % 5; cell 7 is column 2 (248
            // pixels in) on row 1.
            int[] offsetCounter = { 0, achievementButtonWidth, achievementButtonWidth * 2, achievementButtonWidth * 3, achievementButtonWidth * 4 };

            int totalAchievements = GetTotalVisibleAchievements();
            int currentRow = 0;

            // Walks every cell in list order, so row and column come from i, and currentRow
            // advances after each fifth cell.
            for (int i = 0; i < totalAchievements; i++)
            {
                // Row outside the visible area: scroll towards the selected achievement
                if (-medalOffsetPosition + achievementButtonWidth * currentRow < -7 || -medalOffsetPosition + achievementButtonWidth * currentRow > scrollbar.height - achievementButtonWidth + 7)
                {
                    // Only the selected cell matters when it is off screen: the view follows it,
                    // or it follows the view.
                    if (i == currentAchievement)
                    {
                        if (-medalOffsetPosition + achievementButtonWidth * currentRow < -7)
                        {
                            // If the selection is above the view and the user is not dragging the
                            // handle, the content scrolls up one row toward it. While dragging,
                            // the selection moves down one row instead, toward the rows still on
                            // screen, clamped to the last cell.
                            if (!scrollbar.draggingHandle)
                                scrollbar.ScrollContent(-achievementButtonWidth);
                            else
                                currentAchievement = Math.Min(totalAchievements - 1, currentAchievement + 5);
                        }
                        else if (-medalOffsetPosition + achievementButtonWidth * currentRow > scrollbar.height - achievementButtonWidth + 7)
                        {
                            // The mirror case for a selection below the view: scroll down one row,
                            // or while dragging move the selection up one row, clamped to the
                            // first cell.
                            if (!scrollbar.draggingHandle)
                                scrollbar.ScrollContent(achievementButtonWidth);
                            else
                                currentAchievement = Math.Max(0, currentAchievement - 5);
                        }
                    }
                }
                else
                {
                    Vector2 mPos = Game1.mousePosition;

                    // The 26×26 equip button sits 5 pixels right of the cell's left edge and 79
                    // pixels below its top, and only the selected cell reacts to it.
                    Vector2 equipButtonPosition = new Vector2(offset.X + offsetCounter[i % 5] + 5, offset.Y + currentRow * achievementButtonWidth + 79);

                    if (currentAchievement == i && SimpleCollision.Instance.PointInRect(mPos, new Rectangle((int) equipButtonPosition.X, (int) equipButtonPosition.Y, 26, 26)))
                    {
                        equipBtnHighlighted = true;
                        if (Game1.MOUSE_LEFT_JUST_CLICKED)
                        {
                            // A click toggles the medal in the player's profile, unequipping it if
                            // it is equipped and equipping it otherwise.
                            if (ProfileManager.Instance.GetIsMedalEquipped((int)visibleAchievements[currentAchievementIndex].id))
                                ProfileManager.Instance.UnEquipMedal((int) visibleAchievements[currentAchievementIndex].id);
                            else
                                ProfileManager.Instance.SetEquippedMedal((int) visibleAchievements[currentAchievementIndex].id);
                        }
                    }

                    Vector2 pos = new Vector2(offset.X + offsetCounter[i % 5], offset.Y + currentRow * achievementButtonWidth);

                    // Clicking anywhere in a visible cell selects it. The break ends the loop for
                    // this frame, so later cells are not tested and the follow-scroll logic waits
                    // until the next frame.
                    if (SimpleCollision.Instance.PointInRect(mPos, new Rectangle((int)pos.X, (int)pos.Y, achievementButtonWidth, achievementButtonWidth)))
                    {
                        if (Game1.MOUSE_LEFT_JUST_CLICKED)
                        {
                            currentAchievement = i;
                            break;
                        }
                    }
                }
                // After every fifth cell (i = 4, 9, 14…) the next cell starts a new row.
                if (i % 5 == 4)
                    currentRow++;
            }

            // Title set button
            Vector2 titleSetButtonPosition = new Vector2(980, 313);
            // This 32×16 area is the same one DrawAchievementInfo uses for the SET label; a click
            // makes the selected medal's unlockedTitle the profile's current title.
            if (Game1.MOUSE_LEFT_JUST_CLICKED && SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)titleSetButtonPosition.X, (int)titleSetButtonPosition.Y, 32, 16)))
            {
                ProfileManager.Instance.SetTitle(visibleAchievements[currentAchievementIndex].unlockedTitle);
            }
            // END OF MEDAL CLICK CHECK ////////////////////////////////////////////////////////

            base.Update();
        }

        /// <summary>
        /// Confirming does nothing on this screen; selecting, equipping and setting a title all go
        /// through mouse clicks in Update.
        /// </summary>
        public override void OnSelection()
        {

        }

        // Main draw function for medals screen
        public override void Draw(SpriteBatch sb)
        {
            // The grid is drawn before the info panel. DrawAchievementInfo also refreshes
            // currentAchievementIndex, which the next Update uses.
            DrawAchievements();
            DrawAchievementInfo();
        }

        // UI functions for medal screen
        public void DrawAchievements()
        {
            // Layers drawn back to front: full-screen background, medal panel, header, scrollbar,
            // then the cells.
            SpriteBatch sb = Program.game.SpriteBatch;
            Sprite sprite = MediaManager.Instance.ContentList[spriteIdx].spriteContainer;
            sprite.Draw(sb, Vector2.Zero, Color.White, 0, Vector2.Zero, 1.0f);

            sprite = MediaManager.Instance.ContentList[backgroundImage].spriteContainer;
            sprite.Draw(sb, new Vector2(143, 67), Color.White, 0, Vector2.Zero, 1.0f);

            sprite = MediaManager.Instance.ContentList[headerImage].spriteContainer;
            sprite.Draw(sb, new Vector2(912, 68), Color.White, 0, Vector2.Zero, 1.0f);

            //// DRAW SCROLLBAR ////
            scrollbar.Draw();

            // Cell positions here are cell centers, since the sprites below are drawn around an
            // origin near their middle, so this offset differs from the top-left one used for hit
            // tests in Update.
            Vector2 offset = new Vector2(223, 158 - medalOffsetPosition);
            int achievementButtonWidth = 124;

            int[] offsetCounter = { 0, achievementButtonWidth, achievementButtonWidth * 2, achievementButtonWidth * 3, achievementButtonWidth * 4 }; // [0, AB, AB*2, AB*3, AB*4]
            int totalAchievements = GetTotalVisibleAchievements();
            int currentRow = 0;

            for (int i = 0; i < totalAchievements; i++)
            {
                // Achievement button location checking
                if (-medalOffsetPosition + achievementButtonWidth * currentRow < -7 || -medalOffsetPosition + achievementButtonWidth * currentRow > scrollbar.height - achievementButtonWidth + 7)
                {
                    if (i % 5 == 4)
                        currentRow++;
                    continue;
                }

                float scale = 0.9f;
                float medalScale = 1.0f;

                Vector2 pos = new Vector2(offset.X + offsetCounter[i % 5], offset.Y + currentRow * achievementButtonWidth);

                // Draw achievment highlight
                if (i == currentAchievement)
                {
                    sprite = MediaManager.Instance.ContentList[selection].spriteContainer;
                    sprite.Draw(sb, new Vector2(offset.X + offsetCounter[i % 5], offset.Y + currentRow * achievementButtonWidth), Color.White, 0.0f, new Vector2(64, 64), scale);
                }
                else if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)pos.X - 64, (int)pos.Y - 64, achievementButtonWidth, achievementButtonWidth)))
                {
                    sprite = MediaManager.Instance.ContentList[selection].spriteContainer;
                    sprite.Draw(sb, new Vector2(offset.X + offsetCounter[i % 5], offset.Y + currentRow * achievementButtonWidth), new Color(Color.White, 0.25f), 0.0f, new Vector2(64, 64), scale);
                }

                // Draw achievement medal
                sprite = MediaManager.Instance.ContentList[achievementEmpty].spriteContainer;
                // Unlocked medals draw the placeholder at full colour with the achievement's own
                // image on top, taken from ContentList by its imageIndex. Locked ones draw the
                // placeholder in translucent gray with the lock icon on top.
                if (visibleAchievements[i].unlocked)
                {
                    sprite.Draw(sb, new Vector2(offset.X + offsetCounter[i % 5], offset.Y + currentRow * achievementButtonWidth), Color.White, 0.0f, new Vector2(56.5f, 58), scale);
                    Sprite spr = MediaManager.Instance.ContentList[visibleAchievements[i].imageIndex].spriteContainer;
                    spr.Draw(sb, new Vector2(offset.X + offsetCounter[i % 5], offset.Y + currentRow * achievementButtonWidth), Color.White, 0.0f, new Vector2(37, 37), medalScale);
                }
                else
                {
                    sprite.Draw(sb, new Vector2(offset.X + offsetCounter[i % 5], offset.Y + currentRow * achievementButtonWidth), new Color(Color.Gray, (byte) 150), 0.0f, new Vector2(56.5f, 58), scale);
                    Sprite spr = MediaManager.Instance.ContentList[lockedImage].spriteContainer;
                    spr.Draw(sb, new Vector2(offset.X + offsetCounter[i % 5], offset.Y + currentRow * achievementButtonWidth), Color.White, 0.0f, new Vector2(17.5f, 17.5f), scale);
                }

                // Medal equip stuff
                if (ProfileManager.Instance.GetIsMedalEquipped((int)visibleAchievements[i].id))
                {
                    Sprite spr = MediaManager.Instance.ContentList[equippedImage].spriteContainer;
                    spr.Draw(sb, new Vector2(offset.X + offsetCounter[i % 5] + 40, offset.Y + currentRow * achievementButtonWidth + 40), Color.White, 0.0f, new Vector2(17.5f, 17.5f), 1.0f);
                    if (currentAchievement == i)
                    {
                        if (equipBtnHighlighted)
                        {
                            spr = MediaManager.Instance.ContentList[equipButtonRemove].spriteContainer;
                            spr.Draw(sb, new Vector2(offset.X + offsetCounter[i % 5] - 32, offset.Y + currentRow * achievementButtonWidth + 35), Color.White, 0.0f, new Vector2(13, 13), 1.0f);
                        }
                        else
                        {
                            spr = MediaManager.Instance.ContentList[equipButtonRemove].spriteContainer;
                            spr.Draw(sb, new Vector2(offset.X + offsetCounter[i % 5] - 32, offset.Y + currentRow * achievementButtonWidth + 35), Color.Gray, 0.0f, new Vector2(13, 13), 1.0f);
                        }
                    }
                }
                else if (currentAchievement == i && visibleAchievements[i].unlocked)
                {
                    if (equipBtnHighlighted)
                    {
                        Sprite spr = MediaManager.Instance.ContentList[equipButton].spriteContainer;
                        spr.Draw(sb, new Vector2(offset.X + offsetCounter[i % 5] - 32, offset.Y + currentRow * achievementButtonWidth + 35), Color.White, 0.0f, new Vector2(13, 13), 1.0f);
                    }
                    else
                    {
                        Sprite spr = MediaManager.Instance.ContentList[equipButton].spriteContainer;
                        spr.Draw(sb, new Vector2(offset.X + offsetCounter[i % 5] - 32, offset.Y + currentRow * achievementButtonWidth + 35), Color.Gray, 0.0f, new Vector2(13, 13), 1.0f);
                    }
                }
                if (i % 5 == 4)
                    currentRow++;
            }
        }

        /// <summary>
        /// Fills the side panel for the selected medal, then the overall and per-category totals.
        /// </summary>
        public void DrawAchievementInfo()
        {
            SpriteBatch sb = Program.game.SpriteBatch;

            int totalAchievements = GetTotalVisibleAchievements();
            int strLenLimit = 220;

            // Keeps Update's equip and title clicks pointed at the cell this panel describes.
            currentAchievementIndex = currentAchievement;
            string titleStr = visibleAchievements[currentAchievementIndex].name;
            string description;
            string unlockedTitle;

            // A medal that is both hidden and locked shows fixed placeholder text and no title, so
            // its real details stay unseen.
            if (!visibleAchievements[currentAchievementIndex].isVisible && !visibleAchievements[currentAchievementIndex].unlocked)
            {
                titleStr = "Secret Achievement";
                description = "How to unlock this achievement is a secret!";
                unlockedTitle = "";
            }
            else
            {
                titleStr = visibleAchievements[currentAchievementIndex].name;
                description = visibleAchievements[currentAchievementIndex].description;
                unlockedTitle = visibleAchievements[currentAchievementIndex].unlockedTitle;
            }
            Vector2 pos = new Vector2(848, 222);
            TextDrawer.DrawText(sb, Font.VerySmallFont, titleStr, new Rectangle((int)pos.X, (int)pos.Y, strLenLimit, 25), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            pos = new Vector2(848, 259);
            TextDrawer.DrawText(sb, Font.VerySmallFont, description, new Rectangle((int)pos.X, (int)pos.Y, strLenLimit, 25), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);

            pos = new Vector2(848, 330);
            string unlockedTitleStr = unlockedTitle;
            // When there is no title, "---" is shown and no SET control is drawn. A title on a
            // locked medal is shown as text only.
            if (unlockedTitleStr == "")
                unlockedTitleStr = "---";
            else if (visibleAchievements[currentAchievementIndex].unlocked)
            {
                Vector2 titleSetButtonPosition = new Vector2(980, 313);
                // If this medal's title is already the profile's title, "CURRENT" is drawn in
                // green; otherwise "SET" is drawn, turning green while hovered, in the area Update
                // makes clickable.
                if (ProfileManager.Instance.currentTitle == visibleAchievements[currentAchievementIndex].unlockedTitle)
                {
                    TextDrawer.DrawText(sb, Font.Arial12, "CURRENT", new Rectangle((int)titleSetButtonPosition.X, (int)titleSetButtonPosition.Y, strLenLimit, 25), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_GREEN);
                }
                else
                {
                    Color color = Color.White;
                    if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)titleSetButtonPosition.X, (int)titleSetButtonPosition.Y, 32, 16)))
                        color = Game1.RHYTHM_GREEN;

                    TextDrawer.DrawText(sb, Font.Arial12, "SET", new Rectangle((int)titleSetButtonPosition.X, (int)titleSetButtonPosition.Y, strLenLimit, 25), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, color);
                }
            }
            TextDrawer.DrawText(sb, Font.VerySmallFont, unlockedTitleStr, new Rectangle((int)pos.X, (int)pos.Y, strLenLimit, 25), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            pos = new Vector2(850, 459);
            // Share of shown medals unlocked, rounded to two decimals with ties to even; 7 of 23
            // gives 30.434… and prints as "7 / 23 (30.43%)".
            float percentComplete = (float)Math.Round(((double)numUnlockedAchievements / (double)totalAchievements) * 100, 2, MidpointRounding.ToEven);
            string percentString = numUnlockedAchievements.ToString() + " / " + totalAchievements.ToString() + " (" + percentComplete.ToString() + "%)";
            TextDrawer.DrawText(sb, Font.VerySmallFont, percentString, new Rectangle((int)pos.X, (int)pos.Y, strLenLimit, 25), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            // Challenge, game and title totals go on the rows below, 36 pixels apart, from the
            // counts made in OnScreenLoad.
            TextDrawer.DrawText(sb, Font.VerySmallFont, challengeMedalsUnlocked.ToString() + " / " + challengeRelatedAchievements.ToString(), new Rectangle((int)pos.X, (int)pos.Y + 36, strLenLimit, 25), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, gameMedalsUnlocked.ToString() + " / " + gameRelatedAchievements.ToString(), new Rectangle((int)pos.X, (int)pos.Y + 72, strLenLimit, 25), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, numTitlesUnlocked.ToString(), new Rectangle((int)pos.X, (int)pos.Y + 108, strLenLimit, 25), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
        }
    }
}
