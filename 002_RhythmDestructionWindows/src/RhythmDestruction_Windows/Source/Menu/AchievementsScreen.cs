/*
 * A menu screen that lays out one medal menu item per achievement in a grid and lets the player
 * move a highlight through it. OnScreenLoad builds the grid from AchievementManager's count, the
 * scroll methods move curSelection by one item or by a whole row, and Draw shows the highlighted
 * achievement's name and description above a labelled medal grid. Item positions in menuItems
 * match list positions in AchievementManager, so Draw relies on OnScreenLoad having run against
 * the current list.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.UI;
using RhythmDestruction_Windows.Source.Engine;


namespace RhythmDestruction_Windows.Source.Menu
{
    class AchievementsScreen : MenuScreen
    {
        int medalImageIndex;
        /// <summary>
        /// Grid width; the scroll-up and scroll-down methods step by this amount.
        /// </summary>
        int numMedalsPerRow = 4;

        public AchievementsScreen(int bgIndex)
        {
            this.spriteIdx = bgIndex;
            this.menuItems = new System.Collections.Generic.List<MenuItem>();
            curSelection = 0;
            this.previousMenuID = MenuManager.INVALID_MENU_ID;

        }

        public override void Initialize()
        {

        }

        public override void OnScreenLoad()
        {
            // Rebuilt on each load, so the grid follows the current achievement count.
            menuItems = new System.Collections.Generic.List<MenuItem>();
            //foreach medal, create menu item
            int MEDALXSPACING = 140;
            int MEDALYSPACING = 85;
            int MEDALSTARTX = 450;
            int MEDALSTARTY = 325;
            int curIndex = 0;
            int curMedalX = 0;
            int curMedalY = 0;
            while (curIndex < AchievementManager.Instance.GetNumAchievements())
            {
                // Position is start plus column and row spacing; for example index 5 is column 1,
                // row 1, giving (590, 410).
                MenuItem item = new MenuItem(new Vector2(MEDALSTARTX + (curMedalX * MEDALXSPACING), MEDALSTARTY + (curMedalY * MEDALYSPACING)), medalImageIndex, -1, MenuManager.INVALID_MENU_ID);
                item.HideBorder();
                menuItems.Add(item);
                curIndex++;
                curMedalX++;
                // Wraps to a new row after four medals.
                if (curMedalX > numMedalsPerRow - 1)
                {
                    curMedalX = 0;
                    curMedalY++;
                }
            }
        }

        public override int GetCurrentSelection()
        {
            return curSelection;
        }

        public override bool ScrollLeft()
        {
            if (curSelection > 0)
            {
                curSelection--;

                return true;
            }
            return false;
        }

        public override bool ScrollRight()
        {
            if (curSelection < GetMaxSelections() - 1)
            {
                curSelection++;
                return true;
            }
            return false;
        }

        public override bool ScrollUp()
        {
            // Moves up one row only if that row exists; from index 2 the result would be -2, so
            // nothing changes.
            if (curSelection - numMedalsPerRow >= 0)
            {
                curSelection -= numMedalsPerRow;
                return true;
            }
            else
            {
                return false;
            }
        }

        public override bool ScrollDown()
        {
            // Moves down one row only if an item is there; with 10 items, index 6 would land on
            // 10, so it returns false.
            if (curSelection + numMedalsPerRow < this.GetMaxSelections())
            {
                curSelection += numMedalsPerRow;
                return true;
            }
            else
            {
                return false;
            }
        }

        public override void OnSelection()
        {

        }

        public override void Draw(SpriteBatch sb)
        {
            /**
             * Draw background image
             */
            Sprite spriteContainer = MediaManager.Instance.ContentList[spriteIdx].spriteContainer;
            spriteContainer.DrawMenuBackground(sb);

            /**
             * Draw name of medal currently highlighted
             */
            TextDrawer.DrawText(sb, Font.MediumFont, AchievementManager.Instance.GetAchievement(curSelection).name, new Rectangle(710, 240, 0, 0), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Color.Red);
            TextDrawer.DrawText(sb, Font.SmallFont, AchievementManager.Instance.GetAchievement(curSelection).description, new Rectangle(710, 290, 0, 0), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Color.White);

            /**
             * Draw achievements
             * 
             */
            for (int index = 0; index < menuItems.Count; index++)
            {
                bool isHighlighted = curSelection == index ? true : false;
                menuItems[index].Draw(sb, isHighlighted);

                Color textColor = Color.White;
                if (isHighlighted) textColor = Color.Blue;

                // Label goes 50 right and 65 below the item's position, centred on that point
                // because the rectangle has zero size.
                TextDrawer.DrawText(sb, Font.VerySmallFont, AchievementManager.Instance.GetAchievement(index).name, new Rectangle((int)menuItems[index].GetPosition().X + 50, (int)menuItems[index].GetPosition().Y + 65, 0, 0), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, textColor);
            }
        }

    }
}
