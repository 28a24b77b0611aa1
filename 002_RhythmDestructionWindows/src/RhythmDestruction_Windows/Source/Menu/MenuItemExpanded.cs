/*
 * Draws and drives a drop-down panel with up to a few image tabs, each holding a list of
 * description/label option rows. Initialize must run before AddMenuTab, and LoadContent must run
 * before Draw. Expand toggles between closed and expanded and starts an animation that Update
 * plays each frame. Opening fades the panel in and then grows the body height around its centre;
 * closing shrinks it and then fades out. While the panel is fully open, Update and ChangeSelection
 * move the tab and row selection, and Enter/A passes the current tab and row to the callback.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using RhythmDestruction_Windows.Source.Graphics;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.UI;
using RhythmDestruction_Windows.Source.Engine;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Helper;

namespace RhythmDestruction_Windows.Source.Menu
{
    public class MenuItemExpanded
    {
        /// <summary>
        /// Body growth per frame in pixels before speed scaling; Initialize replaces this default
        /// with 10.
        /// </summary>
        float expandSpeed = 3;
        bool expanding = false;

        /// <summary>
        /// Holds a MenuItemCategory.TabState value as an int; it is the target of the current
        /// animation, not proof that the animation has finished.
        /// </summary>
        int state = (int)MenuItemCategory.TabState.CLOSED;//expanded or normal
        /// <summary>
        /// Opacity from 0 to 1 applied through color to every part of the panel.
        /// </summary>
        float alpha = 0;
        int curTab = 0;
        int curSelection = 0;
        public List<menuTab> menuTabs;

        Vector2 expandedSize;
        Color color;
        Vector2 position;

        /// <summary>
        /// Current body height in pixels, between 0 and expandedSize.Y.
        /// </summary>
        float curSize = 0;

        int topBmp;
        int bottomBmp;
        int midBmp;
        int highlightBarBmp;

        /// <summary>
        /// Called with the current tab index and row index when confirm is pressed.
        /// </summary>
        public delegate void cb(int tab,int option);
        public cb confirmPressCallback;

        public class menuOption
        {
            public string description;
            public string option;
        }
        public class menuTab
        {
            public Rectangle rect;
            public int bmpIndex;
            public int bmpHighlightIndex;
            public List<menuOption> options;
        }

        public Vector2 GetSize()
        {
            return expandedSize;
        }

        public int GetSelectionIndex()
        {
            return curSelection;
        }

        public void LoadContent()
        {
            topBmp = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\menuDropDown\\dropdownTop", 1, 410, 35, 1.0f);
            bottomBmp = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\menuDropDown\\dropdownBottom", 1, 410, 35, 1.0f);
            midBmp= MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\menuDropDown\\dropdownBody", 1, 410,12, 1.0f);
            highlightBarBmp= MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\menuDropDown\\optionSelection", 1, 345, 9, 1.0f);
        }

        /// <summary>
        /// Replaces the right-hand label of the selected row in the current tab, for example after
        /// the caller has changed that option's value.
        /// </summary>
        public void RefreshCurrentOption(string txt)
        {
            menuTabs[curTab].options[curSelection].option = txt;
        }

        /// <summary>
        /// Returns true only when the index is below the row count of the current tab and differs
        /// from the current row.
        /// </summary>
        public bool SetSelection(int index)
        {
            if (index < menuTabs[curTab].options.Count)
            {
                if (curSelection != index)
                {
                    curSelection = index;
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns true when UP is pressed on the first row or DOWN on the last, telling the caller
        /// the cursor has left the list; in those cases the row does not change. LEFT and RIGHT
        /// switch tabs within range and reset the row to 0.
        /// </summary>
        public bool ChangeSelection(MenuManager.INPUT_ACTION input)
        {
            switch (input)
            {
                case MenuManager.INPUT_ACTION.UP:
                    if (curSelection == 0)
                    {
                        return true;
                    }
                    curSelection--;
                    break;
                case MenuManager.INPUT_ACTION.DOWN:
                    if (curSelection == menuTabs[curTab].options.Count - 1)
                    {
                        return true;
                    }
                    curSelection++;
                    break;
            }

            switch (input)
            {
                case MenuManager.INPUT_ACTION.LEFT:
                    if (curTab > 0)
                    {
                        curSelection = 0;
                        curTab--;
                    }
                    break;
                case MenuManager.INPUT_ACTION.RIGHT:
                    if (curTab < menuTabs.Count - 1)
                    {
                        curSelection = 0;
                        curTab++;
                    }

                    break;
            }
            return false;
        }

        /// <summary>
        /// Sets the fixed open size and screen position and starts fully transparent with no tabs;
        /// an earlier tab list is replaced.
        /// </summary>
        public void Initialize(cb callback)
        {
            expandedSize = new Vector2(398, 180);
            expandSpeed = 10;
            expanding = false;

            color = new Color(255, 255, 255, 0);

            // The vertical start depends on the current resolution's menu spacing.
            position = new Vector2(673, 360+Program.game.Res.MenuSpacing3D);

            menuTabs = new List<menuTab>();

            curSize = 0;

            confirmPressCallback = callback;
        }

        public void ConfirmPressed()
        {
            confirmPressCallback(curTab, curSelection);
        }

        public string GetOptionDescription(int tab,int option)
        {
            return menuTabs[tab].options[option].description;
        }
        public string GetOptionLabel(int tab, int option)
        {
            return menuTabs[tab].options[option].option;
        }

        public void AddMenuTab(Rectangle rect,int tabImageIndex,int tabImageHighlightIndex)
        {
            menuTab tab = new menuTab();
            tab.rect = rect;
            tab.bmpIndex=tabImageIndex;
            tab.bmpHighlightIndex = tabImageHighlightIndex;
            tab.options = new List<menuOption>();

            menuTabs.Add(tab);
        }

        public void AddTabOption(int tabIndex, string description,string option)
        {
            menuOption opt = new menuOption();
            opt.description = description;
            opt.option = option;
            menuTabs[tabIndex].options.Add(opt);
        }

        public int GetState()
        {
            return state;
        }

        public bool GetExpandedOut()
        {
            return expanding==false && state==(int)MenuItemCategory.TabState.EXPANDED;
        }

        /// <summary>
        /// Ignored (returns false) while an animation is running; otherwise flips the target state
        /// and starts animating toward it.
        /// </summary>
        public bool Expand()
        {
            if (expanding == false)
            {
                if (state == (int)MenuItemCategory.TabState.CLOSED)
                {
                    state = (int)MenuItemCategory.TabState.EXPANDED;
                }
                else
                {
                    state = (int)MenuItemCategory.TabState.CLOSED;
                }
                expanding = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the open/close animation, then the closing fade, then, while open and idle, tab
        /// clicks and confirm/back keys.
        /// </summary>
        public void Update()
        {
            if (expanding)
            {

                float oldCurSize;
                switch (state)
                {
                    case (int)MenuItemCategory.TabState.EXPANDED:
                        // Opening fades in first; returning early means the body does not grow
                        // until alpha has passed 1.
                        alpha+=(0.1f * GameEngine.GetSpeedOffset());
                        if (alpha > 1)
                        {
                            color = new Color(Color.White, alpha);
                            alpha = 1;
                        }
                        else
                        {
                            color = new Color(Color.White, alpha);
                            return;
                        }

                        oldCurSize = curSize;
                        // The body grows each frame and the panel moves up by half the growth, so
                        // it expands around its centre. With speed 10 and offset 1 it reaches 180
                        // in 18 steps of 5 pixels upward; the final step's move is undone, for a
                        // net rise of 85.
                        curSize += expandSpeed * GameEngine.GetSpeedOffset();
                        position = new Vector2(position.X, position.Y - (curSize-oldCurSize)/2);
                        if (curSize >=expandedSize.Y)
                        {
                            position = new Vector2(position.X, position.Y + (curSize - oldCurSize) / 2);
                            expanding = false;
                            curSize = (int)expandedSize.Y;
                        }
                        break;
                    case (int)MenuItemCategory.TabState.CLOSED:
                        oldCurSize = curSize;

                        // Shrinking moves the panel down by half of each step, mirroring the
                        // opening animation.
                        curSize -= expandSpeed * GameEngine.GetSpeedOffset();
                        position = new Vector2(position.X, position.Y +(oldCurSize-curSize)/2);
                        if (curSize <= 0)
                        {
                            position = new Vector2(position.X, position.Y - (oldCurSize - curSize) / 2);
                            expanding = false;
                            curSize = 0;
                        }
                        break;
                }
            }
            else
            {
                if (state == (int)MenuItemCategory.TabState.CLOSED)
                {
                    // After the shrink has finished, the panel fades out; on reaching 0 the other
                    // menu items are moved back into place.
                    if (alpha > 0)
                    {
                       
                        alpha -=(0.1f * GameEngine.GetSpeedOffset());
                        if (alpha < 0)
                        {
                            alpha = 0;

                            //reset the label positions
                            MenuManager.Instance.ResetMenuItemsPosition();
                        }
                        color = new Color(Color.White, alpha);
                    }
                }
                else
                {
                    // Hit-tests each tab against fixed per-index x offsets and widths at screen
                    // row 294, taking the first tab hit. Switching to a different tab resets the
                    // row to 0.
                    for (int i = 0; i < menuTabs.Count; i++)
                    {
                        if (Game1.MOUSE_LEFT_JUST_CLICKED)
                        {
                            int[] offset = { 0,78,120,190}; 
                            int[] width = { 75, 55,70,70 };
                            Rectangle btnRect = new Rectangle((int)position.X + 70 + offset[i], 294, width[i], 31);
                            Vector2 delta = Vector2.Zero;
                            // The mouse position is shifted down 8 pixels in 16:10 mode and 23 in
                            // 4:3 mode before testing.
                            switch(Program.game.Res.Mode)
                            {
                                case ScreenMode.Res16x10:
                                    delta = new Vector2(0, 8);
                                    break;
                                case ScreenMode.Res4x3:
                                    delta = new Vector2(0, 23);
                                    break;
                            }
                            if (SimpleCollision.Instance.PointInRect(Game1.mousePosition + delta, btnRect))
                            {
                                if (curTab != i) curSelection = 0;
                                curTab = i;
                                break;
                            }
                        }
                    }

                    // Back sets the state to closed without setting expanding, so there is no
                    // shrink animation: the idle branch fades alpha out while curSize stays where
                    // it is.
                    if (Input.KeyboardKeyJustPressed(Keys.Escape) || Input.GamePadBJustPressed)
                    {
                        state = (int)MenuItemCategory.TabState.CLOSED;
                    }
                    else if (Input.KeyboardKeyJustPressed(Keys.Enter) || Input.GamePadAJustPressed)
                    {
                        ConfirmPressed();
                    }
                }
            }
        }


        /// <summary>
        /// Input should be ignored while fading in or out or while the body size is animating.
        /// </summary>
        public bool GetIsInputDisabled()
        {
            return (alpha > 0 && alpha < 1) || expanding;
        }
        /// <summary>
        /// Draws the top cap at the panel position, a body stretched to curSize starting 42 pixels
        /// lower, and the bottom cap below the body.
        /// </summary>
        public void Draw()
        {
            Sprite sprite = MediaManager.Instance.ContentList[topBmp].spriteContainer;
            sprite.DrawWholeImage(Program.game.SpriteBatch, position, color);

            sprite = MediaManager.Instance.ContentList[midBmp].spriteContainer;
            sprite.DrawWholeImageToDestinationRect(Program.game.SpriteBatch, new Rectangle((int)position.X+3, (int)position.Y + 8+17+17, 398, (int)curSize),color);

            sprite = MediaManager.Instance.ContentList[bottomBmp].spriteContainer;
            sprite.DrawWholeImage(Program.game.SpriteBatch, new Vector2(position.X, position.Y + curSize + 40), color);

            int tabBaseOffset = 30;
            int padOffset = tabBaseOffset + 15;
            // Tabs sit 92 pixels apart starting 30 pixels in; the current tab uses its highlight
            // image.
            for (int i = 0; i < menuTabs.Count; i++)
            {
                int index = menuTabs[i].bmpIndex;
                if (curTab == i)
                {
                    index = menuTabs[i].bmpHighlightIndex;
                }
                Sprite tabSprite = MediaManager.Instance.ContentList[index].spriteContainer;
                tabSprite.DrawWholeImage(Program.game.SpriteBatch, new Vector2(position.X + tabBaseOffset + (92 * i), position.Y + 15), color);

            }

            // Rows appear only after opening has finished. Each row is 21 pixels high; for
            // example, row 2 puts the half-transparent bar at y+81 and its text at y+82.
            if (!expanding && state == (int)MenuItemCategory.TabState.EXPANDED)
            {
                sprite = MediaManager.Instance.ContentList[highlightBarBmp].spriteContainer;
                sprite.DrawWholeImage(Program.game.SpriteBatch, new Vector2(position.X + padOffset - 18, position.Y + 39 + (curSelection * 21)), new Color(Color.White, 0.5f));


                for (int i = 0; i < menuTabs[curTab].options.Count; i++)
                {
                    // Both strings start at the same x: the description is left-aligned in a
                    // 300-pixel box, and the label is right-aligned in a 320-pixel box, so the
                    // label ends 20 pixels further right.
                    TextDrawer.DrawText(Program.game.SpriteBatch, Font.HudFont, menuTabs[curTab].options[i].description, new Rectangle((int)position.X + padOffset, (int)position.Y + 40 + (i * 21), 300, 40), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);
                    TextDrawer.DrawText(Program.game.SpriteBatch, Font.HudFont, menuTabs[curTab].options[i].option, new Rectangle((int)position.X + padOffset, (int)position.Y + 40 + (i * 21), 320, 40), TextHorizontalAlignment.Right, TextVerticalAlignment.Top, Color.White);
                }
            }
        }
    }
}
