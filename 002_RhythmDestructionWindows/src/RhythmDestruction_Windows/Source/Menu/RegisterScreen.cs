/*
 * Shows an account creation form with six input boxes, indexed 0 to 5 in the order full name, user
 * name, password, confirm password, email and product key. The same index is used by currentField
 * for focus, by warnings for error messages and by the vertical position of each row. Update moves
 * focus by mouse or Tab and handles the submit and cancel buttons. CreateAccount checks the
 * fields, posts them to the server and turns any errors into warnings, which Draw shows as red
 * marks beside the matching rows. OnScreenLoad must run before CreateAccount, because
 * CreateAccount writes warnings by index and needs all six entries to exist.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Net;
using RhythmDestruction_Windows.Source.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RhythmDestruction_Windows.Source.Menu
{
    class RegisterScreen : MenuScreen
    {
        private PopupButton submitButton;
        private PopupButton cancelButton;

        private InputBox userNameInputBox;
        private InputBox passwordInputBox;
        private InputBox confirmPasswordInputBox;
        private InputBox fullNameInputBox;
        private InputBox emailInputBox;
        private InputBox productKeyInputBox;

        private int currentField = 0;
        private bool inputBuffered = false;
        private bool canTab = false;
        private bool bufferInput = false;

        private List<string> warnings = new List<string>();

        private int registerBG;
        private int xMark;

        /// <summary>
        /// Loads the background and the warning mark into MediaManager and keeps their returned
        /// indices for Draw. The intro screen is the target for cancel, Escape, B and a successful
        /// registration.
        /// </summary>
        public RegisterScreen()
            : base()
        {
            spriteIdx = -1;
            menuItems = new List<MenuItem>();
            curSelection = 0;

            previousMenuID = (int)MenuManager.SCREEN_IDS.INTRO_SCREEN_ID;

            registerBG = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\register\\createAccount", 1, 1, 1);
            xMark = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\register\\xMark", 1, 1, 1);
        }

        /// <summary>
        /// Row i sits at y = 250 + 42 * i, so the product key box (i = 5) is at y = 460. Full name
        /// starts with focus, which matches the initial currentField of 0.
        /// </summary>
        public override void Initialize()
        {
            submitButton = new PopupButton("");
            submitButton.position = new Vector2(729, 503);
            submitButton.imgIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\register\\submit", 1, 1, 1);
            submitButton.imgHighlightIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\register\\submitHILITE", 1, 1, 1);

            cancelButton = new PopupButton("");
            cancelButton.position = new Vector2(470, 503);
            cancelButton.imgIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\register\\cancel", 1, 1, 1);
            cancelButton.imgHighlightIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\register\\cancelHILITE", 1, 1, 1);

            fullNameInputBox = new InputBox();
            fullNameInputBox.hasFocus = true;
            // SIZEOFTEXT gives the maximum length of a box's text. At 32, the product key box can
            // hold the exact 32 characters that CreateAccount requires.
            fullNameInputBox.SIZEOFTEXT = 32;

            userNameInputBox = new InputBox();
            userNameInputBox.SIZEOFTEXT = 14;

            passwordInputBox = new InputBox();
            passwordInputBox.drawAsPassword = true;

            confirmPasswordInputBox = new InputBox();
            confirmPasswordInputBox.drawAsPassword = true;

            emailInputBox = new InputBox();
            emailInputBox.SIZEOFTEXT = 32;

            productKeyInputBox = new InputBox();
            productKeyInputBox.SIZEOFTEXT = 32;

            int start = 250;
            int padding = 42;

            fullNameInputBox.position = new Vector2(420, start);
            userNameInputBox.position = new Vector2(420, start + padding);
            passwordInputBox.position = new Vector2(420, start + padding * 2);
            confirmPasswordInputBox.position = new Vector2(420, start + padding * 3);
            emailInputBox.position = new Vector2(420, start + padding * 4);
            productKeyInputBox.position = new Vector2(420, start + padding * 5);
        }
        
        /// <summary>
        /// Resets the six warning slots to empty strings on every entry, so marks from an earlier
        /// visit are cleared.
        /// </summary>
        public override void OnScreenLoad()
        {
            warnings = new List<string>();
            warnings.Add("");
            warnings.Add("");
            warnings.Add("");
            warnings.Add("");
            warnings.Add("");
            warnings.Add("");

            base.OnScreenLoad();
        }

        /// <summary>
        /// Returns true whether or not a back key was pressed.
        /// </summary>
        public override bool HandleInput()
        {
            if (GameEngine.Instance.IsBPressed(true) || Input.KeyboardEscapeJustPressed)
            {
                MenuManager.Instance.GoToScreenId(previousMenuID);
            }

            return true;
        }
        public override void Update()
        {
            // A click first removes focus from every box, so a click outside all of them leaves
            // nothing focused. The Update calls below can then give focus back to one box.
            if (GameEngine.leftMouseClicked)
            {
                emailInputBox.hasFocus = false;
                userNameInputBox.hasFocus = false;
                passwordInputBox.hasFocus = false;
                fullNameInputBox.hasFocus = false;
                confirmPasswordInputBox.hasFocus = false;
                productKeyInputBox.hasFocus = false;

                if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)cancelButton.position.X, (int)cancelButton.position.Y, Popup.POPUP_BUTTON_WIDTH, Popup.POPUP_BUTTON_HEIGHT)))
                {
                    MenuManager.Instance.GoToScreenId(previousMenuID);
                }
                if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)submitButton.position.X, (int)submitButton.position.Y, Popup.POPUP_BUTTON_WIDTH, Popup.POPUP_BUTTON_HEIGHT)))
                {
                    CreateAccount();
                }
            }

            // When a box's Update returns true, currentField is set to that box's index, so a
            // later Tab continues from it. The boxes are checked in a fixed order, so if several
            // return true in one call, the last one, full name, sets currentField.
            if (userNameInputBox.Update())
            {
                currentField = 1;
                userNameInputBox.hasFocus = true;
            }
            if (passwordInputBox.Update())
            {
                currentField = 2;
                passwordInputBox.hasFocus = true;
            }
            if (emailInputBox.Update())
            {
                currentField = 4;
                emailInputBox.hasFocus = true;
            }
            if (confirmPasswordInputBox.Update())
            {
                currentField = 3;
                confirmPasswordInputBox.hasFocus = true;
            }
            if (productKeyInputBox.Update())
            {
                currentField = 5;
                productKeyInputBox.hasFocus = true;
            }
            if (fullNameInputBox.Update())
            {
                currentField = 0;
                fullNameInputBox.hasFocus = true;
            }

            // Hit shift and tab at same time
            if (Input.Keyboard.IsKeyDown(Keys.Tab) &&
                Input.Keyboard.IsKeyDown(Keys.LeftShift))
            {
                // bufferInput stays set until Tab is released, so holding the key moves focus by
                // one field only.
                if (!bufferInput) // Prevent multiple tabs being entered 
                {
                    bufferInput = true;
                    currentField--;
                    if (currentField < 0)
                        currentField = 5;
                    UpdateInputFieldSelection();
                }
            }
            else if (Input.Keyboard.IsKeyDown(Keys.Tab))
            {
                if (!bufferInput) // Prevent multiple tabs being entered 
                {
                    bufferInput = true;
                    currentField++;
                    if (currentField > 5)
                        currentField = 0;
                    UpdateInputFieldSelection();
                }
            }
            if (Input.Keyboard.IsKeyUp(Keys.Tab))
                bufferInput = false;
        }

        /// <summary>
        /// Clears focus on every box and then focuses only the box for currentField. A value
        /// outside 0 to 5 would leave no box focused.
        /// </summary>
        private void UpdateInputFieldSelection()
        {
            emailInputBox.hasFocus = false;
            userNameInputBox.hasFocus = false;
            passwordInputBox.hasFocus = false;
            fullNameInputBox.hasFocus = false;
            confirmPasswordInputBox.hasFocus = false;
            productKeyInputBox.hasFocus = false;

            switch (currentField)
            {
                case 0:
                    fullNameInputBox.hasFocus = true;
                    break;
                case 1:
                    userNameInputBox.hasFocus = true;
                    break;
                case 2:
                    passwordInputBox.hasFocus = true;
                    break;
                case 3:
                    confirmPasswordInputBox.hasFocus = true;
                    break;
                case 4:
                    emailInputBox.hasFocus = true;
                    break;
                case 5:
                    productKeyInputBox.hasFocus = true;
                    break;
            }
        }

        /// <summary>
        /// Every check runs even after one fails, so all bad fields are marked at once. The request
        /// is sent only if none failed.
        /// </summary>
        private void CreateAccount()
        {
            warnings[0] = "";
            warnings[1] = "";
            warnings[2] = "";
            warnings[3] = "";
            warnings[4] = "";
            warnings[5] = "";

            string fullName = fullNameInputBox.text;
            string userName = userNameInputBox.text;
            string email = emailInputBox.text;
            string pass = passwordInputBox.text;
            string confPass = confirmPasswordInputBox.text;
            string prodKey = productKeyInputBox.text;

            bool hasErrors = false;

            // Check PW
            if (pass != confPass)
            {
                warnings[2] = "Password don't match";
                warnings[3] = "Password don't match";
                hasErrors = true;
            }
            else if (pass.Length < 5)
            {
                warnings[2] = "Password is not long enough";
                hasErrors = true;
            }

            // Check email address
            if (email.Length < 4 || !email.Contains("@") || !email.Contains("."))
            {
                warnings[4] = "Invalid email address";
                hasErrors = true;
            }

            // Check name
            if (fullName.Length == 0)
            {
                warnings[0] = "Please enter your name";
                hasErrors = true;
            }

            // Check user
            Regex rgx = new Regex("^[a-zA-Z0-9]+$");
            if (userName.Length < 3 || userName.Contains(" ") || !rgx.IsMatch(userName))
            {
                warnings[1] = "Usernames must at least 3 characters long and contain no special characters or spaces";
                hasErrors = true;
            }

            // Check prod key
            if (prodKey.Length != 32)
            {
                warnings[5] = "Invalid product key";
                hasErrors = true;
            }

            if (!hasErrors)
            {
                // Builds a form-encoded body. EscapeDataString encodes characters such as & and =
                // inside a value, so they cannot split it into extra fields.
                string targetPage = "username=" + Uri.EscapeDataString(userName);
                targetPage += "&password=" + Uri.EscapeDataString(pass);
                targetPage += "&functionToCall=registerAccount";
                targetPage += "&fullName=" + Uri.EscapeDataString(fullName);
                targetPage += "&email=" + Uri.EscapeDataString(email);
                targetPage += "&cdKey=" + Uri.EscapeDataString(prodKey);

                string result = WebManager.Instance.HttpPost(targetPage, Game1.WEBSERVER + "register.php");
                // A null result is treated as a failed connection. Only a popup is shown, and the
                // typed fields are kept.
                if (result == null)
                {
                    MenuManager.Instance.CreatePopup("Please Wait", "Unable to connect to server", 3000);
                }
                else
                {
                    // The server reply is searched for marker substrings, and each marker found
                    // sets the warning for its field. These checks are not exclusive, so one reply
                    // can mark several rows.
                    if (result.Contains("invalidUser"))
                    {
                        warnings[1] = "That username is already taken";
                    }
                    if (result.Contains("invalidEmail"))
                    {
                        warnings[4] = "That email address is already associated with an account";
                    }
                    if (result.Contains("invalidKey"))
                    {
                        warnings[5] = "Invalid product key. Check that you typed it correctly.";
                    }
                    
                    // Empty!!
                    if (result == "")
                    {
                        MenuManager.Instance.GoToScreenId(previousMenuID);
                        MenuManager.Instance.CreatePopup("Please Wait", "Your account has been created, welcome to Rhythm Destruction!", 3000);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the clouds first and the background over them, then the buttons and boxes, and
        /// finally the warning marks on top.
        /// </summary>
        public override void Draw(SpriteBatch sb)
        {
            MenuManager.Instance.DrawClouds();

            Sprite img = MediaManager.Instance.ContentList[registerBG].spriteContainer;
            img.DrawWholeImage(sb, new Vector2(0, 0));

            submitButton.Draw(sb);
            cancelButton.Draw(sb);

            userNameInputBox.Draw(sb, Color.White, UI.TextHorizontalAlignment.Left);
            passwordInputBox.Draw(sb, Color.White, UI.TextHorizontalAlignment.Left);
            confirmPasswordInputBox.Draw(sb, Color.White, UI.TextHorizontalAlignment.Left);
            emailInputBox.Draw(sb, Color.White, UI.TextHorizontalAlignment.Left);
            productKeyInputBox.Draw(sb, Color.White, UI.TextHorizontalAlignment.Left);
            fullNameInputBox.Draw(sb, Color.White, UI.TextHorizontalAlignment.Left);

            // The marks use the same 42-pixel spacing as the boxes but start at 254, 4 pixels
            // below each box's y. Row i's mark is drawn at (397, 254 + 42 * i).
            int start = 254;
            int padding = 42;

            for (int i = 0; i < warnings.Count; i++)
            {
                if (warnings[i] != "")
                {
                    MediaManager.Instance.ContentList[xMark].spriteContainer.DrawWholeImage(sb, new Vector2(397, start + padding * i), Color.Red);
                }
            }
        }
    }
}
