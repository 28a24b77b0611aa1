/*
 * Options panel for challenge defaults: goal type, who may send challenges, and a search radius.
 * OnScreenLoad copies the current ChallengeScreen static defaults into private working fields and
 * builds the radius input box, and LoadContent loads the background and the two buttons; both must
 * run before Update or Draw. Update edits only the working copies, from gamepad buttons, mouse
 * clicks on option rows and typed radius text. On save it writes them back to ChallengeScreen,
 * writes the game config and posts the receive type to the web server. Draw highlights the rows of
 * the current working selections.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Net;
using RhythmDestruction_Windows.Source.UI;
using RhythmDestruction_Windows.Source.Engine;


namespace RhythmDestruction_Windows.Source.Menu
{
    public class OptionsTab
    {
        public int bgIndex;
        private SelectableButton saveButton;
        private SelectableButton defaultButton;

        private InputBox searchRadius;

        /// <summary>
        /// Working copies; edits here reach ChallengeScreen only when Save or Start is pressed.
        /// </summary>
        private ChallengeGoalType defaultGoalType;
        private ChallengeReceiveType defaultReceiveType;
        private int defaultSearchRadius;

        public void OnScreenLoad()
        {
            defaultGoalType = ChallengeScreen.defaultGoalType;
            defaultReceiveType = ChallengeScreen.defaultReceiveType;
            defaultSearchRadius = ChallengeScreen.defaultSearchRadius;

            searchRadius = new InputBox();
            searchRadius.allowMultiline = false;
            searchRadius.fnt = Font.VerySmallFont;
            searchRadius.hasFocus = false;
            searchRadius.text = defaultSearchRadius.ToString();
            searchRadius.position = new Vector2(646, 299);
            searchRadius.width = 25;
            searchRadius.numbersOnly = true;
            searchRadius.SIZEOFTEXT = 2;
        }

        public void LoadContent()
        {
            bgIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\challengeScreen\\Options\\optionsBG", 1, 1, 1, 1.0f);
            saveButton = new SelectableButton(new Vector2(512, 535), 309, 45);
            saveButton.LoadContent("MenuItems\\challengeScreen\\Options\\saveChanges", "MenuItems\\challengeScreen\\Options\\saveChangesHilight");
            defaultButton = new SelectableButton(new Vector2(512, 589), 309, 45);
            defaultButton.LoadContent("MenuItems\\challengeScreen\\Options\\defaults", "MenuItems\\challengeScreen\\Options\\defaultsHilight");
        }

        public void Update()
        {
            // The else-if chain handles only one of A, X and Y per frame, checked in that order.
            if (GameEngine.Instance.IsAPressed(true))
            {
                // A steps to the next goal type and wraps to POINTS when it reaches
                // NUM_CHALLENGE_TYPES.
                defaultGoalType = (ChallengeGoalType)((int)defaultGoalType + 1);
                if (defaultGoalType >= ChallengeGoalType.NUM_CHALLENGE_TYPES)
                {
                    defaultGoalType = ChallengeGoalType.POINTS;
                }
            }
            else if (GameEngine.Instance.IsXPressed(true))
            {
                // X raises the radius by one and wraps past 20 to 0, so 7 becomes 8 and 20 becomes
                // 0; text that does not parse, such as an empty box, is left unchanged.
                int temp = -1;

                if (int.TryParse(searchRadius.text, out temp))
                {
                    if (temp + 1 > 20)
                    {
                        searchRadius.text = "0";
                    }
                    else
                    {
                        searchRadius.text = (temp + 1).ToString();
                    }
                }
            }
            else if (GameEngine.Instance.IsYPressed(true))
            {
                // Y steps to the next receive type and wraps to ANYONE at NUM_RECEIVE_TYPES.
                defaultReceiveType = (ChallengeReceiveType)((int)defaultReceiveType + 1);
                if (defaultReceiveType >= ChallengeReceiveType.NUM_RECEIVE_TYPES)
                {
                    defaultReceiveType = ChallengeReceiveType.ANYONE;
                }
            }

            // Because of the else-if, the defaults button is not updated on a frame when the save
            // button reports a press.
            if (saveButton.Update() || Input.GamePadStartPressed)
            {
                ChallengeScreen.defaultGoalType = defaultGoalType;
                int radius;
                // Unparseable radius text keeps the radius already stored in ChallengeScreen.
                if (int.TryParse(searchRadius.text, out radius))
                {
                    ChallengeScreen.defaultSearchRadius = radius;
                }
                ChallengeScreen.defaultReceiveType = defaultReceiveType;
                GameEngine.Instance.WriteOptionsToGameConfig();

                // Form-encoded fields, with the profile name and password escaped and null
                // replaced by an empty string.
                string parameters = "loginName=" + System.Uri.EscapeDataString(ProfileManager.Instance.GetCurrentProfileName() ?? "");
                parameters += "&password=" + System.Uri.EscapeDataString(ProfileManager.Instance.GetCurrentPassword() ?? "");
                parameters += "&functionToCall=setChallengeOptions";
                // Only the receive type is posted to the server, as its integer enum value.
                parameters += "&param1=" + (int)defaultReceiveType;

                string result = WebManager.Instance.HttpPost(parameters, Game1.WEBSERVER + "misc.php");
            }
            else if (defaultButton.Update() || Input.GamePadBackJustPressed)
            {
                // Resets only the working copies, so nothing is stored until the user also saves.
                defaultGoalType = ChallengeGoalType.POINTS;
                searchRadius.text = "5";
                defaultReceiveType = ChallengeReceiveType.ANYONE;
            }

            // The input box takes typed text only while it has focus.
            if (searchRadius.hasFocus)
            {
                searchRadius.Update();
            }

            // Every left click clears focus first, then gives it back only if the click lands
            // inside the 25 by 20 box at the input's position; otherwise the option rows are
            // hit-tested.
            if (Game1.MOUSE_LEFT_JUST_CLICKED)
            {
                searchRadius.hasFocus = false;
                if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)searchRadius.position.X, (int)searchRadius.position.Y, 25, 20)))
                {
                    searchRadius.hasFocus = true;
                }
                else
                {
                    // Goal rows start at y 186 and are 18 pixels apart, each 236 by 17, and row i
                    // selects enum value i. A click at y 205 falls in row 1, which covers 204 to
                    // 220; a click at y 203 lies in the 1-pixel gap and selects nothing.
                    Vector2 hiliteGoalPos = new Vector2(534, 186);
                    int yOffset = 0;
                    int spaceBetweenLines = 18;
                    for (int i = 0; i < (int)ChallengeGoalType.NUM_CHALLENGE_TYPES; i++)
                    {
                        if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)hiliteGoalPos.X, (int)hiliteGoalPos.Y + yOffset, 236, 17)))
                        {
                            defaultGoalType = (ChallengeGoalType)i;
                            break;
                        }
                        yOffset += spaceBetweenLines;
                    }

                    // Receive rows use the same layout starting at y 396, matching the highlight
                    // positions used in Draw.
                    hiliteGoalPos = new Vector2(534, 396);
                    yOffset = 0;
                    for (int i = 0; i < (int)ChallengeReceiveType.NUM_RECEIVE_TYPES; i++)
                    {
                        if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)hiliteGoalPos.X, (int)hiliteGoalPos.Y + yOffset, 236, 17)))
                        {
                            defaultReceiveType = (ChallengeReceiveType)i;
                            break;
                        }
                        yOffset += spaceBetweenLines;
                    }
                }
            }
            
        }

        public void Draw()
        {
            SpriteBatch sb = Program.game.SpriteBatch;

            Sprite s = MediaManager.Instance.ContentList[bgIndex].spriteContainer;
            s.Draw(Program.game.SpriteBatch, new Microsoft.Xna.Framework.Vector2(32, 32), Color.White, 0, Microsoft.Xna.Framework.Vector2.Zero, 1);

            saveButton.Draw();
            defaultButton.Draw();

            searchRadius.Draw(Program.game.SpriteBatch, Game1.RHYTHM_BLUE_LIGHT, TextHorizontalAlignment.Left);

            int spaceBetweenLines = 18;

            Vector2 hiliteGoalPos = new Vector2(534, 186);
            // POINTS keeps the highlight on the first row and PERCENT moves it one row down; any
            // other value leaves it on the first row.
            switch (defaultGoalType)
            {
                case ChallengeGoalType.POINTS:
                    break;
                case ChallengeGoalType.PERCENT:
                    hiliteGoalPos.Y += spaceBetweenLines;
                    break;
            }
            // The ChallengeScreen selection highlight is drawn at alpha 70 of 255, so the row text
            // shows through.
            s = MediaManager.Instance.ContentList[ChallengeScreen.selectionHighlight].spriteContainer;
            s.DrawWholeImageToDestinationRect(sb,
                new Rectangle((int)hiliteGoalPos.X, (int)hiliteGoalPos.Y, 236, 17), new Color(Color.White, (byte)70));

            hiliteGoalPos = new Vector2(534, 396);
            // ANYONE, NOBODY and FRIENDS_ONLY map to rows 0, 1 and 2, which line up with the Yes,
            // No and Friends Only labels.
            switch (defaultReceiveType)
            {
                case ChallengeReceiveType.ANYONE:
                    break;
                case ChallengeReceiveType.NOBODY:
                    hiliteGoalPos.Y += spaceBetweenLines;
                    break;
                case ChallengeReceiveType.FRIENDS_ONLY:
                    hiliteGoalPos.Y += spaceBetweenLines * 2;
                    break;
            }
            s.DrawWholeImageToDestinationRect(sb,
                new Rectangle((int)hiliteGoalPos.X, (int)hiliteGoalPos.Y, 236, 17), new Color(Color.White, (byte)70));

            // Labels sit 3 pixels right of the highlight's x and use the same 18-pixel row spacing
            // as the hit tests in Update.
            TextDrawer.DrawText(sb, Font.VerySmallFont, "Points", new Rectangle(537, 186, 150, 80), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, "Percent", new Rectangle(537, 186 + spaceBetweenLines, 150, 80), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, "All-Around", new Rectangle(537, 186 + spaceBetweenLines * 2, 150, 80), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);

            TextDrawer.DrawText(sb, Font.VerySmallFont, "Yes", new Rectangle(537, 396, 150, 80), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, "No", new Rectangle(537, 396 + spaceBetweenLines, 150, 80), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
            TextDrawer.DrawText(sb, Font.VerySmallFont, "Friends Only", new Rectangle(537, 396 + spaceBetweenLines * 2, 150, 80), TextHorizontalAlignment.Left, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);

            // The icons match Update's bindings: Start by Save, Select by Defaults, A by goal
            // type, X by the radius box and Y by receive type.
            GameEngine.Instance.DrawButtonIcon(GameEngine.START_Button, new Vector2(517, 543), .45f);
            GameEngine.Instance.DrawButtonIcon(GameEngine.SELECT_Button, new Vector2(517, 596), .45f);
            GameEngine.Instance.DrawButtonIcon(GameEngine.A_Button, new Vector2(514, 165), .4f);
            GameEngine.Instance.DrawButtonIcon(GameEngine.X_Button, new Vector2(514, 297), .4f);
            GameEngine.Instance.DrawButtonIcon(GameEngine.Y_Button, new Vector2(514, 377), .4f);
        }
    }
}
