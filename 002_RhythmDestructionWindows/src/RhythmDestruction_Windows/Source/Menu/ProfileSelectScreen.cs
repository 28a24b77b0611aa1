/*
 * Profile picker menu. Initialize builds one row per stored profile plus a final row for creating
 * a new one, OnSelection makes a chosen profile current and opens the main menu, and Draw renders
 * the rows with an arrow beside the selection. Each row's index equals its profile's index, so any
 * index at or past GetNumProfiles is the create row. While creatingNewProfileInProgress is set,
 * GetCurrentSelection reports no selection and the create row shows the name being typed.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.UI;

namespace RhythmDestruction_Windows.Source.Menu
{
    class ProfileSelectScreen : MenuScreen
    {
        private bool creatingNewProfileInProgress;
        private bool prepareToCreateNewProfile;

        private string profileNameInCreation;

        /// <summary>
        /// Static, so the screen width is read once, when the type is first used; Program.game must
        /// already exist at that point.
        /// </summary>
        private static int MENU_ITEM_X = Program.game.Res.ScreenWidth / 2;
        private static int MENU_ITEM_Y = 330;
        private static int MENU_ITEM_STEP = 45;

        public ProfileSelectScreen(int bgIndex)
        {
            spriteIdx = bgIndex;

            profileNameInCreation = "";
            creatingNewProfileInProgress = false;
            prepareToCreateNewProfile = false;

            menuItems = new List<MenuItem>();
            curSelection = 0;

            previousMenuID = MenuManager.INVALID_MENU_ID;
        }

        /// <summary>
        /// Rebuilds the rows from the current profile count on every call, so profiles added since
        /// the last call get their own rows; curSelection is left as it was.
        /// </summary>
        public override void Initialize()
        {
            profileNameInCreation = "";
            creatingNewProfileInProgress = false;
            prepareToCreateNewProfile = false;
            menuItems = new List<MenuItem>();

            // One row for each profile, then the create row.
            for (int i = 0; i <= ProfileManager.Instance.GetNumProfiles(); i++)
            {
                AddMenuItem(new Vector2(MENU_ITEM_X, MENU_ITEM_Y + i * MENU_ITEM_STEP), -1, -1, MenuManager.INVALID_MENU_ID);
            }
        }

        public override void Update()
        {
        }

        public override int GetCurrentSelection()
        {
            if (creatingNewProfileInProgress)
                return MenuManager.INVALID_MENU_ID;
            else
                return curSelection;
        }

        public override void OnSelection()
        {
            // Rows before the profile count are profiles; the last row only sets a flag and does
            // not create a profile itself.
            if (curSelection < ProfileManager.Instance.GetNumProfiles())
            {
                ProfileManager.Instance.SetCurrentProfile(curSelection);
                MenuManager.Instance.GoToScreenId((int)MenuManager.SCREEN_IDS.MAIN_MENU_SCREEN_ID);
            }
            else
            {
                //only allow creation of a new profile by pressing create new profile button
                prepareToCreateNewProfile = true;
            }
        }

        public override void Draw(SpriteBatch sb)
        {
            Sprite background = MediaManager.Instance.ContentList[spriteIdx].spriteContainer;
            background.DrawMenuBackground(sb);

            Rectangle pos = new Rectangle(MENU_ITEM_X, MENU_ITEM_Y - 50, 200, 200);
            TextDrawer.DrawText(sb, Font.MediumFont, "Profiles", pos, TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.Yellow);

            for (int i = 0; i < menuItems.Count; i++)
            {
                Vector2 position = menuItems[i].GetPosition();

                if (curSelection == i)
                {
                    Sprite arrow = MediaManager.Instance.ContentList[MenuManager.ArrowImageIndex].spriteContainer;
                    // The arrow is drawn 75 pixels left of and 16 pixels above the row's text
                    // position.
                    arrow.DrawWholeImage(sb, new Vector2(position.X - 75, position.Y - 16));
                }

                pos = new Rectangle((int)position.X, (int)position.Y, 200, 200);
                // Any index past the last profile is the create row.
                if (i >= ProfileManager.Instance.GetNumProfiles())
                {
                    if (creatingNewProfileInProgress)
                    {
                        TextDrawer.DrawText(sb, Font.MediumFont, profileNameInCreation, pos, TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);
                    }
                    else
                    {
                        TextDrawer.DrawText(sb, Font.MediumFont, "[Create A New Profile]", pos, TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);
                    }
                }
                else
                {
                    TextDrawer.DrawText(sb, Font.MediumFont, ProfileManager.Instance.GetProfile(i).name, pos, TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Color.White);
                }
            }
        }
    }
}
