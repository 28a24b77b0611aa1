/*
 * Shows the player's achievements as medals in a panel. The panel fades in, then grows open, and
 * the selection moves over a four-column grid of which two rows are visible at a time. Initialize
 * must run first to size the grid from AchievementManager and store the confirm callback, and
 * LoadContent must run before Draw because Draw looks up the loaded image indices. Expand only
 * flips the state and starts an animation; Update then steps alpha, height and position each
 * frame. Draw shows the grid, scroll bar and the selected medal's text only once the panel is
 * fully open, while ChangeSelection keeps curRow and curCol on existing achievements.
 */
namespace RhythmDestruction_Windows.Source.Menu
{
    using global::Microsoft.Xna.Framework;
    using global::Microsoft.Xna.Framework.Input;
    using global::System.Collections.Generic;
    using RhythmDestruction_Windows.Source.Graphics;
    using RhythmDestruction_Windows.Source.Engine;
    using global::Microsoft.Xna.Framework.Audio;
    using RhythmDestruction_Windows.Source.Helper;
    using RhythmDestruction_Windows.Source.UI;
    using global::Microsoft.Xna.Framework.Graphics;

    class MedalsExpanded
    {
        /// <summary>
        /// Callback signature taking a row and a column. ConfirmPressed passes 0 and 0, not the
        /// current selection.
        /// </summary>
        public delegate void cb(int row, int col);

        public cb confirmPressCallback;

        /// <summary>
        /// state holds the target of the current or last animation, not whether the panel is
        /// visible. Expand flips it at the start, so STATE_CLOSED while expanding is true means the
        /// panel is collapsing.
        /// </summary>
        const int STATE_OPEN = 0;
        const int STATE_CLOSED = 1;

        /// <summary>
        /// Pixels added to or removed from curSize per frame; Initialize replaces this 3 with 10.
        /// </summary>
        int expandSpeed = 3;

        bool expanding = false;

        int state = STATE_CLOSED;

        /// <summary>
        /// Opacity shared by all panel sprites, stepped by 0.1 per frame in Update. It must pass 1
        /// before the panel starts to grow.
        /// </summary>
        float alpha = 0f;

        Vector2 expandedSize;

        Color color;

        Vector2 position;

        /// <summary>
        /// Current height of the stretched body between the top and bottom pieces, from 0 up to
        /// expandedSize.Y.
        /// </summary>
        int curSize;

        /// <summary>
        /// Selected cell. Its index in the achievement list is curRow * 4 + curCol.
        /// </summary>
        int curRow = 0;
        int curCol = 0;

        int numAchievements;

        static int NUM_ACHIEVEMENTS_PER_ROW = 4;
        static int SIZE_OF_MEDAL = 64;

        static int NUM_ROWS_TO_DISPLAY = 2;

        /// <summary>
        /// numRows is the last row index, not the row count; numCols is set to 4.
        /// </summary>
        int numRows = 0;
        int numCols = 0;

        /// <summary>
        /// Image indices returned by MediaManager. LoadContent fills them, and Draw uses them to
        /// index MediaManager.Instance.ContentList.
        /// </summary>
        int topBmp;
        int bottomBmp;
        int midBmp;

        int placeholderBmp;
        int highlightedBmp;

        int medalsBottomBmp;

        int scrollBarBGBmp;
        int scrollBarBmp;

        int lockedBmp;


        public Vector2 GetSize()
        {
            return expandedSize;
        }

        public void LoadContent()
        {
            topBmp = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\menuDropDown\\dropdownTop", 1, 410, 35, 1.0f);
            bottomBmp = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\menuDropDown\\dropdownBottom", 1, 410, 35, 1.0f);
            midBmp = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\menuDropDown\\dropdownBody", 1, 410, 12, 1.0f);

            placeholderBmp = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\medals\\placeholder", 1, 1, 1, 1.0f);
            highlightedBmp = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\medals\\highlighted", 1, 1, 1, 1.0f);

            medalsBottomBmp = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\medals\\bottom", 1, 410, 35, 1.0f);

            scrollBarBGBmp = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\medals\\scrollBarBg", 1, 410, 35, 1.0f);
            scrollBarBmp = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\medals\\scrollBar", 1, 410, 35, 1.0f);

            lockedBmp = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\medals\\locked", 1, 1, 1, 1.0f);
        }

