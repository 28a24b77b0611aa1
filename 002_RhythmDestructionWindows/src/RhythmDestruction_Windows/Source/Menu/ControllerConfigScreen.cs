/*
 * A menu screen for choosing the input device. Selection 0 sets the keyboard, selection 1 sets the
 * gamepad, and any selection returns to the previous menu. Drawing renders the base screen first,
 * then a yellow "Select Controller" heading.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.UI;
using System.Collections.Generic;


namespace RhythmDestruction_Windows.Source.Menu
{
    class ControllerConfigScreen : MenuScreen
    {
        private static int MENU_ITEM_X = 742;
        private static int MENU_ITEM_Y = 250;
        private static int MENU_ITEM_STEP = 45;

        private int keyboardIndex;
        private int gamepadIndex;

        public ControllerConfigScreen(int bgIndex) : base()
        {
            spriteIdx = bgIndex;
            menuItems = new List<MenuItem>();
            curSelection = 0;
            
            previousMenuID = MenuManager.INVALID_MENU_ID;
        }

        #region Interface Methods

        public override void Initialize()
        {
        }

        public override int GetCurrentSelection()
        {
            return curSelection;
        }


        /// <summary>
        /// Any selection other than 0 or 1 leaves the controller unchanged but still goes back.
        /// </summary>
        public override void OnSelection()
        {
            if (curSelection == 0 )
            {
                GameEngine.Instance.SetController(GameEngine.KEYBOARD);
            }
            else if (curSelection == 1 )
            {
                GameEngine.Instance.SetController(GameEngine.GAMEPAD);
            }

            MenuManager.Instance.GoToScreenId(GetPreviousMenu());
        }

        public override void Draw(SpriteBatch sb)
        {
            base.Draw(sb);

            // The heading box sits 110 pixels right of the item column, at (852, 250), and is 200
            // by 200.
            Rectangle messageTextArea = new Rectangle(MENU_ITEM_X + 110, MENU_ITEM_Y, 200, 200);
            TextDrawer.DrawText(sb, Font.MediumFont, "Select Controller", messageTextArea, TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.Yellow);
        }


        #endregion
    }
}
