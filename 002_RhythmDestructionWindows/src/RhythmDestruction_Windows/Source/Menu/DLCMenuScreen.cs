/*
 * Menu screen that draws the DLC background image and its menuItems list, highlighting the entry
 * at curSelection; OnSelection takes no action.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;

namespace RhythmDestruction_Windows.Source.Menu
{
    class DLCMenuScreen : MenuScreen
    {
        public DLCMenuScreen()
        {
            menuItems = new List<MenuItem>();

            curSelection = 0;
            // The back target is the main menu, unlike DLCDownloader, which uses the invalid id.
            previousMenuID = (int)MenuManager.SCREEN_IDS.MAIN_MENU_SCREEN_ID;
        }

        public override void Initialize()
        {
            // Loads the same background as DLCDownloader; the returned value is the index later
            // used to look the image up in MediaManager.ContentList.
            spriteIdx = Graphics.MediaManager.Instance.LoadImage(
                    RhythmDestruction_Windows.Source.Engine.GameEngine.Instance.getContentManager(), "MenuItems\\dlc\\dlcBG", 1, 550, 400, 1f);
        }

        public override void OnScreenLoad()
        {
        }

        public override int GetCurrentSelection()
        {
            return curSelection;
        }

        public override bool ScrollUp()
        {
            if (curSelection > 0)
            {
                curSelection--;
                return true;
            }

            return false;
        }

        public override bool ScrollDown()
        {
            // The upper bound comes from GetMaxSelections, so the selection stays between 0 and
            // that count minus one.
            if (curSelection < GetMaxSelections() - 1)
            {
                curSelection++;
                return true;
            }
            return false;
        }

        public override void Update()
        {
            base.Update();
        }

        public override void OnSelection()
        {

        }

        public override void Draw(SpriteBatch sb)
        {
            Sprite bgSprite = Graphics.MediaManager.Instance.ContentList[spriteIdx].spriteContainer;
            // Centred: the top-left corner sits 250 pixels left of and 200 pixels above the screen
            // centre.
            bgSprite.Draw(sb, new Vector2(Program.game.Res.ScreenWidth / 2 - 250, Program.game.Res.ScreenHeight / 2 - 200), Color.White, 0.0f, Vector2.Zero, 1f);

            for (int i = 0; i < menuItems.Count; i++)
            {
                bool isCurrentlySelected = (curSelection == i);

                menuItems[i].Draw(sb, isCurrentlySelected);

                Color c = Color.White;

                if (isCurrentlySelected)
                    c = Color.Blue;
            }
        }
    }
}