        /// <summary>
        /// Moves the selection by one cell. It returns true only for an up move on row 0 or a down
        /// move on the last row, reporting that the move would leave the grid. Left and right stop
        /// at the edges and return false.
        /// </summary>
        public bool ChangeSelection(MenuManager.INPUT_ACTION input)
        {
            int index;

            if (input == MenuManager.INPUT_ACTION.UP)
            {
                if(curRow == 0)
                {
                    return true;
                }
                else
                {
                    curRow--;
                }
            }
            else if(input == MenuManager.INPUT_ACTION.DOWN)
            {
                // Rows run 0 to numRows inclusive, because numRows is one less than the count,
                // divided by four and rounded down.
                if(curRow == numRows)
                {
                    return true;
                }
                else
                {
                    curRow++;

                    // If the new row is the shorter last row, the column is pulled left to the
                    // last achievement. Example: with 10 achievements, going down from row 1,
                    // column 3 gives index 11, past 9, so curCol drops to 1.
                    index = curRow * NUM_ACHIEVEMENTS_PER_ROW + curCol;

                    if(index > numAchievements -1)
                    {
                        while (curRow * NUM_ACHIEVEMENTS_PER_ROW + curCol > numAchievements - 1)
                        {
                            curCol--;
                        }
                    }
                }
            }

            if(input == MenuManager.INPUT_ACTION.LEFT)
            {
                if(curCol ==0)
                {

                }
                else
                {
                    curCol--;
                }
            }
            else if(input == MenuManager.INPUT_ACTION.RIGHT)
            {
                if(curCol == numCols - 1)
                {

                }
                else
                {
                    curCol++;

                    // A move right past the last achievement on a partial row is undone, so the
                    // selection stays on an existing medal.
                    index = curRow * NUM_ACHIEVEMENTS_PER_ROW + curCol;

                    if(index > numAchievements -1)
                    {
                        curCol--;
                    }
                }
            }


            return false;
        }

        /// <summary>
        /// Sets the sizes, the start position and the callback, and derives the grid from the
        /// achievement count. Example: 10 achievements give numRows = (10 - 1) / 4 = 2, so rows 0
        /// to 2 exist. With 0 achievements, integer division also gives 0.
        /// </summary>
        public void Initialize(cb callback)
        {
            expandedSize = new Vector2(410, 150);
            expandSpeed = 10;
            expanding = false;
            // Starts fully transparent, matching alpha at 0.
            color = new Color(255, 255, 255, 0);
            position = new Vector2(693, 232 + Program.game.Res.MenuSpacing3D);
            curSize = 0;
            confirmPressCallback = callback;

            numAchievements = AchievementManager.Instance.GetNumAchievements();

            numRows = (numAchievements - 1) / NUM_ACHIEVEMENTS_PER_ROW;

            numCols = NUM_ACHIEVEMENTS_PER_ROW;
        }

        public void ConfirmPressed()
        {
            confirmPressCallback(0, 0);
        }

        public int GetState()
        {
            return state;
        }

