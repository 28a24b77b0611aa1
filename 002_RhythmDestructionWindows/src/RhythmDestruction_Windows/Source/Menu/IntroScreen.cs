/*
 * Runs the game's opening screen: a pulsing title that asks for Start or Enter, then a login panel
 * where the player can log in, play offline, register or open the lost-password page. Update
 * drives a state machine over the static loginState. Idle reads focus and clicks, AttemptLogin
 * moves to LoggingInNow, Update then starts a thread running LoginToAccount, and that thread
 * writes its result back into loginState for later frames to act on. The input boxes, loginState
 * and serverPingThread are static so that static thread method can reach them. Draw adds the login
 * panel only once onPressStart is false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.UI;
using RhythmDestruction_Windows.Source.Net;
using System.Threading;
using RhythmDestruction_Windows.Source.Engine;
using Keyboard = RhythmDestruction_Windows.Source.Helper.Input.Keyboard;

namespace RhythmDestruction_Windows.Source.Menu
{
    class IntroScreen : MenuScreen
    {
        /// <summary>
        /// LoggedIn is pinned to 1, so the other values follow as 2 to 5; only the names are
        /// compared in this class.
        /// </summary>
        private enum LOGINSTATES { LoggedIn = 1, FailedLogin, Idle, LoggingInNow, FailedLoginBadPass };

        #region Fields

        /// <summary>
        /// Static, so it outlives a single screen instance; InitLoginScreen clears it, and while it
        /// is true Update only waits for Start, Enter or forceToLoginScreen.
        /// </summary>
        public static bool onPressStart = true;
        /// <summary>
        /// Lets other code skip the wait for Start or Enter; Update clears it again after opening
        /// the login panel.
        /// </summary>
        public static bool forceToLoginScreen = false;


        /// <summary>
        /// Of these codes, curState is only ever set to CHECKING_CONNECTION here.
        /// </summary>
        private const int CHECKING_CONNECTION = 0x00;
        private const int CONNECTED_TO_NET = 0x01;
        private const int NOT_CONNECTED_TO_NET = 0x02;
        private const int LOGGED_IN = 0x03;
        private const int FAILED_LOGGED_IN = 0x04;

        private int curState;
        private PopupButton loginButton;
        private PopupButton playOfflineButton;
        /// <summary>
        /// Static because LoginToAccount is static and runs on a worker thread, reading the typed
        /// credentials straight from these boxes.
        /// </summary>
        private static InputBox userNameInputBox;
        private static InputBox passwordInputBox;
        private PopupButton createAccountButton;
        private PopupButton lostPasswordButton;

        /// <summary>
        /// Written by the login thread and read by Update on later frames; it is the only channel
        /// between them.
        /// </summary>
        private static LOGINSTATES loginState = LOGINSTATES.Idle;

        /// <summary>
        /// Alpha for the pulsing prompt image; Draw moves it between about 0.1 and 1.2.
        /// </summary>
        private float fader = 1.0f;
        private bool fadeIn = true;
        /// <summary>
        /// Set when the panel opens from an Enter or Start press, so the same held key does not
        /// also submit a login; cleared once both are released.
        /// </summary>
        private bool inputBuffered = false;
        /// <summary>
        /// Edge trigger for Tab: focus switches once per press, and Tab must be released before it
        /// can switch again.
        /// </summary>
        private bool canTab = false;

        private int pressStartIndex;
        private int pressEnterIndex;

        private int pressStartIndex1;
        private int pressEnterIndex1;

        public bool loggingIn = false;

        private int loginBGIndex;

        /// <summary>
        /// Non-null while a login attempt is in flight; both LoginToAccount and the LoggedIn case
        /// reset it to null.
        /// </summary>
        private static Thread serverPingThread = null;

        #endregion

        #region Constructor
        /// <summary>
        /// Loads only the title images and login background; the buttons and input boxes are built
        /// later by InitLoginScreen.
        /// </summary>
        public IntroScreen()
        {
            spriteIdx = -1;

            menuItems = new List<MenuItem>();

            curSelection = 0;

            previousMenuID = MenuManager.INVALID_MENU_ID;

            pressStartIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\pressStartText", 1, 1, 1, 1.0f);
            pressStartIndex1 = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\pressStartText1", 1, 1, 1, 1.0f);

            pressEnterIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\pressEnterText", 1, 1, 1, 1.0f);
            pressEnterIndex1 = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\pressEnterText1", 1, 1, 1, 1.0f);

            loginBGIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\popup\\loginBackground", 1, 1, 1, 1.0f);
        }
        #endregion

        #region Public Functions

        public override void Initialize()
        {

        }

        /// <summary>
        /// Rebuilds the buttons and input boxes each time it is called, so any typed text is
        /// replaced by the configured defaults. Button positions here are also the hit rectangles
        /// Update tests against.
        /// </summary>
        public void InitLoginScreen()
        {
            curState = CHECKING_CONNECTION;

            loginButton = new PopupButton("");
            loginButton.position = new Vector2(739, 403);
            loginButton.imgIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\popup\\login", 1, 1, 1, 1.0f);
            loginButton.imgHighlightIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\popup\\loginHilite", 1, 1, 1, 1.0f);

            playOfflineButton = new PopupButton("");
            playOfflineButton.position = new Vector2(470, 403);
            playOfflineButton.imgIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\popup\\playoffline", 1, 1, 1, 1.0f);
            playOfflineButton.imgHighlightIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\popup\\playofflineHilite", 1, 1, 1, 1.0f);

            createAccountButton = new PopupButton("");
            createAccountButton.position = new Vector2(470, 453);
            createAccountButton.imgIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\popup\\create", 1, 1, 1, 1.0f);
            createAccountButton.imgHighlightIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\popup\\createHILITE", 1, 1, 1, 1.0f);

            lostPasswordButton = new PopupButton("");
            lostPasswordButton.position = new Vector2(669, 453);
            lostPasswordButton.imgIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\popup\\password", 1, 1, 1, 1.0f);
            lostPasswordButton.imgHighlightIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\popup\\passwordHILITE", 1, 1, 1, 1.0f);

            userNameInputBox = new InputBox();
            userNameInputBox.hasFocus = true;
            userNameInputBox.position = new Vector2(481, 315);
            userNameInputBox.SIZEOFTEXT = 14;

            passwordInputBox = new InputBox();
            passwordInputBox.drawAsPassword = true;
            passwordInputBox.position = new Vector2(481, 371);

            // Pre-filling from the defaults is what makes auto-login work, because LoginToAccount
            // sends the box contents rather than AttemptLogin's arguments.
            userNameInputBox.text = GameEngine.Instance.DEFAULTLOGIN;
            passwordInputBox.text = GameEngine.Instance.DEFAULTPW;

            onPressStart = false;
        }

        /// <summary>
        /// Calling InitLoginScreen here clears onPressStart, so loading this screen opens straight
        /// onto the login panel.
        /// </summary>
        public override void OnScreenLoad()
        {
            InitLoginScreen();
            base.OnScreenLoad();
        }
        #endregion

        #region Private Functions
        #endregion

        #region Callbacks
        /// <summary>
        /// Runs on serverPingThread. Any exception from LogIn leaves returnMessage empty, which
        /// falls into the FailedLogin branch. Only the exact reply "pass" logs in, and "badpass" is
        /// kept apart so the player gets an explicit popup.
        /// </summary>
        public static void LoginToAccount()
        {
            string returnMessage = "";
            try 
            {
                returnMessage = WebManager.Instance.LogIn(userNameInputBox.text, passwordInputBox.text);
            }
            catch (Exception e) {}

            if (returnMessage == "pass")
            {
                // Saves the profile with the current AUTOLOGIN flag, then writes the options to
                // the game config before the state change is published.
                ProfileManager.Instance.SetOnlineProfile(userNameInputBox.text, passwordInputBox.text, GameEngine.Instance.AUTOLOGIN);
                GameEngine.Instance.WriteOptionsToGameConfig();
                loginState = LOGINSTATES.LoggedIn;
                ProfileManager.Instance.SetOnlineMode(true);
            }
            else if (returnMessage == "badpass")
            {
                loginState = LOGINSTATES.FailedLoginBadPass;
            }
            else
            {
                loginState = LOGINSTATES.FailedLogin;
            }

            // Clearing this lets the Idle case and later attempts treat the worker as finished.
            serverPingThread = null;
        }

        /// <summary>
        /// Switches the profile manager to offline mode before leaving, so the main menu opens
        /// without an online session.
        /// </summary>
        private void ContinueOffline()
        {
            ProfileManager.Instance.SetOnlineMode(false);
            MenuManager.Instance.GoToScreenId((int)MenuManager.SCREEN_IDS.MAIN_MENU_SCREEN_ID);
        }

        /// <summary>
        /// Posts the current profile's name and password with functionToCall=listDLC to misc.php
        /// and queues every listed item whose songs are missing locally. Any exception, from the
        /// post or from a record too short to index, ends the method quietly with no screen change.
        /// </summary>
        private static void CheckForDLC()
        {
            try
            {
                string queryString = "loginName=" + ProfileManager.Instance.GetCurrentProfileName();
                queryString += "&password=" + ProfileManager.Instance.GetCurrentPassword();
                queryString += "&functionToCall=listDLC";

                string result = WebManager.Instance.HttpPost(queryString, Game1.WEBSERVER + "misc.php");

                // Records end with '*', so the last element after the split is dropped by the loop
                // bound. For example "SongA,link,a|b,1*" splits into the record and an empty
                // string, and only the record is read.
                string[] AllSongs = result.Split('*');
                List<string> ThingsToDownload = new List<string>();


                for (int i = 0; i < AllSongs.Length - 1; i++)
                {
                    string[] components = AllSongs[i].Split(',');
                    string name = components[0];
                    string songlink = components[1];
                    string[] songFileNames = components[2].Split('|');
                    // Each record is name, link, '|'-separated folder names and a flag; the item
                    // counts as downloadable when the flag field contains a "1".
                    bool needsDownload = components[3].Contains("1");

                    // Checks Content/Levels/<n>/<n>.mp3 for each name n; the break adds an item at
                    // most once, even if several of its songs are missing.
                    for (int s = 0; s < songFileNames.Length; s++)
                    {
                        if (!File.Exists("Content/Levels/" + songFileNames[s] + "/" + songFileNames[s] + ".mp3"))
                        {
                            if (needsDownload)
                            {
                                ThingsToDownload.Add(name);
                                break;
                            }
                        }
                    }
                }

                // Hands the queue to the game object and goes to the downloader screen only when
                // something is missing; otherwise the current screen stays.
                if (ThingsToDownload.Count > 0)
                {
                    Program.game.downloadQueue = ThingsToDownload;
                    MenuManager.Instance.GoToScreenId((int)MenuManager.SCREEN_IDS.DLC_DOWNLOADER_SCREEN_ID);
                    return;
                }
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Only login is checked here; the worker later sends the input boxes' text. An empty login
        /// shows a timed notice and leaves the state at Idle.
        /// </summary>
        private void AttemptLogin(string login, string pw)
        {
            if (login == "")
            {
                MenuManager.Instance.CreatePopup("Please wait...", "Invalid user name or password", 3000);
                return;
            }
            List<PopupButton> emptyPopupList = new List<PopupButton>();
            // The popup has no buttons, so it stays up until a later state (FailedLogin or
            // LoggedIn) closes it.
            MenuManager.Instance.CreatePopup("Please wait...", "Logging in", emptyPopupList);
            loginState = LOGINSTATES.LoggingInNow;
        }

        /// <summary>
        /// The Ok button is the only way out of FailedLoginBadPass: its callback closes the popup
        /// and returns the state to Idle.
        /// </summary>
        public void FailedToLogin()
        {
            List<PopupButton> newButtons = new List<PopupButton>();
            PopupButton okButton = new PopupButton("Ok");
            okButton.callback = new PopupButton.cb(() =>
            {
                MenuManager.Instance.ClosePopup();
                loginState = LOGINSTATES.Idle;
            });
            newButtons.Add(okButton);
            MenuManager.Instance.CreatePopup("Login Failed", "Login Failed", newButtons);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Returns true without reading any input; this screen reads keys, pad and mouse in Update
        /// instead.
        /// </summary>
        public override bool HandleInput()
        {
            #region KeyBoard

            #endregion

            #region Gamepad

            #endregion

            return true;
        }

        /// <summary>
        /// Two phases. While onPressStart is true it only waits to open the login panel; afterwards
        /// it dispatches on loginState, which the login thread can change between frames.
        /// </summary>
        public override void Update()
        {
            if (onPressStart)
            {
                if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Start) || Keyboard.IsKeyDown(Keys.Enter) || forceToLoginScreen)
                {
                    GameEngine.USING_GAMEPAD = false;
                    InitLoginScreen();
                    // Marks the Enter or Start that opened the panel as already used, so the Idle
                    // case does not submit on the same press.
                    inputBuffered = true;
                    forceToLoginScreen = false;
                }
            }
            else
            {
                switch (loginState)
                {
                    case LOGINSTATES.LoggingInNow:
                        // The null check starts only one worker per attempt, even though this case
                        // runs every frame until the thread publishes a result.
                        if (serverPingThread == null)
                        {
                            serverPingThread = new Thread(new ThreadStart(LoginToAccount));
                            // The apartment state must be set before Start. The call is guarded
                            // because apartment state is a Windows COM concept.
                            if (OperatingSystem.IsWindows()) serverPingThread.SetApartmentState(ApartmentState.STA);
                            serverPingThread.Start();
                        }
                        break;
                    case LOGINSTATES.Idle:

                        // Idle does nothing while a popup is open or a worker is still running,
                        // which also stops auto-login from firing repeatedly.
                        if (MenuManager.Instance.GetPopup() != null || serverPingThread != null)
                        {
                            break;
                        }

                        // Try auto-login for a pre-set default user and password
                        if (GameEngine.Instance.AUTOLOGIN)
                        {
                            AttemptLogin(GameEngine.Instance.DEFAULTLOGIN, GameEngine.Instance.DEFAULTPW);
                        }

                        // Tab is read from the XNA keyboard directly, while Enter uses the
                        // project's Keyboard helper.
                        if (Microsoft.Xna.Framework.Input.Keyboard.GetState().IsKeyDown(Keys.Tab) && canTab)
                        {
                            canTab = false;
                            userNameInputBox.hasFocus = !userNameInputBox.hasFocus;
                            passwordInputBox.hasFocus = !passwordInputBox.hasFocus;
                            // Toggling both flags cannot fix the case where they already matched.
                            // For example, after a mouse click both are false, Tab makes both
                            // true, and this resets focus to the user name box.
                            if (userNameInputBox.hasFocus == passwordInputBox.hasFocus)
                            {
                                userNameInputBox.hasFocus = true;
                                passwordInputBox.hasFocus = false; ;
                            }
                        }
                        else if (Microsoft.Xna.Framework.Input.Keyboard.GetState().IsKeyUp(Keys.Tab))
                        {
                            canTab = true;
                        }

                        // A click first removes focus from both boxes; the box Update calls below
                        // give it back to whichever box reports true. The button rectangles all
                        // share the popup button size.
                        if (GameEngine.leftMouseClicked)
                        {
                            userNameInputBox.hasFocus = false;
                            passwordInputBox.hasFocus = false;
                            if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)loginButton.position.X, (int)loginButton.position.Y, Popup.POPUP_BUTTON_WIDTH, Popup.POPUP_BUTTON_HEIGHT)))
                            {
                                AttemptLogin(userNameInputBox.text, passwordInputBox.text);
                            }

                            if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)playOfflineButton.position.X, (int)playOfflineButton.position.Y, Popup.POPUP_BUTTON_WIDTH, Popup.POPUP_BUTTON_HEIGHT)))
                            {
                                ContinueOffline();
                            }

                            if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)createAccountButton.position.X, (int)createAccountButton.position.Y, Popup.POPUP_BUTTON_WIDTH, Popup.POPUP_BUTTON_HEIGHT)))
                            {
                                MenuManager.Instance.GoToScreenId((int)MenuManager.SCREEN_IDS.REGISTER_SCREEN_ID);
                            }

                            if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle((int)lostPasswordButton.position.X, (int)lostPasswordButton.position.Y, Popup.POPUP_BUTTON_WIDTH, Popup.POPUP_BUTTON_HEIGHT)))
                            {
                                WebManager.Instance.LaunchWebsite("lostPassword");
                            }
                        }

                        // Enter or Start submits only when not buffered; inputBuffered is cleared
                        // only on a frame where neither is held.
                        if (Keyboard.IsKeyDown(Keys.Enter) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Start))
                        {
                            if (!inputBuffered)
                            {
                                AttemptLogin(userNameInputBox.text, passwordInputBox.text);
                            }
                        }
                        else
                        {
                            inputBuffered = false;
                        }

                        // A box whose Update returns true takes focus exclusively. The password
                        // box is checked last, so it wins if both report true.
                        if (userNameInputBox.Update() == true)
                        {
                            userNameInputBox.hasFocus = true;
                            passwordInputBox.hasFocus = false;
                        }

                        if (passwordInputBox.Update() == true)
                        {
                            passwordInputBox.hasFocus = true;
                            userNameInputBox.hasFocus = false;
                        }

                        break;
                    case LOGINSTATES.FailedLogin:
                        // Turning off auto-login stops the Idle case from retrying the default
                        // credentials on the next frame.
                        GameEngine.Instance.AUTOLOGIN = false;
                        // Closes the Logging in popup but leaves one titled WARNING open; the
                        // state then returns to Idle with no message.
                        if (MenuManager.Instance.GetPopup() != null && MenuManager.Instance.GetPopup().title != "WARNING")
                        {
                            MenuManager.Instance.ClosePopup();
                        }
                        loginState = LOGINSTATES.Idle;
                        break;
                    case LOGINSTATES.FailedLoginBadPass:
                        GameEngine.Instance.AUTOLOGIN = false;
                        // This case calls FailedToLogin on every frame it sees, and the state only
                        // changes when the Ok callback sets Idle.
                        FailedToLogin();
                        break;
                    case LOGINSTATES.LoggedIn:
                        serverPingThread = null;
                        // Waits for the game's initial ping before closing the Logging in popup,
                        // unless it is titled WARNING, and going to the main menu.
                        if (Game1.INITIAL_PING_COMPLETE)
                        {
                            if (MenuManager.Instance.GetPopup().title != "WARNING")
                            {
                                MenuManager.Instance.ClosePopup();
                            }

                            MenuManager.Instance.GoToScreenId((int)MenuManager.SCREEN_IDS.MAIN_MENU_SCREEN_ID);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Paints the title art every frame, even behind the login panel. The prompt image pulses
        /// with fader, and a gamepad being connected picks the Start images over the Enter ones.
        /// </summary>
        public override void Draw(SpriteBatch sb)
        {
            //For the fade effect
            if (fadeIn)
            {
                // The step scales with the engine's speed offset. At an offset of 1, rising from
                // 0.2 to the 1.2 cap takes 100 frames.
                fader += 0.01f * GameEngine.GetSpeedOffset();
                if (fader > 1.2f)
                {
                    fader = 1.2f;
                    fadeIn = false;
                }
            }
            else
            {
                fader -= 0.01f * GameEngine.GetSpeedOffset();
                // On falling under 0.1 it restarts from 0.2 rather than the bound, and the alpha
                // floor below keeps the prompt visible at 0.25 or more.
                if (fader < .1f)
                {
                    fader = .2f;
                    fadeIn = true;
                }
            }

            // Each branch draws its first image as the menu background and overlays the second
            // with the pulsing alpha.
            if (GamePad.GetState(PlayerIndex.One).IsConnected)
            {
                Sprite curSpriteContainer = MediaManager.Instance.ContentList[pressStartIndex].spriteContainer;
                curSpriteContainer.DrawMenuBackground(sb);

                float drawAlpha = fader > 0.25f ? fader : 0.25f;
                curSpriteContainer = MediaManager.Instance.ContentList[pressStartIndex1].spriteContainer;
                curSpriteContainer.Draw(sb, Vector2.Zero, new Color(Color.White, drawAlpha), 0, Vector2.Zero, 1.0f);
            }
            else
            {
                Sprite curSpriteContainer = MediaManager.Instance.ContentList[pressEnterIndex].spriteContainer;
                curSpriteContainer.DrawMenuBackground(sb);

                float drawAlpha = fader > 0.25f ? fader : 0.25f;
                curSpriteContainer = MediaManager.Instance.ContentList[pressEnterIndex1].spriteContainer;
                curSpriteContainer.Draw(sb, Vector2.Zero, new Color(Color.White, drawAlpha), 0, Vector2.Zero, 1.0f);
            }

            MenuManager.Instance.DrawClouds();

            // The panel, buttons and boxes exist only after InitLoginScreen, which is also what
            // clears onPressStart, so this guard keeps Draw from touching them early.
            if (!onPressStart)
            {
                Sprite curSpriteContainer = MediaManager.Instance.ContentList[loginBGIndex].spriteContainer;
                curSpriteContainer.DrawWholeImage(sb, new Vector2(327, 201));
                loginButton.Draw(sb);
                playOfflineButton.Draw(sb);
                createAccountButton.Draw(sb);
                lostPasswordButton.Draw(sb);
                userNameInputBox.Draw(sb, Color.White, TextHorizontalAlignment.Left);
                passwordInputBox.Draw(sb, Color.White, TextHorizontalAlignment.Left);

                // Drawn through the game's own SpriteBatch rather than sb, with the client version
                // centred in a fixed rectangle on the panel.
                TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial8, "Version " + Game1.CLIENT_VERSION, new Rectangle(710, 233, 300, 50), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Color.LightGray);
            }
        }
        #endregion
    }
}
