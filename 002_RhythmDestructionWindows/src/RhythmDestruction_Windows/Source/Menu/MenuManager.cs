/*
 * Runs the game's front-end menus as one shared instance: it builds every menu screen, then each
 * frame routes update, input and drawing to whichever screen is current. LoadContent must run
 * first, because it fills the image indices, the screen list, the 3D quad effect, the ticker and
 * the challenge-results view that every later call uses. Update and Draw check overlays in a fixed
 * order before the current screen: the tutorial prompt, the audio-offset setter, the popup and the
 * queued challenge results. CurrentScreenIdx is the shared state that decides which screen runs.
 * It is either a position in menuScreens or LEVEL_SELECT_ID, which selects the separate
 * level-select screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Audio;
using RhythmDestruction_Windows.Source.Graphics;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.UI;

namespace RhythmDestruction_Windows.Source.Menu
{
    public class MenuManager
    {
        /// <summary>
        /// Values 0 to 9 are used directly as positions in menuScreens, so LoadContent must add the
        /// screens in this exact order. EXIT_GAME is not a list position. ConfirmButtonPressed
        /// handles it before any call to GoToScreenId, which would fail on it.
        /// </summary>
        public enum SCREEN_IDS
        {
            MAIN_MENU_SCREEN_ID = 0,
            INTRO_SCREEN_ID,
            DLC_SCREEN_ID,
            DLC_DOWNLOADER_SCREEN_ID,
            RESULTS_SCREEN_ID,
            CHALLENGE_SCREEN_ID,
            MEDALS_SCREEN_ID,
            CHALLENGE_VS_SCREEN_ID,
            REGISTER_SCREEN_ID,
            LOADING_SCREEN_ID,
            EXIT_GAME = 999999
        };

        /// <summary>
        /// Screens outside SCREEN_IDS. No Facebook screen is in menuScreens, so CurrentScreenIdx
        /// never equals SCREEN_FACEBOOK.
        /// </summary>
        public enum MenuScreenIndex
        {
            SCREEN_FACEBOOK = 10
        };

        /// <summary>
        /// Passed to a screen's GetIsInputEnabled before a confirm or directional action is
        /// applied. Cancel handling in this class does not query it.
        /// </summary>
        public enum INPUT_ACTION
        {
            UP,
            DOWN,
            LEFT,
            RIGHT,
            CONFIRM,
            CANCEL
        };

		/// <summary>
		/// Gates both ticker.Update in Update and ticker.Draw in Draw, so turning it off freezes
		/// the ticker and hides it.
		/// </summary>
		private bool tickerEnabled = true;
        /// <summary>
        /// The single instance is built when the type is initialized. The constructor is private,
        /// so Instance is the only way in.
        /// </summary>
        private static readonly MenuManager menuManager = new MenuManager();
        /// <summary>
        /// Size passed when loading the input box image in LoadContent.
        /// </summary>
        public static int INPUT_BOX_WIDTH = 300, INPUT_BOX_HEIGHT = 31;
        /// <summary>
        /// When a screen reports this as its next or previous screen, confirm and cancel leave the
        /// current screen unchanged.
        /// </summary>
        public static int INVALID_MENU_ID = -1;

        /// <summary>
        /// Marker value for the level-select screen, which is held in levelSelectScreen and not in
        /// menuScreens. Every method that indexes menuScreens with CurrentScreenIdx must test for
        /// this value first.
        /// </summary>
        public static int LEVEL_SELECT_ID = 123456789;

        public static int CONFIRM_LEVEL_SFX;
        public static int SWITCH_LEVEL_SFX;
        public static int OPTION_CHANGE_SFX;
        public static int CONFIRM_MENUBUTTON_SFX;
        public static int CANCEL_MENUBUTTON_SFX;
        /// <summary>
        /// These static indices are filled by LoadContent. The instance properties below read and
        /// write the same statics, which works because there is only one instance.
        /// </summary>
        private static int PlayIdx, PlayHighlightIdx;
        private static int OptionsIdx, OptionsHighlightIdx;
        private static int AchievementsIdx, AchievementsHighlightIdx;
        private static int QuitIdx, QuitHighlightIdx;
        private static int ChallengesIdx, ChallengesHighlightIdx;
        private static int MenuItemBorderIdx, MenuItemBorderHighlightedIdx;

        private static int ControlsIdx, SoundIdx, ProfilesIdx;

        // VARS FOR POPUP
        public static int popupBGIndex;
        /// <summary>
        /// Popup image indices, sized from Popup's constants and loaded in LoadContent. They stay 0
        /// until it runs.
        /// </summary>
        public static int popupButtonBGIndex;
        public static int popupButtonHighlightBGIndex;
        public static int popupToggleButtonBGIndex;
        public static int popupButtonLeftIndex;
        public static int popupButtonMidIndex;
        public static int popupButtonRightIndex;
        public static int inputBoxImageIndex;

        public static int ArrowImageIndex;
        /// <summary>
        /// Null means no popup is open. While one is open, Update drives the popup instead of the
        /// current screen (except the intro screen) and suspends HelpManager.
        /// </summary>
        private Popup currentPopup;

        /// <summary>
        /// A textured quad drawn through quadEffect. Its World matrix also carries the spinning
        /// rotation of the menu-items quad from one frame to the next.
        /// </summary>
        Quad menuQuad;
        VertexDeclaration quadVertexDecl;
        Matrix View, Projection;
        Texture2D texture;
        BasicEffect quadEffect;
        /// <summary>
        /// Either a position in menuScreens or LEVEL_SELECT_ID. Set by LoadContent to the intro
        /// screen and changed afterwards through GoToScreenId.
        /// </summary>
        public int CurrentScreenIdx;

        List<MenuScreen> menuScreens;
        LevelSelectScreen levelSelectScreen;
        Ticker ticker;
		public FriendsOnlineHud friendsOnlineDisplay;
        /// <summary>
        /// The three cloud layers scroll left at different speeds and wrap at their own widths of
        /// 1480, 1369 and 1654.
        /// </summary>
        int cloud1Index, cloud2Index, cloud3Index;
        Vector2 cloud1Pos, cloud2Pos, cloud3Pos;
        /// <summary>
        /// ribbonAnim plays once as an intro. ribbonAnimLoop is then replayed each update after the
        /// intro finishes. Both are null until LoadRibbon or PlayRibbon runs, and again after
        /// UnloadRibbon.
        /// </summary>
        AnimatedGraphic ribbonAnim, ribbonAnimLoop;
        int ribbonStaticIndex;

        public int PlayIndex
        {
            get { return PlayIdx; }
            set { PlayIdx = value; }
        }
        public int OptionsIndex
        {
            get { return OptionsIdx; }
            set { OptionsIdx = value; }
        }
        public int AchievementsIndex
        {
            get { return AchievementsIdx; }
            set { AchievementsIdx = value; }
        }
        public int QuitIndex
        {
            get { return QuitIdx; }
            set { QuitIdx = value; }
        }

        public int ChallengesIndex
        {
            get { return ChallengesIdx; }
            set { ChallengesIdx = value; }
        }

        public int ControlsIndex
        {
            get { return ControlsIdx; }
            set { ControlsIdx = value; }
        }

        public int SoundIndex
        {
            get { return SoundIdx; }
            set { SoundIdx = value; }
        }

        public int ProfilesIndex
        {
            get { return ProfilesIdx; }
            set { ProfilesIdx = value; }
        }

        public void EnableTicker(bool bEnabled)
        {
            tickerEnabled = bEnabled;
        }

		public bool GetIsTickerEnabled()
		{
			return tickerEnabled;
		}

		public Ticker GetTicker()
		{
			return ticker;
		}

        /// <summary>
        /// The buttons list is the caller's own list object, so RemoveRange also empties it for
        /// anyone else holding it. Clearing autoClosePopup stops a pending timer from closing a
        /// later popup.
        /// </summary>
        public void ClosePopup()
        {
            if( currentPopup != null && currentPopup.buttons.Count > 0 )
            {
                currentPopup.buttons.RemoveRange( 0, currentPopup.buttons.Count );
                currentPopup.buttons = null;
            }
            
            autoClosePopup = -1;

            currentPopup = null;
        }

        public int MenuItemBorderIndex { get { return MenuItemBorderIdx; } set { MenuItemBorderIdx = value; } }
        public int MenuItemBorderHighlightedIndex { get { return MenuItemBorderHighlightedIdx; } set { MenuItemBorderHighlightedIdx = value; } }

        /// <summary>
        /// Challenges waiting to show their results. Only the head is displayed. It stays until
        /// GoToNextChallengeResutsPop removes it, and while the queue is non-empty it blocks screen
        /// updates and HandleInput.
        /// </summary>
        List<Challenge> challengeResultsPopupQueue = new List<Challenge>();

        /// <summary>
        /// An Environment.TickCount deadline for the current timed popup, or -1 when no timer is
        /// set.
        /// </summary>
        int autoClosePopup = -1;

        /// <summary>
        /// When active, it takes over Update completely and is drawn above the menus.
        /// </summary>
        AutoAudioOffset autoAudioOffset = new AutoAudioOffset();
        /// <summary>
        /// All setup happens in LoadContent, not here.
        /// </summary>
        private MenuManager()
        {

        }

        public static MenuManager Instance
        {
            get
            {
                return menuManager;
            }
        }

        /// <summary>
        /// Releases both ribbon animations and nulls them. DrawRibbon must not be called again
        /// until LoadRibbon or PlayRibbon reloads them.
        /// </summary>
        public void UnloadRibbon()
        {
            ribbonAnim.UnloadAnimatedGraphic();
            ribbonAnimLoop.UnloadAnimatedGraphic();
            ribbonAnim = null;
            ribbonAnimLoop = null;
        }

        /// <summary>
        /// The intro animation gets frames 33 down to 0, added in that order (34 images). The loop
        /// gets frames 34 to 80 (47 images). All come from the same folder.
        /// </summary>
        public void LoadRibbon()
        {
            ribbonAnim = new AnimatedGraphic();
            for (int i = 33; i >= 0; i--)
            {
                string imageIndex = i.ToString();
                ribbonAnim.AddGraphicToAnimation(GameEngine.Instance.getContentManager(),
                                                 "MenuItems\\RibbonAnim\\" + imageIndex, 1280, 720, 1f);
            }
            ribbonAnim.SetSettings(true, 0.5f);

            ribbonAnimLoop = new AnimatedGraphic();
            int end = 80;
            for (int i = 34; i <= end; i++)
            {
                string imageIndex = i.ToString();
                ribbonAnimLoop.AddGraphicToAnimation(GameEngine.Instance.getContentManager(),
                                                 "MenuItems\\RibbonAnim\\" + imageIndex, 1280, 720, 1f);
            }
            ribbonAnimLoop.SetSettings(false, 0.5f, 5000);
        }

        /// <summary>
        /// Once activated, Update runs only the audio-offset setter until it reports inactive.
        /// </summary>
        public void StartAudioOffsetSetter()
        {
            autoAudioOffset.MakeActive();
        }

        /// <summary>
        /// Order matters here. The image indices are loaded before the screens that use them are
        /// built, and the screens are added in SCREEN_IDS order.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            ribbonStaticIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                                                 "MenuItems\\RibbonAnim\\static", 1, 1, 1, 1f);

			friendsOnlineDisplay = new Source.UI.FriendsOnlineHud();
			friendsOnlineDisplay.LoadContent();

            cloud1Index = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                                                 "MenuItems\\mainMenu\\cloud1", 1, 1, 1, 1f);
            cloud2Index = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                                                 "MenuItems\\mainMenu\\cloud2", 1, 1, 1, 1f);
            cloud3Index = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                                                 "MenuItems\\mainMenu\\cloud3", 1, 1, 1, 1f);

            controlHintsKeyboard = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                                                 "MenuItems\\mainMenu\\backSelectPC", 1, 1, 1, 1f);

            controlHintsController = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                                                 "MenuItems\\mainMenu\\backSelectXbox", 1, 1, 1, 1f);


            cloud1Pos = new Vector2(0f, -100f);
            cloud2Pos = new Vector2(300f, 0f);
            cloud3Pos = new Vector2(650f, 100f);

            // The camera sits 2 units in front of the origin and looks at it. The effect starts
            // shifted up 0.2 and then turned by -1.8 radians, so Draw can spin it into view.
            menuQuad = new Quad(Vector3.Zero, Vector3.Backward, Vector3.Up, 1.5f, 1.5f);
            View = Matrix.CreateLookAt(new Vector3(0, 0, 2), Vector3.Zero, Vector3.Up);
            Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), Program.game.Res.ScreenWidth / Program.game.Res.ScreenHeight, 1.0f, 500.0f);
            quadEffect = new BasicEffect(Program.game.GraphicsDevice);
            quadEffect.World = Matrix.CreateTranslation(0f, 0.2f, 0f);

            RotateQuadInPlace(-1.8f);

            quadEffect.View = View;
            quadEffect.Projection = Projection;
            quadEffect.TextureEnabled = true;

            ticker = new Source.Menu.Ticker();
            ticker.LoadContent();

            challengeResults = new ChallengeResults();
            challengeResults.LoadContent();

            currentPopup = null;
            // Popup art is scaled to the sizes Popup declares for its box and its buttons.
            popupBGIndex = MediaManager.Instance.LoadImage(content, "MenuItems\\popup\\loadingPopup", 1, Popup.POPUP_WIDTH, Popup.POPUP_HEIGHT, 1);
            popupButtonBGIndex = MediaManager.Instance.LoadImage(content, "MenuItems\\button", 1, Popup.POPUP_BUTTON_WIDTH, Popup.POPUP_BUTTON_HEIGHT, 1);
            popupButtonHighlightBGIndex = MediaManager.Instance.LoadImage(content, "MenuItems\\buttonHighlight", 1, Popup.POPUP_BUTTON_WIDTH, Popup.POPUP_BUTTON_HEIGHT, 1);
            popupToggleButtonBGIndex = MediaManager.Instance.LoadImage(content, "MenuItems\\buttonToggle", 1, Popup.POPUP_BUTTON_WIDTH, Popup.POPUP_BUTTON_HEIGHT, 1);
            
            int mainMenuBgImageIndex = MediaManager.Instance.LoadImage(content, "MenuItems\\mainMenuBackground", 1, 1280, 720, 1);
            PlayIndex = MediaManager.Instance.LoadImage(content, "MenuItems\\mainMenu\\playGame", 1, 411, 62, 1);
            PlayHighlightIdx = MediaManager.Instance.LoadImage(content, "MenuItems\\mainMenu\\playGameHilight", 1, 411, 62, 1);
            AchievementsIndex = MediaManager.Instance.LoadImage(content, "MenuItems\\mainMenu\\medals", 1, 411, 62, 1);
            AchievementsHighlightIdx = MediaManager.Instance.LoadImage(content, "MenuItems\\mainMenu\\medalsHilight", 1, 411, 62, 1);
            OptionsIndex = MediaManager.Instance.LoadImage(content, "MenuItems\\mainMenu\\options", 1, 411, 62, 1);
            OptionsHighlightIdx = MediaManager.Instance.LoadImage(content, "MenuItems\\mainMenu\\optionsHilight", 1, 411, 62, 1);
            QuitIndex = MediaManager.Instance.LoadImage(content, "MenuItems\\mainMenu\\exitGame", 1, 411, 62, 1);
            QuitHighlightIdx = MediaManager.Instance.LoadImage(content, "MenuItems\\mainMenu\\exitGameHilight", 1, 411, 62, 1);
            ChallengesIndex = MediaManager.Instance.LoadImage(content, "MenuItems\\mainMenu\\challenges", 1, 411, 62, 1);
            ChallengesHighlightIdx = MediaManager.Instance.LoadImage(content, "MenuItems\\mainMenu\\challengesHilight", 1, 411, 62, 1);



            int levelSelectBGIndex = MediaManager.Instance.LoadImage(content, "MenuItems\\levelSelectMenu\\levelSelectBG", 1, 1280, 720, 1);
            levelSelectScreen = new LevelSelectScreen(levelSelectBGIndex);
            levelSelectScreen.LoadContent(content);



            inputBoxImageIndex = MediaManager.Instance.LoadImage(content, "MenuItems\\inputBox", 1, INPUT_BOX_WIDTH, INPUT_BOX_HEIGHT, 1);

            // The main menu items share one x position and are stacked from y 225 in steps of
            // MenuSpacing3D. For example, a spacing of 70 would put them at 225, 295, 365, 435 and
            // 505.
            int menuItemPosX = 650;
            
            menuScreens = new List<MenuScreen>();
            MenuScreen menuScreenTemp = new MainMenuScreen(mainMenuBgImageIndex);
            float spacing = Program.game.Res.MenuSpacing3D;
            int menuItemsPosY = 225;
            // Play points at the level-select marker rather than a list position. Options uses
            // EXPANDABLE_OPTION, so confirming it expands that item in place instead of changing
            // screen.
            menuScreenTemp.AddMenuItem(new Vector2(menuItemPosX, menuItemsPosY), PlayIndex, PlayHighlightIdx, LEVEL_SELECT_ID);
            menuScreenTemp.AddMenuItem(new Vector2(menuItemPosX, menuItemsPosY + spacing), ChallengesIdx, ChallengesHighlightIdx, (int) MenuManager.SCREEN_IDS.CHALLENGE_SCREEN_ID);
            menuScreenTemp.AddMenuItem(new Vector2(menuItemPosX, menuItemsPosY + spacing * 2), AchievementsIndex, AchievementsHighlightIdx, (int)MenuManager.SCREEN_IDS.MEDALS_SCREEN_ID);
            menuScreenTemp.AddMenuItem(new Vector2(menuItemPosX, menuItemsPosY + spacing * 3), OptionsIndex, OptionsHighlightIdx, MenuScreen.EXPANDABLE_OPTION);
            menuScreenTemp.AddMenuItem(new Vector2(menuItemPosX, menuItemsPosY + spacing * 4), QuitIndex, QuitHighlightIdx, (int)MenuManager.SCREEN_IDS.EXIT_GAME);
            menuScreens.Add(menuScreenTemp);

            // Each screen below lands at the list position that matches its SCREEN_IDS value:
            // intro 1, DLC 2, downloader 3, results 4, challenge 5, medals 6, challenge versus 7,
            // register 8 and loading 9.
            menuScreenTemp = new Source.Menu.IntroScreen();
            menuScreenTemp.Initialize();
            menuScreens.Add(menuScreenTemp);
            
             Source.Menu.DLCMenuScreen dlcMenuScreen;
             menuScreenTemp = dlcMenuScreen = new Source.Menu.DLCMenuScreen();
             dlcMenuScreen.Initialize();
             menuScreens.Add(menuScreenTemp);
             
            menuScreenTemp = new Source.Menu.DLCDownloader();
            menuScreenTemp.Initialize();
            // The two downloader buttons lead nowhere (INVALID_MENU_ID, so nothing happens) and to
            // the main menu.
            menuScreenTemp.AddMenuItem(new Vector2(590, 400), popupButtonBGIndex, popupButtonHighlightBGIndex, INVALID_MENU_ID);
            menuScreenTemp.AddMenuItem(new Vector2(590, 450), popupButtonBGIndex, popupButtonHighlightBGIndex, (int)SCREEN_IDS.MAIN_MENU_SCREEN_ID);
            menuScreens.Add(menuScreenTemp);
            
            menuScreenTemp = new Source.UI.ResultsScreen();
            menuScreenTemp.Initialize();
			menuScreens.Add(menuScreenTemp);
			
            menuScreenTemp = new Source.Menu.ChallengeScreen();
            menuScreenTemp.Initialize();
            menuScreens.Add(menuScreenTemp);
            
            menuScreenTemp = new Source.Menu.MedalsScreen();
            menuScreenTemp.Initialize();
            menuScreens.Add(menuScreenTemp);

            menuScreenTemp = new Source.Menu.ChallengeVsScreen();
            menuScreenTemp.Initialize();
            menuScreens.Add(menuScreenTemp);

            menuScreenTemp = new Source.Menu.RegisterScreen();
            menuScreenTemp.Initialize();
            menuScreens.Add(menuScreenTemp);

			menuScreenTemp = new Source.Menu.LoadingScreen();
			menuScreenTemp.Initialize();
			menuScreens.Add(menuScreenTemp);

            // Start at intro screen
            CurrentScreenIdx = (int)SCREEN_IDS.INTRO_SCREEN_ID;
        }

        /// <summary>
        /// Rebuilds the camera and projection, and resets World to a slightly different offset
        /// (-0.025, 0.16) from the one LoadContent uses. It then turns the quad back by -1.8
        /// radians, so the spin-in animation in Draw plays again.
        /// </summary>
        public void UpdateResolution()
        {
            View = Matrix.CreateLookAt(new Vector3(0, 0, 2), Vector3.Zero, Vector3.Up);
            Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), Program.game.Res.ScreenWidth / Program.game.Res.ScreenHeight, 1.0f, 500.0f);
            quadEffect.World = Matrix.CreateTranslation(-0.025f, 0.16f, 0f);
            RotateQuadInPlace(-1.8f);
            quadEffect.View = View;
            quadEffect.Projection = Projection;

            // The cast relies on position 0 always holding the MainMenuScreen built in
            // LoadContent.
            Source.Menu.MainMenuScreen menuScreenTemp = (Source.Menu.MainMenuScreen)menuScreens[(int)SCREEN_IDS.MAIN_MENU_SCREEN_ID];
            menuScreenTemp.UpdateResolution();
        }

        public void FirstTimeCalibrationClosed()
        {
            Source.Menu.MainMenuScreen menuScreenTemp = (Source.Menu.MainMenuScreen)menuScreens[(int)SCREEN_IDS.MAIN_MENU_SCREEN_ID];
            menuScreenTemp.FirstTimeCalibrationClosed();
        }

        /// <summary>
        /// Unlike the timed overload, this does not touch autoClosePopup.
        /// </summary>
        public void CreatePopup( string title, string msg, List<PopupButton> buttons )
        {
            currentPopup = new Popup();
            currentPopup.msg   = msg;
            currentPopup.title = title;
            currentPopup.buttons = buttons;
        }

        /// <summary>
        /// Creates a popup with no buttons that Update closes once Environment.TickCount reaches
        /// now plus timer milliseconds. For example, 2500 keeps it open for two and a half seconds.
        /// </summary>
        public void CreatePopup( string title, string msg, int timer )
        {
            currentPopup = new Popup();
            currentPopup.msg = msg;
            currentPopup.title = title;
            currentPopup.buttons = new List<PopupButton>();
            autoClosePopup = ( Environment.TickCount + timer );
        }

        public void CreatePopup(string title, string msg, List<PopupButton> buttons, bool isVerticalList)
        {
            currentPopup = new Popup();
            currentPopup.msg = msg;
            currentPopup.title = title;
            currentPopup.buttons = buttons;
            currentPopup.isVerticalList = isVerticalList;
        }

        public Popup GetPopup()
        {
            return currentPopup;            
        }

        /// <summary>
        /// The main branch runs only while Program.game.UPDATING is set. The ticker and the friends
        /// HUD update regardless. Any exception thrown in here is caught, and the rest of that
        /// frame's update is abandoned without the exception propagating.
        /// </summary>
        public void Update()
        {
            try
            {
                if (Program.game.UPDATING)
                {
                    // The tutorial prompt takes priority over everything else. Confirm swaps it
                    // for a keyboard or gamepad choice popup. Cancel simply dismisses it.
                    if (MainMenuScreen.showingTutorialPop)
                    {
                        // Enter is tested with IsKeyDown, so holding it is enough, while the
                        // gamepad needs a fresh A press.
                        if (Helper.Input.Keyboard.IsKeyDown(Keys.Enter) || Helper.Input.GamePadAJustPressed)
                        {
                            MainMenuScreen.showingTutorialPop = false;

                            List<PopupButton> buttons = new List<PopupButton>();

                            PopupButton button = new PopupButton("Keyboard");
                            // Each choice sets the icon style and the tutorial's keyboard flag
                            // before loading the tutorial, then closes this popup.
                            button.callback = delegate()
                            {
                                GameEngine.USE_GAMEPAD_ICONS = false;
                                Rhythm.Tutorial.USING_KEYBOARD = true;
                                LevelSelectScreen.LoadTutorial();
                                MenuManager.Instance.ClosePopup();
                            };

                            buttons.Add(button);

                            button = new PopupButton("Gamepad");
                            button.callback = delegate()
                            {
                                GameEngine.USE_GAMEPAD_ICONS = true;
                                Rhythm.Tutorial.USING_KEYBOARD = false;
                                LevelSelectScreen.LoadTutorial();
                                MenuManager.Instance.ClosePopup();
                            };

                            buttons.Add(button);

                            // From the next frame, the popup branch below drives these buttons,
                            // since showingTutorialPop is now false.
                            MenuManager.Instance.CreatePopup("Alert", "Using a gamepad or keyboard?", buttons);
                        }
                        else if (Helper.Input.KeyboardEscapeJustPressed || Helper.Input.GamePadBJustPressed)
                        {
                            MainMenuScreen.showingTutorialPop = false;
                            // Only the cancel path clears Game1.INPUT_LOCKED here. The confirm
                            // path leaves it unchanged.
                            Game1.INPUT_LOCKED = false;
                        }
                    }
                    else if (autoAudioOffset.IsActive())
                    {
                        autoAudioOffset.Update();
                    }
                    else
                    {
                        // Help updates are suspended whenever a popup is open, matching Draw,
                        // which hides help under a popup.
                        if (currentPopup == null)
                        {
                            HelpManager.Instance.Update();
                        }

                        // Set only when the level select or a regular screen was updated. Mouse
                        // clicks on the confirm and cancel areas are ignored while a popup or
                        // challenge results are showing.
                        bool refreshInput = false;

                        if (currentPopup != null)
                        {
                            // A timed popup closes on the first update at or after its deadline.
                            // Otherwise the popup handles its own update.
                            if (autoClosePopup != -1 && Environment.TickCount >= autoClosePopup )
                            {
                                ClosePopup();
                            }
                            else
                            {
                                currentPopup.Update();
                            }

                            // The intro screen keeps running underneath a popup. Other screens are
                            // paused until the popup closes.
                            if (CurrentScreenIdx == (int)SCREEN_IDS.INTRO_SCREEN_ID)
                            {
                                menuScreens[CurrentScreenIdx].Update();
                            }
                        }
                        else if (challengeResultsPopupQueue.Count > 0)
                        {
                            // Only the head of the queue is shown. It is initialized once, on the
                            // first update after it becomes the head.
                            if (!challengeResults.IsInitialized)
                            {
                                challengeResults.Initlialize(challengeResultsPopupQueue[0]);
                            }
                            challengeResults.Update();
                        }
                        else if (CurrentScreenIdx == LEVEL_SELECT_ID)
                        {
                            levelSelectScreen.Update();
                            refreshInput = true;
                        }
                        else
                        {
                            menuScreens[CurrentScreenIdx].Update();

                            refreshInput = true;

                            // Each cloud moves left by its own speed times the engine speed
                            // offset: 0.5, 1.5 and 1 for clouds 1, 2 and 3.
                            cloud1Pos = new Vector2(cloud1Pos.X - 0.5f * GameEngine.GetSpeedOffset(), cloud1Pos.Y );
                            // Wrapping by exactly the image width keeps the pair drawn in
                            // DrawClouds seamless. For example, cloud 1 at x = -1480.4 jumps to
                            // -0.4.
                            if (cloud1Pos.X < -1480)
                            {
                                cloud1Pos = new Vector2(cloud1Pos.X + 1480f, cloud1Pos.Y);
                            }

                            cloud2Pos = new Vector2(cloud2Pos.X - 1.5f * GameEngine.GetSpeedOffset(), cloud2Pos.Y);
                            if (cloud2Pos.X + 1369 < 0)
                            {
                                cloud2Pos = new Vector2(cloud2Pos.X + 1369f, cloud2Pos.Y);
                            }

                            cloud3Pos = new Vector2(cloud3Pos.X - 1f * GameEngine.GetSpeedOffset(), cloud3Pos.Y);
                            if (cloud3Pos.X < -1654)
                            {
                                cloud3Pos = new Vector2(cloud3Pos.X + 1654f, cloud3Pos.Y);
                            }
                        }
                        
                        if (refreshInput)
                        {
                            if (Game1.MOUSE_LEFT_JUST_CLICKED)
                            {
                                // These two 130 by 35 areas sit over the control-hint image drawn
                                // at (252, 0). The cancel area starts at x 252 and the confirm
                                // area at x 926.
                                if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle(252, 0, 130, 35))) // cancel
                                {
                                    CancelButtonPressed();
                                }
                                if (SimpleCollision.Instance.PointInRect(Game1.mousePosition, new Rectangle(926, 0, 130, 35))) // confirm
                                {
                                    ConfirmButtonPressed();
                                }
                            }
                        }

                        // After the one-shot ribbon intro stops, the loop is told to play with
                        // 5000 on every update that passes this test.
                        if (ribbonAnim != null && ribbonAnimLoop != null && !ribbonAnim.IsAnimating())
                        {
                            ribbonAnimLoop.Play( 5000 );
                        }
                    }
                }

                // The ticker updates on every screen except the intro, even while
                // Program.game.UPDATING is off.
                if (CurrentScreenIdx != (int)SCREEN_IDS.INTRO_SCREEN_ID)
                {
                    if (tickerEnabled)
                    {
                        ticker.Update();
                    }
                }

				// The friends HUD updates only when online and after Game1.HAS_PINGED is set.
				// Drawing it requires only being online.
				if (ProfileManager.Instance.GetIsOnline() && Game1.HAS_PINGED)
				{
                    friendsOnlineDisplay.Update();
				}
            }
            catch (Exception) 
            {
                
            }
        }

        /// <summary>
        /// Only regular screens take input this way. It returns false on the level select or while
        /// challenge results are queued.
        /// </summary>
        public bool HandleInput()
        {
            if (CurrentScreenIdx != LEVEL_SELECT_ID && challengeResultsPopupQueue.Count == 0)
            {
                return menuScreens[CurrentScreenIdx].HandleInput();
            }

            return false;
        }

        public ResultsScreen GetResultsScreen()
        {
            return (ResultsScreen)menuScreens[(int)SCREEN_IDS.RESULTS_SCREEN_ID];
        }

        /// <summary>
        /// World is multiplied on the right, so the shift, the turn about Y and the shift back are
        /// applied after the existing transform. The pivot is therefore the vertical line at x =
        /// 0.5.
        /// </summary>
        void RotateQuadInPlace(float amountToRotate)
        {
            quadEffect.World *= Matrix.CreateTranslation(new Vector3(-0.5f, 0f, 0f));
            quadEffect.World *= Matrix.CreateRotationY(amountToRotate);
            quadEffect.World *= Matrix.CreateTranslation(new Vector3(0.5f, 0f, 0f));
        }

        /// <summary>
        /// Draws the shared menu quad.
        /// </summary>
        public void RenderQuad(SpriteBatch sb, Texture2D texture, Matrix mat)
        {
            RenderQuad(sb, texture, mat, menuQuad);
        }

        /// <summary>
        /// Pushes the current RhythmEngine.AUDIO_OFFSET into the expanded options as text, at tab
        /// 1, option 3. Nothing happens while the options are not expanded.
        /// </summary>
        public void RefreshOptions()
        {
            if (((MainMenuScreen)menuScreens[(int)SCREEN_IDS.MAIN_MENU_SCREEN_ID]).optionsExpanded != null)
            {
                ((MainMenuScreen)menuScreens[(int)SCREEN_IDS.MAIN_MENU_SCREEN_ID]).optionsExpanded.menuTabs[1].options[3].option = RhythmEngine.AUDIO_OFFSET.ToString();
            }
        }
        /// <summary>
        /// Every call overwrites quadEffect.World with mat. Because that matrix also holds the menu
        /// quad's rotation, passing a different matrix changes where Draw's spin continues from.
        /// </summary>
        public void RenderQuad(SpriteBatch sb, Texture2D texture, Matrix mat, Quad quad )
        {
            // The sprite batch must already be begun. Ending it flushes the sprites queued so far,
            // so they appear beneath the quad, and sprites drawn after the restart appear above
            // it.
            sb.End();
            quadEffect.Texture = texture;
            quadEffect.World = mat;
            // With no culling, the quad is visible from both sides as it turns.
            Program.game.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            foreach (EffectPass pass in quadEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Four vertices and two triangles from the quad's index list.
                Program.game.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, quad.Vertices, 0, 4, quad.Indexes, 0, 2);
            }
            // The batch is restarted with the same settings callers expect: back-to-front sorting,
            // non-premultiplied blending and the resolution scale transform.
            sb.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, transformMatrix: Program.game.Res.Scale);
        }

        /// <summary>
        /// Loads the ribbon on demand, so it can be played again after UnloadRibbon.
        /// </summary>
        public void PlayRibbon()
        {
            if (ribbonAnim == null)
            {
                LoadRibbon();
            }

            ribbonAnim.Play();
        }

        /// <summary>
        /// While the intro is animating, only it is drawn. Afterwards, the static ribbon image is
        /// drawn with the loop on top. The ribbon must be loaded first.
        /// </summary>
        public void DrawRibbon()
        {
            if (ribbonAnim.IsAnimating())
            {
                ribbonAnim.Draw(Program.game.SpriteBatch, new Vector2(0, 0), 1.0f);
            }
            else
            {
                Sprite sprite = MediaManager.Instance.ContentList[ribbonStaticIndex].spriteContainer;
                sprite.Draw(Program.game.SpriteBatch, Vector2.Zero, Color.White, 0f, Vector2.Zero, 1f);
                ribbonAnimLoop.Draw(Program.game.SpriteBatch, new Vector2(0, 0), 1.0f);
            }
        }

        /// <summary>
        /// Indexes menuScreens with CurrentScreenIdx, so it must not be called while the level
        /// select is current.
        /// </summary>
        public void DrawClouds()
        {
            if (menuScreens[CurrentScreenIdx].AllowFog)
            {
                Sprite sprite = MediaManager.Instance.ContentList[cloud1Index].spriteContainer;
                // Each cloud is drawn twice, one image width apart, at low alpha. One copy fills
                // the gap the other leaves as it scrolls off the left edge.
                sprite.Draw(Program.game.SpriteBatch, cloud1Pos, new Color(Color.White, 0.18f), 0f, Vector2.Zero, 1f);
                sprite.Draw(Program.game.SpriteBatch, new Vector2(cloud1Pos.X + 1480f, cloud1Pos.Y), new Color(Color.White, 0.18f), 0f, Vector2.Zero, 1f);

                sprite = MediaManager.Instance.ContentList[cloud2Index].spriteContainer;
                sprite.Draw(Program.game.SpriteBatch, cloud2Pos, new Color(Color.White, 0.13f), 0f, Vector2.Zero, 1f);
                sprite.Draw(Program.game.SpriteBatch, new Vector2(cloud2Pos.X + 1369, cloud2Pos.Y), new Color(Color.White, 0.13f), 0f, Vector2.Zero, 1f);

                sprite = MediaManager.Instance.ContentList[cloud3Index].spriteContainer;
                sprite.Draw(Program.game.SpriteBatch, cloud3Pos, new Color(Color.White, 0.18f), 0f, Vector2.Zero, 1f);
                sprite.Draw(Program.game.SpriteBatch, new Vector2(cloud3Pos.X + 1654, cloud3Pos.Y), new Color(Color.White, 0.18f), 0f, Vector2.Zero, 1f);
            }
        }
         

        /// <summary>
        /// Layers are drawn in this order, so later ones cover earlier ones: the screen and its
        /// quad, the ticker, the control hints, the friends HUD, the challenge results, then the
        /// popup or help, the audio-offset setter, and finally the tutorial prompt.
        /// </summary>
        public void Draw(SpriteBatch sb)
        {
            if (CurrentScreenIdx == LEVEL_SELECT_ID)
            {
                levelSelectScreen.Draw(sb);
            }
            else
            {
                menuScreens[CurrentScreenIdx].Draw(sb);

                // Screens that render their items to a texture get it drawn on the rotating 3D
                // quad.
                if (menuScreens[CurrentScreenIdx].menuItemsTextureTarget != null)
                {
                    RenderQuad(sb, menuScreens[CurrentScreenIdx].menuItemsTextureTarget, quadEffect.World);
                    // A turn of θ about Y gives Right.Z = -sin θ. Starting at θ = -1.8, Right.Z is
                    // about 0.97. Each frame adds 0.03 times the speed offset until sin θ rises
                    // past -0.7 (θ about -0.78). At speed 1 that takes about 34 frames.
                    if (quadEffect.World.Right.Z > 0.7f)
                    {
                        RotateQuadInPlace(0.03f * GameEngine.GetSpeedOffset());
                    }
                }
            }

            // The ticker is drawn only when online and not on the intro, challenge-versus or
            // loading screens. That is stricter than the condition Update uses.
            if (ProfileManager.Instance.GetIsOnline())
            {
                if ((CurrentScreenIdx != (int)SCREEN_IDS.INTRO_SCREEN_ID)
                    && (CurrentScreenIdx != (int)SCREEN_IDS.CHALLENGE_VS_SCREEN_ID)
                    && (CurrentScreenIdx != (int)SCREEN_IDS.LOADING_SCREEN_ID))
                {
                    if (tickerEnabled)
                    {
                        ticker.Draw(sb);
                    }
                }
            }

            // The control-hint image sits at (252, 0), under the mouse areas tested in Update. It
            // shows gamepad or keyboard art according to GameEngine.USE_GAMEPAD_ICONS.
            if ((CurrentScreenIdx != (int)SCREEN_IDS.INTRO_SCREEN_ID)
                && (CurrentScreenIdx != (int)SCREEN_IDS.REGISTER_SCREEN_ID)
                && (CurrentScreenIdx != (int)SCREEN_IDS.CHALLENGE_VS_SCREEN_ID) 
                && (CurrentScreenIdx != (int)SCREEN_IDS.LOADING_SCREEN_ID))
            {
                if (GameEngine.USE_GAMEPAD_ICONS)
                {
                    MediaManager.Instance.ContentList[controlHintsController].spriteContainer.Draw(sb,
                               new Vector2(252f, 0f), Color.White, 0f, Vector2.Zero, 1f);
                }
                else
                {
                    MediaManager.Instance.ContentList[controlHintsKeyboard].spriteContainer.Draw(sb,
                               new Vector2(252f, 0f), Color.White, 0f, Vector2.Zero, 1f);

                }
            }

            if (ProfileManager.Instance.GetIsOnline())
			{
                if ((CurrentScreenIdx != (int)SCREEN_IDS.CHALLENGE_VS_SCREEN_ID) && (CurrentScreenIdx != (int)SCREEN_IDS.LOADING_SCREEN_ID))
                {
                    friendsOnlineDisplay.Draw();
                }
			}

            if (challengeResultsPopupQueue.Count > 0)
            {
                challengeResults.Draw();
            }

            if (currentPopup != null)
            {
                currentPopup.Draw(sb);
            }

            if (currentPopup == null)
            {
                HelpManager.Instance.Draw();
            }

            if (autoAudioOffset.IsActive())
            {
                autoAudioOffset.Draw();
            }

            // The tutorial prompt is drawn last, full screen from the origin, so it covers
            // everything else.
            if (MainMenuScreen.showingTutorialPop)
            {
                Sprite sprite = MediaManager.Instance.ContentList[MainMenuScreen.tutorialPop].spriteContainer;
                sprite.Draw(sb, Vector2.Zero, Color.White, 0f, Vector2.Zero, 1f);
            }
        }

        /// <summary>
        /// The outgoing screen's OnScreenExit runs only when the current index is a real list
        /// position, so the level select gets no exit call here. The new screen's OnScreenLoad runs
        /// before CurrentScreenIdx changes, so during that call the old index is still current. Any
        /// id other than LEVEL_SELECT_ID must be a valid list position.
        /// </summary>
        public void GoToScreenId(int id)
        {
            if (CurrentScreenIdx >= 0 && CurrentScreenIdx < menuScreens.Count)
            {
                menuScreens[CurrentScreenIdx].OnScreenExit();
            }

            if (id == LEVEL_SELECT_ID)
            {
                levelSelectScreen.OnScreenLoad();
            }
            else
            {
                menuScreens[id].OnScreenLoad();
            }
            CurrentScreenIdx = id;
        }

        /// <summary>
        /// While the friends HUD has focus, it receives confirm instead of the menus. On the level
        /// select, confirm always plays the confirm sound and starts the level.
        /// </summary>
        public void ConfirmButtonPressed()
        {
			if (!friendsOnlineDisplay.hasFocus)
			{
                if (CurrentScreenIdx == LEVEL_SELECT_ID)
                {
                    SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.CONFIRM_LEVEL);
                    levelSelectScreen.StartLevel();
                }
                else
                {
                    if (menuScreens[CurrentScreenIdx].GetIsInputEnabled(INPUT_ACTION.CONFIRM))
                    {
                        // The screen is captured before any transition, so OnSelection below goes
                        // to the screen the press happened on, not the one just entered.
                        int curScreenId = CurrentScreenIdx;
                        int nextId = menuScreens[curScreenId].GetNextScreenID();

                        // Medals and challenges need the profile to be online. Offline, a
                        // 2.5-second notice appears, there is no transition, and OnSelection is
                        // skipped.
                        if ((nextId == (int)SCREEN_IDS.MEDALS_SCREEN_ID || nextId == (int)SCREEN_IDS.CHALLENGE_SCREEN_ID) 
                            && !ProfileManager.Instance.GetIsOnline())
                        {
                            MenuManager.Instance.CreatePopup( "Please Wait", "Must be online to access this", 2500 );
                        }
                        else
                        {
                            // Expandable options open inside the current screen, and
                            // CurrentScreenIdx does not change.
                            if (nextId == MenuScreen.EXPANDABLE_OPTION)
                            {
                                menuScreens[curScreenId].Expand( nextId );
                            }
                            else if (nextId == MenuScreen.MEDALS_EXPANDABLE_OPTION)
                            {
                                menuScreens[curScreenId].Expand( nextId );
                            }
                            else if (nextId == (int)SCREEN_IDS.EXIT_GAME)
                            {
                                // EXIT_GAME is handled here because it is not a valid screen
                                // position.
                                GameEngine.Instance.ShutDownGame();
                            }
                            else if (nextId != INVALID_MENU_ID)
                            {
                                GoToScreenId(nextId);
                                SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.CONFIRM_SELECTION);
                            }

                            // OnSelection runs for every other outcome, including INVALID_MENU_ID,
                            // where no transition happens.
                            if (curScreenId != LEVEL_SELECT_ID)
                            {
                                menuScreens[curScreenId].OnSelection();
                            }
                        }
                    }
                }
            }
            else
            {
                friendsOnlineDisplay.ConfirmPressed();
            }
        }

        /// <summary>
        /// On the level select, cancel stops the preview music and returns to the main menu without
        /// asking the screen whether cancel is enabled. Elsewhere, the screen's GetPreviousMenu
        /// decides, and INVALID_MENU_ID means stay.
        /// </summary>
        public void CancelButtonPressed()
        {
            if (!friendsOnlineDisplay.hasFocus)
            {
                if (CurrentScreenIdx == LEVEL_SELECT_ID)
                {
                    SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.CANCEL_SELECTION);
                    levelSelectScreen.StopPlayingMusic();
                    GoToScreenId((int)SCREEN_IDS.MAIN_MENU_SCREEN_ID);
                }
                else
                {
                    int prevId = menuScreens[CurrentScreenIdx].GetPreviousMenu();

                    if (prevId != INVALID_MENU_ID)
                    {
                        SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.CANCEL_SELECTION);
                        GoToScreenId(prevId);
                    }
                }
            }
            else
            {
                friendsOnlineDisplay.CancelPressed();
            }
        }

        /// <summary>
        /// The option-change sound plays only when the screen's ScrollLeft reports that something
        /// changed.
        /// </summary>
        public void LeftPressed()
        {
            if (!friendsOnlineDisplay.hasFocus)
            {
                if (CurrentScreenIdx == LEVEL_SELECT_ID)
                {
                    // On the level select, left and right both just toggle the game mode.
                    levelSelectScreen.ToggleGameMode();
                }
                else
                {
                    if (menuScreens[CurrentScreenIdx].GetIsInputEnabled(INPUT_ACTION.LEFT))
                    {
                        if (menuScreens[CurrentScreenIdx].ScrollLeft())
                        {
                            SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.OPTION_CHANGE);
                        }
                    }
                }
            }
            else
            {
                friendsOnlineDisplay.LeftPressed();
            }
        }

        public void RightPressed()
        {
            if (!friendsOnlineDisplay.hasFocus)
            {
                if (CurrentScreenIdx == LEVEL_SELECT_ID)
                {
                    levelSelectScreen.ToggleGameMode();
                }
                else
                {
                    if (menuScreens[CurrentScreenIdx].GetIsInputEnabled(INPUT_ACTION.RIGHT))
                    {
                        if (menuScreens[CurrentScreenIdx].ScrollRight())
                        {
                            SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.OPTION_CHANGE);
                        }
                    }
                }
            }
            else
            {
                friendsOnlineDisplay.RightPressed();
            }
        }

        /// <summary>
        /// Up and down are routed the same way as left and right. On the level select they scroll
        /// the list without playing a sound.
        /// </summary>
        public void UpPressed()
        {
            if (!friendsOnlineDisplay.hasFocus)
            {
                if (CurrentScreenIdx == LEVEL_SELECT_ID)
                {
                    levelSelectScreen.ScrollUp();
                }
                else
                {
                    if (menuScreens[CurrentScreenIdx].GetIsInputEnabled(INPUT_ACTION.UP))
                    {
                        if (menuScreens[CurrentScreenIdx].ScrollUp())
                        {
                            SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.OPTION_CHANGE);
                        }
                    }
                }
            }
            else
            {
                friendsOnlineDisplay.UpPressed();
            }
        }

        public void DownPressed()
        {
            if (!friendsOnlineDisplay.hasFocus)
            {
                if (CurrentScreenIdx == LEVEL_SELECT_ID)
                {
                    levelSelectScreen.ScrollDown();
                }
                else
                {
                    if (menuScreens[CurrentScreenIdx].GetIsInputEnabled(INPUT_ACTION.DOWN))
                    {
                        if (menuScreens[CurrentScreenIdx].ScrollDown())
                        {
                            SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.OPTION_CHANGE);
                        }
                    }
                }
            }
            else
            {
                friendsOnlineDisplay.DownPressed();
            }
        }

        /// <summary>
        /// Delegates to the level select, which also owns regular level starts.
        /// </summary>
        public void PlayCurrentChallenge()
        {
            levelSelectScreen.StartChallenge();
        }

        /// <summary>
        /// Indexes menuScreens directly, so it must not be called while the level select is
        /// current.
        /// </summary>
        public void ResetMenuItemsPosition()
        {
            menuScreens[CurrentScreenIdx].ResetMenuItemsPosition();
        }

        /// <summary>
        /// A challenge whose id is already queued is ignored. That way its points are never added
        /// twice and it never shows twice.
        /// </summary>
        public void SpawnChallengeResults(Challenge challenge)
        {
            for (int i = 0; i < challengeResultsPopupQueue.Count; ++i)
            {
                if (challengeResultsPopupQueue[i].id == challenge.id)
                {
                    return;
                }
            }

            // Points are added to the running total only when the challenge has a winner. The
            // player's own side is chosen by comparing the challenger name with the current
            // profile name.
            if (challenge.winner != "")
            {
                if (challenge.challenger == ProfileManager.Instance.GetCurrentProfileName())
                {
                    ChallengeResults.TOTAL_CP_TO_TALLY += challenge.challengerCP;
                }
                else
                {
                    ChallengeResults.TOTAL_CP_TO_TALLY += challenge.opponentCP;
                }
            }
            challengeResultsPopupQueue.Add(challenge);
        }

        /// <summary>
        /// Removes the head of the queue and takes its points back out of the total, again choosing
        /// the side by the profile name. The queue must not be empty.
        /// </summary>
        public void GoToNextChallengeResutsPop()
        {
            if (challengeResultsPopupQueue[0].challenger == ProfileManager.Instance.GetCurrentProfileName())
            {
                ChallengeResults.TOTAL_CP_TO_TALLY -= challengeResultsPopupQueue[0].challengerCP;
            }
            else
            {
                ChallengeResults.TOTAL_CP_TO_TALLY -= challengeResultsPopupQueue[0].opponentCP;
            }
            challengeResultsPopupQueue.RemoveAt(0);
        }

        /// <summary>
        /// Control-hint image indices, filled in by LoadContent and drawn in Draw.
        /// </summary>
        int controlHintsKeyboard = 0, controlHintsController = 0;
        /// <summary>
        /// Draws and updates the head of challengeResultsPopupQueue. It is created in LoadContent.
        /// </summary>
        ChallengeResults challengeResults;
    }
}