        public bool GetExpandedOut()
        {
            if (expanding == false && state == STATE_OPEN)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Input is blocked while alpha is strictly between 0 and 1, which means a fade is running,
        /// or while the height animates.
        /// </summary>
        public bool GetIsInputDisabled()
        {
            if ((alpha > 0.0f) && (alpha < 1.0f) || expanding)
                return true;
            return false;
        }

        /// <summary>
        /// Flips the target state and starts the animation. While an animation is already running,
        /// it does nothing and returns false.
        /// </summary>
        public bool Expand()
        {
            if (expanding == false)
            {
                if (state == STATE_OPEN)
                {
                    state = STATE_CLOSED;
                }
                else
                {
                    state = STATE_OPEN;
                }

                expanding = true;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Opening first raises alpha, returning early each frame until alpha passes 1, and only
        /// then grows the panel. Closing shrinks the panel first and fades out afterwards in the
        /// non-expanding branch.
        /// </summary>
        public void Update()
        {
            if (expanding)
            {
                switch (state)
                {
                    case STATE_OPEN:

                            alpha += 0.1f;

                            if (alpha > 1.0f)
                            {
                                color = new Color(Color.White, alpha);
                                alpha = 1;
                            }

                            else
                            {
                                color = new Color(Color.White, alpha);
                                return;
                            }


                        // Each growth step of 10 moves the panel up by 10 / 2 = 5, so it grows
                        // around its middle. Opening from 0 to 150 takes 15 steps, and the last
                        // step's move is undone, giving a net rise of 70. Closing mirrors this
                        // with a net drop of 70, so the panel returns to its start.
                        curSize += expandSpeed;


                        position = new Vector2(position.X, position.Y - (expandSpeed / 2));

                        if (curSize >= expandedSize.Y)
                        {
                            // Undoes the shift made in the frame that reached full size.
                            position = new Vector2(position.X, position.Y + (expandSpeed / 2));

                            expanding = false;
                            curSize = (int)expandedSize.Y;
                        }

                        break;
                    case STATE_CLOSED:

                        curSize -= expandSpeed;


                        position = new Vector2(position.X, position.Y + (expandSpeed / 2));
                        if (curSize <= 0)
                        {
                            position = new Vector2(position.X, position.Y - (expandSpeed / 2));

                            expanding = false;
                            curSize = 0;
                        }

                        break;
                }
            }
            else
            {
                // After collapsing, alpha fades by 0.1 per frame. When it drops below 0, it is
                // clamped, and MenuManager.Instance.ResetMenuItemsPosition runs once per close.
                if (state == STATE_CLOSED)
                {
                    if (alpha > 0.0f)
                    {
                        alpha -= 0.1f;
                        if (alpha < 0.0f)
                        {
                            alpha = 0;
                            MenuManager.Instance.ResetMenuItemsPosition();
                        }
                        color = new Color(Color.White, alpha);
                    }
                }
                else
                {
                    // While the panel is fully open and idle, Enter is read here and triggers
                    // ConfirmPressed.
                    if (Input.KeyboardKeyJustPressed(Keys.Enter))
                    {
                        ConfirmPressed();
                    }
                }
            }
        }

        /// <summary>
        /// Draws the frame on every call, with the body stretched to curSize and both bottom pieces
        /// following it. The grid, scroll bar and text are drawn only when the panel is fully open.
        /// </summary>
        public void Draw()
        {
            Vector2 startPos = position + new Vector2(50, 20);

            Sprite spr = MediaManager.Instance.ContentList[topBmp].spriteContainer;
            spr.DrawWholeImage(Program.game.SpriteBatch, position, color);

            spr = MediaManager.Instance.ContentList[midBmp].spriteContainer;
            spr.DrawWholeImageToDestinationRect(Program.game.SpriteBatch, new Rectangle((int)position.X, (int)position.Y + 35, 410, curSize), color);

            spr = MediaManager.Instance.ContentList[bottomBmp].spriteContainer;
            spr.DrawWholeImage(Program.game.SpriteBatch, new Vector2(position.X, position.Y + curSize + 35), color);

            spr = MediaManager.Instance.ContentList[medalsBottomBmp].spriteContainer;
            spr.DrawWholeImage(Program.game.SpriteBatch, new Vector2(position.X, position.Y + curSize + 19), color);

            // x is the inset of the scroll bar from the panel's right edge.
            int x = 30;
            int y = x + 15;

            if (expanding == false && state == STATE_OPEN)
            {
                spr = MediaManager.Instance.ContentList[scrollBarBGBmp].spriteContainer;
                spr.DrawWholeImage(Program.game.SpriteBatch, new Vector2((position.X + expandedSize.X) - x, startPos.Y - 4), color);

                int tempRow = 0;
                int tempCol = 0;

                int spacingY = 16;
                int spacingX = 16;

                // Defaults to the last achievement, so if no drawn cell matches the selection, the
                // details shown are for the final one. It is -1 only when there are no
                // achievements.
                int curAchievement = numAchievements-1;

                int rowsDisplayed = 0;

                // Display starts one row above the selection, or at row 0, so the selected row is
                // the lower of the two visible rows except at the top. Example: curRow 2 shows
                // rows 1 and 2, starting from index 4.
                int topDisplayedRow = curRow - 1 < 0 ? 0 : curRow - 1;

                int startDisplayIndex = topDisplayedRow * NUM_ACHIEVEMENTS_PER_ROW;

                int topCurRow = topDisplayedRow;

                int count = startDisplayIndex;

                // Draws medals from startDisplayIndex until two full rows are done or the list
                // ends. Each cell sits 80 pixels (64 plus 16) from its neighbour in both
                // directions.
                for (; count < numAchievements; count++)
                {
                    Achievement achievement = AchievementManager.Instance.GetAchievement(count);

                    Vector2 pos = new Vector2(startPos.X + ((SIZE_OF_MEDAL + spacingX) * tempCol), startPos.Y + ((SIZE_OF_MEDAL + spacingY) * tempRow));

                    spr = MediaManager.Instance.ContentList[placeholderBmp].spriteContainer;

                    // A locked medal draws the placeholder at half opacity, with the lock icon
                    // over it.
                    if (achievement.unlocked == false)
                    {
                        spr.DrawWholeImage(Program.game.SpriteBatch, pos, new Color(color, 0.5f));

                        Sprite s = MediaManager.Instance.ContentList[lockedBmp].spriteContainer;
                        s.DrawWholeImage(Program.game.SpriteBatch, pos + new Vector2(25, 63), color);
                    }
                    else
                    {
                        spr.DrawWholeImage(Program.game.SpriteBatch, pos, color);
                    }

                    // tempRow counts from the first displayed row, so adding topCurRow turns it
                    // back into a real row before it is compared with curRow.
                    if (curRow == tempRow + topCurRow && curCol == tempCol)
                    {
                        Sprite spr3 = MediaManager.Instance.ContentList[highlightedBmp].spriteContainer;
                        spr3.DrawWholeImage(Program.game.SpriteBatch, new Vector2(pos.X - 1, pos.Y - 1), color);

                        curAchievement = count;
                    }

                    // Draws the achievement's list index in the top-left corner of its cell.
                    TextDrawer.DrawText(Program.game.SpriteBatch, Font.HudFont, count.ToString(), new Rectangle((int)pos.X, (int)pos.Y, 20, 20), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, new Color(27, 84, 135));

                    tempCol++;

                    if (tempCol >= NUM_ACHIEVEMENTS_PER_ROW)
                    {
                        tempCol = 0;

                        tempRow++;

                        rowsDisplayed++;

                        if (NUM_ROWS_TO_DISPLAY == rowsDisplayed)
                        {
                            break;
                        }
                    }
                }

                float offsetY = (int)(startPos.Y)+5;//offset half bar
                float scrollBarHeight = 86.0f;

                // The thumb offset is the selected row as a fraction of the last row index,
                // guarded against division by zero when there is only one row. Example: curRow 1
                // of numRows 2 places the thumb 43 pixels down the 86-pixel track.
                float normVal = numRows == 0 ? 0f : (float)curRow / numRows;

                float curHeight = normVal * scrollBarHeight;

                spr = MediaManager.Instance.ContentList[scrollBarBmp].spriteContainer;
                spr.DrawWholeImage(Program.game.SpriteBatch, new Vector2((position.X + expandedSize.X) - x, offsetY + curHeight), color);


                // The name and the description are each drawn twice, the first copy shifted by a
                // pixel in a darker colour. Both sit below the grid, at expandedSize.Y under the
                // panel's position.
                if(curAchievement != -1)
                {
                    Achievement currAchievement = AchievementManager.Instance.GetAchievement(curAchievement);

                    int tempSpacingY = 30;

                    //dropshadow
                    TextDrawer.DrawText(Program.game.SpriteBatch, Font.HudFont, currAchievement.name, new Rectangle((int)position.X + 1, (int)position.Y + (int)expandedSize.Y + tempSpacingY, (int)expandedSize.X, 20), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, new Color(27, 84, 135));

                    TextDrawer.DrawText(Program.game.SpriteBatch, Font.HudFont, currAchievement.name, new Rectangle((int)position.X, (int)position.Y + (int)expandedSize.Y + tempSpacingY -1, (int)expandedSize.X, 20), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, new Color(36, 112, 180));

                    TextDrawer.DrawText(Program.game.SpriteBatch, Font.HudFont, currAchievement.description, new Rectangle((int)position.X + 1, (int)position.Y + (int)expandedSize.Y + tempSpacingY+19, (int)expandedSize.X, 20), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, new Color(37, 112, 176));

                    TextDrawer.DrawText(Program.game.SpriteBatch, Font.HudFont, currAchievement.description, new Rectangle((int)position.X, (int)position.Y + (int)expandedSize.Y + tempSpacingY + 19-1, (int)expandedSize.X, 20), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, new Color(56, 168, 255));
                }
            }
        }
    }
}
