/*
 * Runs the game's per-frame state machine and keeps the options saved to disk, all through the one
 * shared object that Instance returns. The expected order is Initialize, which takes the Game1,
 * then LoadContent; after that each frame calls Update and the Draw methods, which branch on
 * currentGameState. The first Update runs BootProcess, which creates or reads
 * Config/gameConfig.ini and moves the state to MENU. During IN_GAME, Update advances the rhythm
 * engine, music ducking, the shockwave ripple, the scroll distance and a smoothed, shaking camera,
 * then updates the other managers. Gamepad and configured keyboard input is folded into the
 * Is…Pressed queries, whose meaning changes between menu and in-game states. LoadLevel builds the
 * map and a new player and must come before StartLevel, because the in-game update, draw and input
 * paths dereference that player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Player;
using RhythmDestruction_Windows.Source.Map;
using RhythmDestruction_Windows.Source.Menu;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.Audio;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.UI;
using RhythmDestruction_Windows.Source.Baddy;
using RhythmDestruction_Windows.Source.Baddy.BulletManagement;

using System.Threading;

using System.IO;

namespace RhythmDestruction_Windows.Source.Engine
{
    /// <summary>
    /// Holds both per-frame logic and persisted options. The static field initializer creates the
    /// single shared object, so Instance is usable before Initialize, but almost every method needs
    /// Initialize to have stored the Game1 first.
    /// </summary>
    public class GameEngine
    {
        /// <summary>
        /// Display labels for the top-level menu choices, exposed as constants so every caller
        /// compares against the same text.
        /// </summary>
        public const string ADVENTURE_MODE = "Campaign";
        public const string FREEPLAY_MODE = "Free Play";
        public const string TUTORIAL_MODE = "Tutorial";
        public const string OPTIONS_MODE = "Options";
        public const string EXIT_GAME = "Exit";

        /// <summary>
        /// Selects the branch that Update, Draw, Draw2D and DrawCursor take, which content manager
        /// getContentManager hands out, and how the input queries read the keyboard. Initialize
        /// sets it to BOOT.
        /// </summary>
        public GameState currentGameState;
        /// <summary>
        /// Set by ShutDownGame. Once it is true, every later Update returns true at once and does
        /// no other work.
        /// </summary>
        private bool exitGame;

        /// <summary>
        /// DrawInGame uses the direct low-quality path for LOW and MEDIUM and the render-target
        /// path with the shockwave for HIGH and ULTRA. The numbers 0 to 3 are what the quality
        /// entry in the config file stores.
        /// </summary>
        public enum GRAPHICS_QUALITY
        {
            LOW,
            MEDIUM,
            HIGH,
            ULTRA
        }

        /// <summary>
        /// MENU starts at 1, so the other members are 2 to 6. These numbers are not written to the
        /// config file by this class.
        /// </summary>
        public enum GameState
        {
            MENU = 1,
            IN_GAME,
            STAGE_RESULTS,
            BOOT,
            DANCE_MODE,
            LOADING_LEVEL
        }

        /// <summary>
        /// Static, so the setting is shared by the whole process. BootProcess replaces this default
        /// with the tier read from the config file.
        /// </summary>
        public static GRAPHICS_QUALITY graphicsSettings = GRAPHICS_QUALITY.ULTRA;
        public static bool V_SYNC = false;

        public Thread loadingThread;

        /// <summary>
        /// Frame timing used by SetSpeedOffset, the ripple timing in Update and the Engine3D and
        /// particle draw calls. SetSpeedOffset checks it for null before reading it.
        /// </summary>
        public static GameTime gameTime;

        /// <summary>
        /// Created by LoadLevel. Update's DANCE_MODE and IN_GAME branches, the in-game draw paths
        /// and the input handlers all call into it, so a level must be loaded first.
        /// </summary>
        private PlayerContainer player;

        /// <summary>
        /// Image indices into MediaManager.ContentList, filled by LoadContent. HandleIngameInput
        /// also passes them to RhythmEngine.CheckGrading to identify which button was hit.
        /// </summary>
        public static int A_Button;
        public static int B_Button;
        public static int X_Button;
        public static int Y_Button;
        public static int Start_Button;
        public static int Back_Button;
        public static int LEFT_Button;
        public static int RIGHT_Button;
        public static int UP_Button;
        public static int DOWN_Button;
        public static int START_Button;
        public static int SELECT_Button;
        /// <summary>
        /// Image indices of the six ring particle sprites, appended in the order ring_0 to ring_5
        /// by LoadContent. Initialize must create the list first, and each further LoadContent call
        /// appends another six entries.
        /// </summary>
        public List<int> RING_IDS;
        public static int KEYBOARD = 0;
        public static int GAMEPAD = 1;
        public static float ENEMY_SCALE = 0.75f;
        /// <summary>
        /// Read from the controllerType entry at boot, where any nonzero number counts as true, and
        /// saved back as 0 or 1.
        /// </summary>
        public static bool USING_GAMEPAD = false;
        /// <summary>
        /// Key bindings held as integers. Initialize creates this object, BootProcess overwrites
        /// its fields from the config file, and WriteOptionsToGameConfig saves them back.
        /// </summary>
        public InputControlSettings playerControls;
        public static bool USE_GAMEPAD_ICONS = false;
        private const string SHOW_BTN_ICONS = "buttonType";

        /// <summary>
        /// True when any menu input was seen on the previous frame. HandleMenuInput fires a menu
        /// action only while this is false, so a button that keeps reporting pressed acts once.
        /// </summary>
        private bool menuInputBuffered = false;

        public WorldBackground worldBackground;

        private Game1 game;
        /// <summary>
        /// Config-file keys. GetOptionFromConfigFile looks for this exact text, so the writers in
        /// WriteOptionsToGameConfig and BootProcess must spell each key the same way and follow it
        /// with '='.
        /// </summary>
        private const string CONTROLLER_TYPE = "controllerType";
        private const string MASTERVOLUME = "masterVolume";
        private const string MUSICVOLUME = "musicVolume";
        private const string FXVOLUME = "fxVolume";
        private const string FULL_SCREEN = "fullScreen";
        private const string RESOLUTION = "resolution";
        private const string DEFAULT_LOGIN = "defaultLogin";
        private const string DEFAULT_PASSWORD = "defaultPassword";
        private const string LOGIN_AUTOMATICALLY = "loginAutomatically";
        private const string DEFAULT_OFFLINE_PROFILE = "defaultOffLineProfile";
        private const string UNLOCKS = "unlocks";

        private const string MOVE_LEFT = "moveLeft";
        private const string MOVE_RIGHT = "moveRight";
        private const string MOVE_UP = "moveUp";
        private const string MOVE_DOWN = "moveDown";
        private const string ATTACK_LEFT = "attackLeft";
        private const string ATTACK_RIGHT = "attackRight";
        private const string ATTACK_UP = "attackUp";
        private const string ATTACK_DOWN = "attackDown";
        private const string SPRINT = "sprint";

        private const string CHALLENGE_TYPE = "defaultChallengeType";
        private const string SEARCH_RADIUS = "defaultSearchRadius";

        private const string SHOW_TUTORIAL = "showTutorial";
        private const string SHOW_CALIBRATION = "showCalibration";
        private const string PENDING_TUTORIAL = "showPendingTutorial";
        private const string COMPLETED_TUTORIAL = "showCompletedTutorial";
        private const string CREATE_TUTORIAL = "showCreateTutorial";

        private const string BLOOM_STRING = "bloomEnabled";
        private const string LIGHTING_STRING = "lightsEnabled";
        private const string AUDIO_OFFSET_STRING = "audioOffset";
        private const string VSYNC_STRING = "vsync";
        private const string QUALITY_STRING = "quality";
        private const string BRIGHTNESS_STRING = "brightness";
        private const string SKINS_STRING = "skins";
        private const string WEB_SERVER = "webServer";
        /// <summary>
        /// Filled by BootProcess from the profile entries. AUTOLOGIN becomes true only when a login
        /// name is stored and loginAutomatically parses to a nonzero number, and this class never
        /// sets it back to false.
        /// </summary>
        public bool AUTOLOGIN = false;
        public string DEFAULTLOGIN = "";
        public string DEFAULTPW = "";
        public List<String> wallLabelsWeTouched = new List<String>();
        public bool isGamePaused = false;
        public bool cameraPanningEnabled = true;
        /// <summary>
        /// Music ducking state. ReduceAudio sets reduceAudio and the TickCount at which ducking
        /// started, and Update moves audioOffset, a multiplier on the level's music volume, down
        /// toward 0.8 and later back up to 1.
        /// </summary>
        public bool reduceAudio = false;
        public float audioOffset = 1f;
        public int audioModTimeStart = -1;
        public int AA_QUALITY = 4;
        public bool POST_PROCESSING_ENABLED = true;
        public bool BLOOM_ENABLED = true;
        public bool LIGHTS_ENABLED = true;
        /// <summary>
        /// Created when the type is first used, so Instance never returns null. The constructor
        /// does nothing, and real setup waits for Initialize.
        /// </summary>
        private static GameEngine gameEngineInstance = new GameEngine();
        /// <summary>
        /// Keeps ShowReconnectPopup to one connection-lost popup at a time. Both popup buttons
        /// clear it.
        /// </summary>
        private bool showingReconnect = false;

        /// <summary>
        /// ULTRA is shown as "Max". The return after the switch is reached only for a value outside
        /// the four members.
        /// </summary>
        public string GetQualityDescription()
        {
            switch (graphicsSettings)
            {
                case GRAPHICS_QUALITY.LOW:
                    return "Low";
                case GRAPHICS_QUALITY.MEDIUM:
                    return "Medium";
                case GRAPHICS_QUALITY.HIGH:
                    return "High";
                case GRAPHICS_QUALITY.ULTRA:
                    return "Max";
            }
            return "Low";
        }

        /// <summary>
        /// Master and music are 0 to 100 percentages that are multiplied together and scaled to a
        /// ceiling of 0.12. For example, master 100 and music 50 give 1 × 0.5 × 0.12 = 0.06.
        /// </summary>
        public float GetMusicVolume()
        {
            float totalMsc = (float)this.masterVolume;
            float ratio = (float)this.musicVolume;
            return totalMsc * 0.01f * (ratio * 0.01f) * 0.12f;
        }

        /// <summary>
        /// Same scheme as GetMusicVolume but with a ceiling of 0.15. For example, master 80 and fx
        /// 100 give 0.8 × 1 × 0.15 = 0.12.
        /// </summary>
        public float GetSoundFXVolume()
        {
            float totalFX = (float)this.masterVolume;
            float ratio = (float)this.fxVolume;

            return totalFX * 0.01f * (ratio * 0.01f) * 0.15f;
        }

        public bool DrawShadows
        {
            set
            {
                drawShadows = value;
            }
            get
            {
                return drawShadows;
            }
        }

        public bool ScrollWorld
        {
            set
            {
                bScrollWorld = value;
            }
            get
            {
                return bScrollWorld;
            }
        }

        public static GameEngine Instance
        {
            get
            {
                return gameEngineInstance;
            }
        }

        /// <summary>
        /// makingRipple gates both the per-frame advance in Update and the shockwave pass in
        /// DrawInGameHighQuality. ripplePosition is in screen pixels, because the draw divides it
        /// by the screen size.
        /// </summary>
        private bool makingRipple = false;
        private bool drawShadows = false;
        private Vector2 ripplePosition = new Vector2();

        /// <summary>
        /// Loaded last in LoadContent. Its xcenter, ycenter, width and mag parameters are set on
        /// every high-quality frame while a ripple runs.
        /// </summary>
        private Effect shockEffect;


        /// <summary>
        /// UpdateResolution builds rTarg and windowTarg. DrawInGameHighQuality renders the world
        /// into rTarg and keeps it in screenCap as the source for the copy and shockwave passes.
        /// </summary>
        public Texture2D screenCap;
        public Texture2D hyperSectionTexture;
        public RenderTarget2D rTarg;
        public RenderTarget2D windowTarg;

        /// <summary>
        /// Stays -1 until LoadContent loads the cursor image, and DrawCursor skips the cursor while
        /// it is -1.
        /// </summary>
        private int mouseCursor = -1;
        /// <summary>
        /// Ripple animation counters that the ripple methods reset to 0. alphaFrame grows by
        /// alphaFrameDelta per speed-scaled frame and feeds both the shader width and the fading
        /// magnitude. deltaFrame grows with elapsed seconds.
        /// </summary>
        private double deltaFrame = 0;
        private double alphaFrame = 0;

        private bool canPause = true;

        /// <summary>
        /// Percentages from 0 to 100. BootProcess overwrites them, and GetMusicVolume and
        /// GetSoundFXVolume turn them into playback gains.
        /// </summary>
        private int masterVolume = 100;
        private int musicVolume = 100;
        private int fxVolume = 100;

        /// <summary>
        /// These defaults match the small ripple. rippleSize counts down by rippleDissipate per
        /// speed-scaled frame, and reaching zero ends the ripple and restores it to maxRippleSize.
        /// </summary>
        private float alphaFrameDelta = 0.0025f;
        private float maxRippleSize = 6.5f;
        private float rippleSize = 6.5f;
        private float rippleWidth = 0.75f;
        private float rippleDissipate = 0.12f;

        private bool updateCameraPos = true;

        /// <summary>
        /// Starts at 0 and is set by AddCameraShake. Update turns it into -1 once it decays below
        /// 0.025, and -1 is the "no shake" marker that lets the leftover offset settle to zero.
        /// </summary>
        private float cameraShakeIntensity = 0f;
        public float cameraShakeAmount = 0f;
        public Vector3 cameraShakeOffset = Vector3.Zero;
        /// <summary>
        /// Backs ScrollWorld. Update's IN_GAME branch does no world work until this is true.
        /// </summary>
        private bool bScrollWorld;

        private float fWorldYOffset;

        /// <summary>
        /// Lets the boost sound play once per sprint hold. It is set again whenever the sprint
        /// binding is released.
        /// </summary>
        private bool playBoostSound = true;

        /// <summary>
        /// Menu auto-repeat for up. startHoldingUp holds the TickCount at which holding began, or
        /// -1 when up is not held. forceUpActionTime is the wait before the next repeat; it starts
        /// at 250 ms and shrinks by 50 ms per repeat down to 100 ms.
        /// </summary>
        private bool upPressed = false;
        private int startHoldingUp = -1;
        private int forceUpActionTime = 250;

        private int startHoldingDown = -1;
        private int forceDownActionTime = 250;

        private bool downPressed = false;

        /// <summary>
        /// leftPressed, rightPressed, upPressed and downPressed latch while the in-game keyboard
        /// binding is held, so a buffered query reports only the first frame of a press.
        /// </summary>
        private bool leftPressed = false;

        private bool rightPressed = false;

        /// <summary>
        /// TickCount of the last mini explosion, which DrawBeamFromPlayerToEnemy uses to allow at
        /// most one every 150 ms.
        /// </summary>
        private int lastMinExplosion = 0;

        public static float RING_SPEED = 0.04F;
        /// <summary>
        /// Frame-time multiplier set by SetSpeedOffset. It equals 1 at about 17.5 ms per frame, so
        /// the per-frame steps in Update roughly track real time; 60 fps gives about 0.95 and 30
        /// fps about 1.9.
        /// </summary>
        public static float speedOffset = 1f;

        public static float SPEED_OFFSET = 1.0F;
        /// <summary>
        /// True only during the single Update in which the left button is first seen down.
        /// bufferLeftMouseClick remembers that this press has already been reported.
        /// </summary>
        public static bool leftMouseClicked = false;
        private static bool bufferLeftMouseClick = false;

        public GameEngine()
        {

        }

        ~GameEngine()
        {

        }

        public GraphicsDevice getMainGraphicsDevice()
        {
            return game.GraphicsDevice;
        }

        public GraphicsDeviceManager getMainGraphicsManager()
        {
            return game.GraphicsDeviceManager;
        }

        public SpriteBatch getMainSpriteBatch()
        {
            return game.SpriteBatch;
        }

        /// <summary>
        /// Returns the in-game content manager while a level is loading or playing, so level assets
        /// can be dropped together by InitializeInGameContentManager. Other states get the shared
        /// manager. LoadLevel switches the state first, so its loads land in the in-game manager.
        /// </summary>
        public ContentManager getContentManager()
        {
            if (currentGameState == GameState.IN_GAME || currentGameState == GameState.LOADING_LEVEL)
            {
                return game.InGameContentManager;
            }
            else
            {
                return game.ContentManager;
            }
        }

        /// <summary>
        /// Unloads every asset the old in-game manager loaded, then replaces it with a new manager
        /// rooted at "Content". Asset references obtained from the old manager must not be used
        /// after this call.
        /// </summary>
        public void InitializeInGameContentManager()
        {
            game.InGameContentManager.Unload();
            game.InGameContentManager = new ContentManager(game.Services, "Content");
        }

        /// <summary>
        /// Must run once before LoadContent and Update. It stores the Game1 that the content, draw
        /// and device helpers dereference, initializes the other singletons, sets BOOT so the first
        /// Update runs BootProcess, and creates RING_IDS and playerControls for later code to fill.
        /// </summary>
        public void Initialize(Game1 g)
        {
            this.game = g;

            LevelGoalManager.Instance.Initialize();
            RhythmEngine.Instance.Initialize();
            MapManager.Instance.Initialize();

            SoundEngine.Instance.Initialize();
            ParticleEngine.Instance.Initialize(game);
            BulletManager.Instance.Initialize();

            Engine3D.Instance.Initialize();

            worldBackground = new WorldBackground();

            currentGameState = GameState.BOOT;

            RING_IDS = new List<int>();
            menuInputBuffered = false;
            exitGame = false;

            playerControls = new InputControlSettings();
        }

        /// <summary>
        /// Only raises a flag; the work happens when the next Update sees it and returns true.
        /// </summary>
        public void ShutDownGame()
        {
            exitGame = true;
        }

        /// <summary>
        /// Runs in BOOT in the usual order, so getContentManager returns the shared manager and
        /// these assets outlive level changes. Each LoadImage call returns an index into
        /// MediaManager.ContentList, and that index is stored in a static field or list for later
        /// drawing and grading.
        /// </summary>
        public void LoadContent()
        {
            X_Button = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                "Buttons\\button_x", 1, 50, 50, 0.75f);

            A_Button = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                "Buttons\\button_a", 1, 50, 50, 0.75f);

            Y_Button = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                "Buttons\\button_y", 1, 50, 50, 0.75f);

            B_Button = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                "Buttons\\button_b", 1, 50, 50, 0.75f);

            LEFT_Button = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                "Buttons\\left", 1, 50, 50, 0.75f);

            DOWN_Button = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                "Buttons\\down", 1, 50, 50, 0.75f);

            UP_Button = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                "Buttons\\up", 1, 50, 50, 0.75f);

            RIGHT_Button = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                "Buttons\\right", 1, 50, 50, 0.75f);

            START_Button = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                "Buttons\\button_start", 1, 50, 50, 0.75f);

            SELECT_Button = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                "Buttons\\button_back", 1, 50, 50, 0.75f);

            // Six 400×400 ring sprites. Their indices are appended to RING_IDS in this order, so
            // ring_0 is at index 0 of the list.
            RING_IDS.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                "Particles\\ring_0", 1, 400, 400, 1f));
            RING_IDS.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                "Particles\\ring_1", 1, 400, 400, 1f));
            RING_IDS.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                "Particles\\ring_2", 1, 400, 400, 1f));
            RING_IDS.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                "Particles\\ring_3", 1, 400, 400, 1f));
            RING_IDS.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                "Particles\\ring_4", 1, 400, 400, 1f));
            RING_IDS.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                "Particles\\ring_5", 1, 400, 400, 1f));

            mouseCursor = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                "MenuItems\\cursor", 1, 1, 1, 1f);

            Bullet.bulletImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(),
                "Particles\\bullet", 1, 1, 1, 1f);

            Program.game.Res.LoadContent();

            SoundEffectManager.Instance.LoadContent();

            PowerupManager.Instance.Initialize();

            // The bullet sprite indices are set after PowerupManager.Initialize and before
            // BulletManager.LoadContent runs further down.
            BulletManager.Instance.NormalBulletSpriteIndex = MediaManager.Instance.LoadImage(
                GameEngine.Instance.getContentManager(), "Particles\\sphere", 1, 16, 16, 1f);

            BulletManager.Instance.MissileBulletSpriteIndex = MediaManager.Instance.LoadImage(
                GameEngine.Instance.getContentManager(), "Bullets\\missile", 1, 25, 40, 1f);

            MenuManager.Instance.LoadContent(GameEngine.Instance.getContentManager());
            TextDrawer.LoadFonts(GameEngine.Instance.getContentManager());
            Engine3D.Instance.LoadContent();

            LevelManager.Instance.LoadContent(GameEngine.Instance.getContentManager());

            Hud.Instance.LoadContent();

            BulletManager.Instance.LoadContent();
            ParticleEngine.Instance.LoadContent();
            BaddyManager.Instance.LoadContent(GameEngine.Instance.getContentManager());
            HelpManager.Instance.LoadContent();
            AchievementManager.Instance.InitAchievements();

            // The shockwave shader is the last asset loaded. DrawInGameHighQuality uses it
            // whenever a ripple is active.
            shockEffect = GameEngine.Instance.getContentManager().Load<Effect>("Effects/Shockwave");
        }

        public static float GetSpeedOffset()
        {
            return speedOffset;
        }

        /// <summary>
        /// Sets speedOffset to the last frame's elapsed milliseconds times 0.057; 16.7 ms gives
        /// about 0.95 and 33.3 ms about 1.9. It then picks Wall.DISTANCE_CHECK and
        /// Note.TURNSPEEDMOD from the current frame rate, widening both as the frame rate drops.
        /// </summary>
        public void SetSpeedOffset()
        {
            if (gameTime != null)
            {
                GameEngine.speedOffset = ((float)(gameTime.ElapsedGameTime.TotalMilliseconds)) * 0.057f;
            }

            // The thresholds are strict comparisons, so exactly 45 fps falls into the 0.17 / 1.1
            // tier. Anything at 20 fps or below gets the widest values, 0.5 / 1.75.
            if (Engine3D.Instance.fps > 45f)
            {
                Wall.DISTANCE_CHECK = 0.15f;
                Note.TURNSPEEDMOD = 1f;
            }
            else if (Engine3D.Instance.fps > 30f)
            {
                Wall.DISTANCE_CHECK = 0.17f;
                Note.TURNSPEEDMOD = 1.1f;
            }
            else if (Engine3D.Instance.fps > 25f)
            {
                Wall.DISTANCE_CHECK = 0.2f;
                Note.TURNSPEEDMOD = 1.3f;
            }
            else if (Engine3D.Instance.fps > 20f)
            {
                Wall.DISTANCE_CHECK = 0.3f;
                Note.TURNSPEEDMOD = 1.5f;
            }
            else
            {
                Wall.DISTANCE_CHECK = 0.5f;
                Note.TURNSPEEDMOD = 1.75f;
            }
        }

        public void ShowDeathAnim()
        {
            Hud.Instance.TurnOnDeathOverlay();
        }

        /// <summary>
        /// Passing true starts ducking. Update ends it about 3500 ms after TickCount + timeOffset,
        /// so a positive timeOffset lengthens the duck. Passing false stops ducking, and Update
        /// then raises the music volume back toward 1.
        /// </summary>
        public void ReduceAudio(bool val, int timeOffset)
        {
            reduceAudio = val;
            audioModTimeStart = Environment.TickCount + timeOffset;
        }

        public static float MAX_FPS { get; set; }

        /// <summary>
        /// Rebuilds both full-screen render targets at the size from Program.game.Res, using the
        /// back buffer's surface format, depth format and multisample count. It must run before
        /// DrawInGameHighQuality, which renders into rTarg.
        /// </summary>
        public void UpdateResolution()
        {
            MAX_FPS = 0.0f;

            PresentationParameters pp = getMainGraphicsDevice().PresentationParameters;
            SurfaceFormat format = pp.BackBufferFormat;

            rTarg = new RenderTarget2D(
            getMainGraphicsDevice(),
                Program.game.Res.ScreenWidth,
                Program.game.Res.ScreenHeight,
            false,
            format,
            getMainGraphicsDevice().PresentationParameters.DepthStencilFormat,
            getMainGraphicsDevice().PresentationParameters.MultiSampleCount,
            RenderTargetUsage.PreserveContents);

            windowTarg = new RenderTarget2D(
            getMainGraphicsDevice(),
                Program.game.Res.ScreenWidth,
                Program.game.Res.ScreenHeight,
            false,
            format,
            getMainGraphicsDevice().PresentationParameters.DepthStencilFormat,
            getMainGraphicsDevice().PresentationParameters.MultiSampleCount,
            RenderTargetUsage.PreserveContents);
        }

        public void SetController(int controllerType)
        {
            // Clears USING_GAMEPAD.
            USING_GAMEPAD = false;
        }

        public void UnloadContent()
        {
            SoundEngine.Instance.UnloadContent();
        }

        public void ShowReconnectPopup()
        {
            // Shorthand for the first-time message, with a jump to the main menu and no relogin
            // callback.
            ShowReconnectPopup(true, true, null);
        }

        /// <summary>
        /// Does nothing while a reconnect popup is already showing. firstTime only picks the
        /// message text, and goBackToMainMenu sends the menu to the main screen as the popup opens.
        /// </summary>
        public void ShowReconnectPopup(bool firstTime, bool goBackToMainMenu, Game1.CALLBACK cb)
        {
            if (!showingReconnect)
            {
                showingReconnect = true;
                List<PopupButton> buttons = new List<PopupButton>();

                PopupButton btn = new PopupButton("Connect");
                // Closes the popup, shows a wait popup, and raises Game1's relogin and ping flags,
                // storing cb on the game so it is available once the relogin completes.
                btn.callback = () =>
                {
                    showingReconnect = false;
                    MenuManager.Instance.ClosePopup();

                    // First show then we reconnect

                    List<PopupButton> pButtons = new List<PopupButton>();

                    // The wait popup is created with no buttons. It stays open until other code
                    // closes it.
                    MenuManager.Instance.CreatePopup("Please wait...", "Logging in", pButtons);

                    Game1.ATTEMPT_RELOGIN = true;

                    Program.game.RELOGIN_CB = cb;

                    Game1.FORCE_PING = true;
                };
                buttons.Add(btn);

                btn = new PopupButton("Offline");
                // Switches to offline play through Program.game and clears the guard so a later
                // loss can show the popup again.
                btn.callback = () =>
                {
                    showingReconnect = false;
                    Program.game.GoOffline();
                };
                buttons.Add(btn);

                MenuManager.Instance.CreatePopup("Connection Lost", firstTime ? "Connection lost. Connect or continue offline?" : "Unable to connect. Try again?", buttons);

                if (goBackToMainMenu)
                {
                    MenuManager.Instance.GoToScreenId((int)MenuManager.SCREEN_IDS.MAIN_MENU_SCREEN_ID);
                }
            }
        }

        /// <summary>
        /// Edge detector run at the start of every Update. leftMouseClicked is true only on the
        /// first frame the button is seen down and false while it stays held, and the latch clears
        /// on release. When Game1.MOUSE_ENABLED is false it is always false.
        /// </summary>
        public void LeftMouseJustClick()
        {
            if (Game1.MOUSE_ENABLED)
            {
                if (!bufferLeftMouseClick && Mouse.GetState().LeftButton == ButtonState.Pressed)
                {
                    leftMouseClicked = true;
                    bufferLeftMouseClick = true;
                }
                else if (Mouse.GetState().LeftButton == ButtonState.Released)
                {
                    bufferLeftMouseClick = false;
                    leftMouseClicked = false;
                }
                else
                {
                    leftMouseClicked = false;
                }
            }
            else
            {
                leftMouseClicked = false;
            }
        }

        public void RippleThatBitch(Vector2 pos)
        {
            // Small-ripple shorthand.
            RippleThatBitch(pos, false);
        }

        /// <summary>
        /// Ignored while a ripple is running, so an active ripple is never restarted or moved. At
        /// speedOffset 1 the large ripple starts at 12.5 and loses 0.22 per frame, lasting 57
        /// frames; the small one starts at 6.5 and loses 0.12, lasting 55 frames.
        /// </summary>
        public void RippleThatBitch(Vector2 ripplePos, bool large)
        {
            if (!makingRipple)
            {
                if (large)
                {
                    alphaFrameDelta = 0.0055f;
                    maxRippleSize = 12.5f;
                    rippleSize = 12.5f;
                    rippleWidth = 1.75f;
                    rippleDissipate = 0.22f;
                }
                else
                {
                    alphaFrameDelta = 0.0025f;
                    maxRippleSize = 6.5f;
                    rippleSize = 6.5f;
                    rippleWidth = 0.75f;
                    rippleDissipate = 0.12f;
                }

                deltaFrame = 0;
                alphaFrame = 0;
                ripplePosition = ripplePos;
                makingRipple = true;
            }
        }

        /// <summary>
        /// Returns true only after ShutDownGame has run, and false otherwise. Event and mouse-click
        /// state advance every frame before the state switch. Each branch except BOOT calls
        /// Input.Update itself before reading input.
        /// </summary>
        public bool Update(GameTime gt)
        {
            if (exitGame)
            {
                return true;
            }

            EventManager.Instance.Update();
            LeftMouseJustClick();

            switch (currentGameState)
            {
                case GameState.BOOT:
                    // BootProcess reads the config once, and moving straight to MENU keeps it from
                    // running again.
                    BootProcess();
                    currentGameState = GameState.MENU;
                    break;

                case GameState.DANCE_MODE:
                    Input.Update();
                    // A rhythm status of 1 moves the game to the results state, but the player
                    // update and input still run in that same frame.
                    if (RhythmEngine.Instance.Update() == 1)
                    {
                        currentGameState = GameState.STAGE_RESULTS;
                    }
                    player.Update();
                    HandleIngameInput();
                    break;

                case GameState.IN_GAME:
                    Input.Update();
                    if (ScrollWorld)
                    {
                        // LoadLevel sets -9999 as an "unset" marker, and the first scrolling frame
                        // replaces it with 0.
                        if (Engine3D.Instance.StartingPosition == -9999f)
                        {
                            Engine3D.Instance.StartingPosition = 0f;
                        }

                        // Status 1 ends the stage. Only status 0 runs the world update below, so
                        // any other value skips gameplay for this frame.
                        int rhythmStatus = RhythmEngine.Instance.Update();
                        if (rhythmStatus == 1)
                        {
                            currentGameState = GameState.STAGE_RESULTS;
                        }
                        else if (rhythmStatus == 0)
                        {
                            // While ducking, the music multiplier falls by 0.065 per speed-scaled
                            // frame to a floor of 0.8, which takes 4 frames from 1. After 3500 ms
                            // past audioModTimeStart, ducking stops. Recovery then adds 0.01 per
                            // frame, about 20 frames from 0.8 back to 1.
                            if (reduceAudio)
                            {
                                audioOffset = Math.Max(0.8f, audioOffset - 0.065f * GetSpeedOffset());
                                // The loaded level's file name selects which music track gets the
                                // new volume.
                                SoundEngine.Instance.ModifyMusicVolume(LevelManager.Instance.loadedLevel.fileName, audioOffset);
                                if (Environment.TickCount - audioModTimeStart > 3500)
                                {
                                    audioModTimeStart = -1;
                                    reduceAudio = false;
                                }
                            }
                            else if (audioOffset < 1f)
                            {
                                audioOffset = Math.Min(1f, audioOffset + 0.01f * GetSpeedOffset());
                                SoundEngine.Instance.ModifyMusicVolume(LevelManager.Instance.loadedLevel.fileName, audioOffset);
                            }

                            // Advances the ripple. Its strength is rippleSize minus alphaFrame, so
                            // it fades as both change, and reaching zero resets rippleSize and
                            // clears makingRipple so the next ripple request is accepted.
                            if (makingRipple)
                            {
                                deltaFrame += gameTime.ElapsedGameTime.TotalSeconds * 2d * GetSpeedOffset();
                                alphaFrame += alphaFrameDelta * GetSpeedOffset();
                                rippleSize -= rippleDissipate * GetSpeedOffset();

                                if (RhythmEngine.Instance.GetIsAsteroidFieldActive())
                                {
                                    // During the asteroid field the ripple centre drifts down the
                                    // screen by 6 pixels per speed-scaled frame.
                                    ripplePosition.Y += 6f * GetSpeedOffset();
                                }

                                if (rippleSize <= 0f)
                                {
                                    alphaFrame = 0;
                                    rippleSize = maxRippleSize;
                                    makingRipple = false;
                                }
                            }

                            // Scroll distance accumulated over every speed change up to now
                            double msIn = RhythmEngine.Instance.getMSecIn();
                            // Integrates scroll speed over song time: each change lasts from the
                            // previous end to the next change's msIn, and the change containing
                            // the current time ends at msIn. Each segment adds -(ms × 0.001 ×
                            // speed × 0.75). For example, with changes at 0 ms speed 4 and 2000 ms
                            // speed 8 and msIn 3000, the total is -6 + -6 = -12. An empty change
                            // list leaves the distance at 0 and the current speed unchanged.
                            float scrollDistance = 0f;
                            int lastChangeTime = 0;
                            int numChanges = RhythmEngine.Instance.scrollSpeedChanges.Count;
                            for (int i = 0; i < numChanges; i++)
                            {
                                ScrollSpeedObject speedChange = RhythmEngine.Instance.scrollSpeedChanges[i];
                                float speed = speedChange.speed;
                                int changeEnd = speedChange.msIn;
                                bool reachedCurrent = false;

                                // The last change has no successor, so it always runs up to the
                                // current time and becomes the current speed.
                                if (i == numChanges - 1)
                                {
                                    reachedCurrent = true;
                                    changeEnd = (int)msIn;
                                }
                                else if (changeEnd < msIn)
                                {
                                    // An already-started change lasts until the next one begins,
                                    // clipped to the current time if the next one is still ahead.
                                    changeEnd = RhythmEngine.Instance.scrollSpeedChanges[i + 1].msIn;
                                    if (changeEnd > msIn)
                                    {
                                        changeEnd = (int)msIn;
                                        reachedCurrent = true;
                                    }
                                }
                                else
                                {
                                    // Reached when this entry's msIn is not before the current
                                    // time; it then counts from the previous end up to now and
                                    // becomes the current speed.
                                    changeEnd = (int)msIn;
                                    reachedCurrent = true;
                                }

                                // Negative so that the camera target's Z decreases as the song
                                // plays.
                                scrollDistance += -((changeEnd - lastChangeTime) * 0.001f * (speed * 0.75f));

                                if (reachedCurrent)
                                {
                                    // A current speed of 0 turns off panning, which freezes the
                                    // horizontal camera target below.
                                    RhythmEngine.Instance.currentScrollSpeed = speedChange.speed;
                                    cameraPanningEnabled = speedChange.speed != 0;
                                    break;
                                }

                                lastChangeTime = changeEnd;
                            }

                            // Camera shake
                            if (cameraShakeIntensity != -1f)
                            {
                                // While intensity is at least 0.025, the X offset follows sin of a
                                // phase that advances by intensity × 2 per speed-scaled frame, and
                                // intensity decays by 5% per frame. Starting from 1.0, it drops
                                // under 0.025 after 72 frames.
                                if (cameraShakeIntensity < 0.025f)
                                {
                                    cameraShakeIntensity = -1f;
                                }
                                else
                                {
                                    cameraShakeOffset.X = (float)Math.Sin(cameraShakeAmount);
                                    cameraShakeAmount += cameraShakeIntensity * GetSpeedOffset() * 2f;
                                    cameraShakeIntensity *= 0.95f;
                                }
                            }
                            else
                            {
                                // With no shake running, any leftover offset shrinks by 5% per
                                // frame and snaps to zero once it is inside ±0.025.
                                if (cameraShakeOffset.X > 0.025f || cameraShakeOffset.X < -0.025f)
                                {
                                    cameraShakeOffset.X *= 0.95f;
                                }
                                else
                                {
                                    cameraShakeOffset.X = 0f;
                                }
                            }

                            // With panning on, the target follows the player's X as 0.3 +
                            // sin(x/26) × |x| × 0.5; for example, x = 10 gives about 0.3 + 0.375 ×
                            // 5 ≈ 2.18. With panning off, it starts from the camera's current
                            // target X.
                            float targetX = cameraPanningEnabled ?
                                0.3f + (float)Math.Sin(player.m_Position.X / 26f) * Math.Abs(player.m_Position.X) * 0.5f :
                                Engine3D.Instance.GetCamera().Target.X;

                            // With panning off, the target eases toward zero by 1% per frame,
                            // snaps to zero near it, and jumps to zero while any shake offset is
                            // present.
                            if (!cameraPanningEnabled)
                            {
                                if (cameraShakeOffset.X != 0f)
                                {
                                    targetX = 0f;
                                }
                                else if (targetX < 0.025f && targetX > -0.025f)
                                {
                                    targetX = 0f;
                                }
                                else
                                {
                                    targetX *= 0.99f;
                                }
                            }

                            // Keeps the horizontal target between -5 and 5.5.
                            targetX = MathHelper.Max(-5f, targetX);
                            targetX = MathHelper.Min(5.5f, targetX);

                            float cameraX;
                            // With a shake offset present, the camera jumps straight to the
                            // target. Otherwise it closes 10% of the gap each frame; a target of 2
                            // from a current 0 gives 0.2.
                            if (cameraShakeOffset.X != 0f)
                            {
                                cameraX = targetX;
                            }
                            else
                            {
                                cameraX = Engine3D.Instance.GetCamera().Target.X;
                                cameraX = targetX - (targetX - cameraX) * 0.1f;
                            }

                            float cameraZ = Engine3D.Instance.GetCamera().Target.Z;
                            // Z keeps 90% of the gap to scrollDistance above 40 fps and 70%
                            // otherwise. For example, a current Z of 0 and a target of -12 become
                            // -1.2 at high frame rates.
                            float smoothing = Engine3D.Instance.fps > 40f ? 0.9f : 0.7f;
                            cameraZ = scrollDistance - (scrollDistance - cameraZ) * smoothing;

                            // The shake offset is added after smoothing so it is not damped. Only
                            // its X is set in this class.
                            Engine3D.Instance.GetCamera().Target = new Vector3(cameraX, 0f, cameraZ) + cameraShakeOffset;

                            // World systems update every scrolling frame, but the player and its
                            // input update only while RhythmEngine reports running.
                            BaddyManager.Instance.Update();
                            worldBackground.Update(targetX);
                            BulletManager.Instance.Update();

                            if (RhythmEngine.Instance.IsRunning)
                            {
                                player.Update();
                                HandleIngameInput();
                            }

                            Engine3D.Instance.Update(gameTime);
                            ParticleEngine.Instance.Update(gameTime);
                            PowerupManager.Instance.Update(gameTime);
                            MapManager.Instance.Update();
                            Hud.Instance.Update();
                            LevelGoalManager.Instance.Update();
                        }
                    }
                    break;

                case GameState.LOADING_LEVEL:
                    Input.Update();
                    // While Game1 waits on a ping, the menus neither update nor take input.
                    if (!Game1.WAITING_ON_PING)
                    {
                        MenuManager.Instance.Update();
                        HandleMenuInput();
                    }
                    break;

                case GameState.MENU:
                case GameState.STAGE_RESULTS:
                    Input.Update();
                    if (!Game1.WAITING_ON_PING)
                    {
                        // An open mail UI takes the whole menu update, so the menu beneath it does
                        // not react to input.
                        if (Game1.mailUI.GetVisibility())
                        {
                            Game1.mailUI.Update();
                        }
                        else
                        {
                            MenuManager.Instance.Update();
                            HandleMenuInput();
                        }
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Ignored at 35 fps or below. Otherwise it restarts the shake at phase 0 with the given
        /// intensity, replacing any shake in progress; an intensity below 0.025 ends on the next
        /// Update without moving the camera.
        /// </summary>
        public void AddCameraShake(float intensity)
        {
            if (Engine3D.Instance.fps > 35f)
            {
                cameraShakeAmount = 0f;
                cameraShakeIntensity = intensity;
                cameraShakeOffset = Vector3.Zero;
            }
        }

        public Challenge GetCurrentChallenge()
        {
            // -1 means no challenge is selected. Any other value is used directly as an index into
            // the profile's challenges list.
            if (ProfileManager.Instance.CurrentChallenge != -1)
            {
                return ProfileManager.Instance.challenges[ProfileManager.Instance.CurrentChallenge];
            }

            return null;
        }

        public void Draw()
        {
            // World pass. BOOT draws nothing here, and the menu states go to DrawMenu, which has
            // no body, so menus draw entirely in Draw2D.
            switch (currentGameState)
            {
                case GameState.IN_GAME:
                    DrawInGame();
                    break;
                case GameState.DANCE_MODE:
                    DrawDanceMode();
                    break;
                case GameState.MENU:
                case GameState.STAGE_RESULTS:
                case GameState.LOADING_LEVEL:
                    DrawMenu();
                    break;
            }
        }

        /// <summary>
        /// Draws the cursor image at Game1.mousePosition under the resolution transform, and only
        /// in the menu-like states.
        /// </summary>
        public void DrawCursor()
        {
            switch (currentGameState)
            {
                case GameState.IN_GAME:
                    break;
                case GameState.DANCE_MODE:
                    break;
                case GameState.MENU:
                case GameState.STAGE_RESULTS:
                case GameState.LOADING_LEVEL:
                    game.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, transformMatrix: Program.game.Res.Scale);
                    if (mouseCursor != -1)
                    {
                        MediaManager.Instance.ContentList[mouseCursor].spriteContainer.DrawWholeImage(game.SpriteBatch, Game1.mousePosition);
                    }
                    game.SpriteBatch.End();
                    break;
            }
        }

        public void Draw2D()
        {
            switch (currentGameState)
            {
                case GameState.IN_GAME:
                    DrawInGame2D();
                    break;
                case GameState.DANCE_MODE:
                    break;
                case GameState.MENU:
                case GameState.STAGE_RESULTS:
                case GameState.LOADING_LEVEL:
                    // Achievements draw after the menu in their own batch, so they appear on top
                    // of it.
                    DrawMenu2D();
                    game.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, transformMatrix: Program.game.Res.Scale);
                    AchievementManager.Instance.Draw(game.SpriteBatch);
                    game.SpriteBatch.End();
                    break;
            }
        }

        /// <summary>
        /// Always draws into game.SpriteBatch with the 3D camera, so the caller must have begun
        /// that batch.
        /// </summary>
        public void DrawInGamePlayers(SpriteBatch sb)
        {
            player.Draw(game.SpriteBatch, Engine3D.Instance.GetCamera());
        }

        /// <summary>
        /// Clears to black; the batch between Begin and End draws nothing.
        /// </summary>
        public void DrawDanceMode()
        {
            game.GraphicsDevice.Clear(Color.Black);
            game.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, transformMatrix: Program.game.Res.Scale);
            game.SpriteBatch.End();
        }

        /// <summary>
        /// Draws straight to the current target with no shockwave pass. Background and gas layers
        /// come first, then players, the 3D scene and 2D powerups in one immediate batch. The
        /// powerups' own pass runs outside any batch, then notes and bullets go in a deferred
        /// batch, and particles come last, so each step overdraws the earlier ones.
        /// </summary>
        public void DrawInGameLowQuality()
        {
            game.GraphicsDevice.Clear(Color.Black);
            worldBackground.Draw();

            game.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, transformMatrix: Program.game.Res.Scale);
            GameEngine.Instance.worldBackground.DrawGasLayeras();
            GameEngine.Instance.DrawInGamePlayers(game.SpriteBatch);
            Engine3D.Instance.Draw(gameTime);
            PowerupManager.Instance.Draw2D();
            game.SpriteBatch.End();
            PowerupManager.Instance.Draw();
            game.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, transformMatrix: Program.game.Res.Scale);
            RhythmEngine.Instance.Draw();
            BulletManager.Instance.Draw(game.SpriteBatch);
            game.SpriteBatch.End();

            ParticleEngine.Instance.Draw(gameTime);
        }

        public void DrawInGame()
        {
            // While the asteroid field is fully active and not transitioning in or out, this world
            // pass draws nothing.
            if (!RhythmEngine.Instance.m_AsteroidField.GetIsActive() ||
                RhythmEngine.Instance.m_AsteroidField.IsTransitioningIn() ||
                RhythmEngine.Instance.m_AsteroidField.IsTransitioningOut())
            {
                switch (graphicsSettings)
                {
                    case GRAPHICS_QUALITY.LOW:
                    case GRAPHICS_QUALITY.MEDIUM:
                        DrawInGameLowQuality();
                        break;
                    case GRAPHICS_QUALITY.HIGH:
                    case GRAPHICS_QUALITY.ULTRA:
                        DrawInGameHighQuality();
                        break;
                }
            }
        }

        /// <summary>
        /// One immediate batch under the resolution transform: map background, bullets, rhythm
        /// indicators, 2D notes, debug text when Game1.IS_DEBUG is set, and finally the HUD and
        /// Res.Draw on top.
        /// </summary>
        public void DrawInGame2D()
        {
            game.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, transformMatrix: Program.game.Res.Scale);
            MapManager.Instance.DrawMapBG();
            BulletManager.Instance.Draw(game.SpriteBatch);
            RhythmEngine.Instance.DrawIndicators(game.SpriteBatch);
            RhythmEngine.Instance.Draw2D();

            if (Game1.IS_DEBUG)
            {
                Engine3D.Instance.DrawDebugText(game.SpriteBatch);
            }

            Hud.Instance.Draw();
            Program.game.Res.Draw();
            game.SpriteBatch.End();
        }

        /// <summary>
        /// Renders the world into rTarg with additive blending, then binds the bloom frame target
        /// and copies rTarg into it. While a ripple runs, it draws rTarg again through the
        /// shockwave shader over that copy. Bullets draw last into the bloom target and are not
        /// distorted by the ripple.
        /// </summary>
        public void DrawInGameHighQuality()
        {
            game.GraphicsDevice.SetRenderTarget(rTarg);
            // Clears to black with zero alpha, so pixels nothing draws over stay fully transparent
            // in rTarg.
            game.GraphicsDevice.Clear(new Color(Color.Black, (byte)0));

            worldBackground.Draw();

            // This batch has no resolution transform, unlike the batches around it.
            game.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            GameEngine.Instance.worldBackground.DrawGasLayeras();
            game.SpriteBatch.End();

            game.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive, transformMatrix: Program.game.Res.Scale);
            GameEngine.Instance.DrawInGamePlayers(game.SpriteBatch);
            Engine3D.Instance.Draw(gameTime);
            PowerupManager.Instance.Draw2D();
            game.SpriteBatch.End();
            PowerupManager.Instance.Draw();
            game.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, transformMatrix: Program.game.Res.Scale);
            RhythmEngine.Instance.Draw();
            game.SpriteBatch.End();

            ParticleEngine.Instance.Draw(gameTime);

            // Binding another target ends drawing into rTarg, which lets it be sampled as a
            // texture in the passes below.
            game.GraphicsDevice.SetRenderTarget(game.bloom.FrameTarget);
            screenCap = rTarg;

            // The same rectangle serves as both the destination and the source, so the copy maps
            // pixel for pixel.
            Rectangle screenRect = new Rectangle(0, 0, Program.game.Res.ScreenWidth, Program.game.Res.ScreenHeight);

            game.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, transformMatrix: Program.game.Res.Scale);
            game.SpriteBatch.Draw(screenCap, screenRect, screenRect, Color.White);
            game.SpriteBatch.End();

            if (makingRipple)
            {
                // Converts the ripple centre to 0..1 shader coordinates; for example, (640, 360)
                // on a 1280×720 screen with no 2D offset gives (0.5, 0.5). The Y value is first
                // shifted by Res's 2D position offset.
                float centerX = ripplePosition.X / Program.game.Res.ScreenWidth;
                float centerY = (ripplePosition.Y + (int)Program.game.Res.GetPosition2DOffset().Y) / Program.game.Res.ScreenHeight;

                shockEffect.Parameters["xcenter"].SetValue(centerX);
                shockEffect.Parameters["ycenter"].SetValue(centerY);
                // Width grows with alphaFrame, and magnitude is rippleSize minus alphaFrame. After
                // 10 frames of a small ripple at speedOffset 1, width is 0.025 × 0.75 ≈ 0.019 and
                // magnitude is 6.5 - 1.2 - 0.025 = 5.275.
                shockEffect.Parameters["width"].SetValue((float)alphaFrame * rippleWidth);
                shockEffect.Parameters["mag"].SetValue(rippleSize - (float)alphaFrame);

                // Drawn without the resolution transform, unlike the plain copy above. Each shader
                // pass draws the full captured frame once.
                game.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                foreach (EffectPass pass in shockEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    game.SpriteBatch.Draw(screenCap, screenRect, screenRect, Color.White);
                }
                game.SpriteBatch.End();
            }

            game.SpriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.NonPremultiplied, transformMatrix: Program.game.Res.Scale);
            BulletManager.Instance.Draw(game.SpriteBatch);
            game.SpriteBatch.End();
        }

        public void DrawMenu()
        {
        }

        /// <summary>
        /// If a draw call inside throws, the catch ends the batch so the next Begin does not find
        /// one still open. The exception itself is dropped.
        /// </summary>
        public void DrawMenu2D()
        {
            try
            {
                game.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, transformMatrix: Program.game.Res.Scale);
                game.GraphicsDevice.Clear(Color.Black);
                MenuManager.Instance.Draw(game.SpriteBatch);
                Program.game.Res.Draw();
                game.SpriteBatch.End();
            }
            catch (Exception)
            {
                game.SpriteBatch.End();
            }
        }

        public void MakePlayerShootNote(Note note)
        {
            player.ShootingAnimation(note);
        }

        /// <summary>
        /// Destroys the player first, then starts RhythmEngine's death timer.
        /// </summary>
        public void DestroyPlayer()
        {
            player.DestroyPlayer();
            RhythmEngine.Instance.SetNewDeathTimer();
        }

        /// <summary>
        /// No input is read once the player has zero lives. In the asteroid field, presses only
        /// grade against a button id, with no shooting animation or movement. Otherwise each face
        /// button grades its own id and plays the shooting animation when a note comes back, then
        /// movement and sprint run if the player can move. When several buttons fire in one frame,
        /// pressedNote keeps only the last result.
        /// </summary>
        public void HandleIngameInput()
        {
            if (GetPlayer().GetNumLives() == 0)
            {
                return;
            }

            Note pressedNote = null;

            if (RhythmEngine.Instance.GetIsAsteroidFieldActive())
            {
                // In the asteroid field, A grades as Y_Button, up also grades as Y, left as X and
                // right as B.
                if (IsAPressed(true))
                {
                    pressedNote = RhythmEngine.Instance.CheckGrading(GameEngine.Y_Button);
                }

                if (IsBPressed(true))
                {
                    pressedNote = RhythmEngine.Instance.CheckGrading(GameEngine.B_Button);
                }

                if  (IsXPressed(true))
                {
                    pressedNote = RhythmEngine.Instance.CheckGrading(GameEngine.X_Button);
                }

                if (IsYPressed(true) || IsUpPressed(true))
                {
                    pressedNote = RhythmEngine.Instance.CheckGrading(GameEngine.Y_Button);
                }

                if (IsLeftPressed(true))
                {
                    pressedNote = RhythmEngine.Instance.CheckGrading(GameEngine.X_Button);
                }

                if (IsRightPressed(true))
                {
                    pressedNote = RhythmEngine.Instance.CheckGrading(GameEngine.B_Button);
                }
            }
            else
            {
                if (IsAPressed(true))
                {
                    pressedNote = RhythmEngine.Instance.CheckGrading(GameEngine.A_Button);
                    if (pressedNote != null) player.ShootingAnimation(pressedNote);
                }

                if (IsBPressed(true))
                {
                    pressedNote = RhythmEngine.Instance.CheckGrading(GameEngine.B_Button);
                    if (pressedNote != null) player.ShootingAnimation(pressedNote);
                }

                if(IsXPressed(true))
                {
                    pressedNote = RhythmEngine.Instance.CheckGrading(GameEngine.X_Button);
                    if (pressedNote != null) player.ShootingAnimation(pressedNote);
                }

                if (IsYPressed(true))
                {
                    pressedNote = RhythmEngine.Instance.CheckGrading(GameEngine.Y_Button);
                    if (pressedNote != null) player.ShootingAnimation(pressedNote);
                }

                // Grading above has already run, so a player who cannot move still shoots; only
                // movement and sprint are skipped.
                if (!GetPlayer().GetCanMove())
                {
                    return;
                }

                // Movement uses the unbuffered queries, so holding a direction moves the player
                // every frame.
                if (IsLeftPressed(false))
                {
                    player.MoveLeft(false);
                    player.ExaustAnimation();
                }

                if (IsRightPressed(false))
                {
                    player.MoveRight(false);
                    player.ExaustAnimation();
                }

                if (IsUpPressed(false))
                {
                    player.MoveUp(false);
                    player.ExaustAnimation();
                }

                if (IsDownPressed(false))
                {
                    player.MoveDown(false);
                    player.ExaustAnimation();
                }

                if (IsSprintPressed())
                {
                    if (playBoostSound)
                    {
                        SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.USE_BOOST);
                        playBoostSound = false;
                    }

                    player.SetMaxSpeed(PlayerContainer.SPRINT_SPEED);
                }
                else
                {
                    playBoostSound = true;
                    player.SetMaxSpeed(PlayerContainer.DEFAULT_SPEED);
                }
            }
        }

        /// <summary>
        /// Does nothing while Game1.INPUT_LOCKED is set. MenuManager.HandleInput gets the first
        /// chance, and when it reports input the standard actions are skipped for this frame. A
        /// keyboard direction held in menus reports false between auto-repeats, which clears the
        /// buffer so each repeat fires. A held gamepad button reports true every frame and acts
        /// only once.
        /// </summary>
        public void HandleMenuInput()
        {
            if (Game1.INPUT_LOCKED)
            {
                return;
            }

            // Multi button fix
            bool buttonPressed = false;

            // Messages are not buffered
            buttonPressed = MenuManager.Instance.HandleInput();

            // Input handled by MenuManager still sets the buffer, so releasing it is needed before
            // a standard action can fire.
            if (buttonPressed)
            {
                menuInputBuffered = true;
            }
            else
            {
                // Messages are buffered
                if (IsAPressed(true) || Input.KeyboardKeyJustPressed(Microsoft.Xna.Framework.Input.Keys.Enter))
                {
                    // Every branch sets menuInputBuffered, so at most one action runs per frame,
                    // in the order confirm, cancel, left, right, up, down.
                    if(!menuInputBuffered) MenuManager.Instance.ConfirmButtonPressed();
                    buttonPressed = menuInputBuffered = true;
                }
                else if (IsBPressed(true) || Input.KeyboardKeyJustPressed(Microsoft.Xna.Framework.Input.Keys.Escape))
                {
                    if(!menuInputBuffered) MenuManager.Instance.CancelButtonPressed();
                    buttonPressed = menuInputBuffered = true;
                }

                if (IsLeftPressed(false))
                {
                    if(!menuInputBuffered) MenuManager.Instance.LeftPressed();
                    buttonPressed = menuInputBuffered = true;
                }

                if (IsRightPressed(false))
                {
                    if(!menuInputBuffered) MenuManager.Instance.RightPressed();
                    buttonPressed = menuInputBuffered = true;
                }

                if (IsUpPressed(false))
                {
                    if(!menuInputBuffered) MenuManager.Instance.UpPressed();
                    buttonPressed = menuInputBuffered = true;
                }

                if (IsDownPressed(false))
                {
                    if (!menuInputBuffered) MenuManager.Instance.DownPressed();
                    buttonPressed = menuInputBuffered = true;
                }
            }

            // A frame with no reported input clears the buffer and allows the next action.
            if (!buttonPressed)
            {
                menuInputBuffered = false;
            }
        }

        /// <summary>
        /// Gamepad A counts as just-pressed when buffered and as held otherwise. In MENU and
        /// STAGE_RESULTS, a just-pressed Enter also counts, whatever the buffered flag. In every
        /// other state the keyboard attackDown binding counts, following the buffered flag.
        /// </summary>
        public bool IsAPressed(bool buffered)
        {
            bool retVal = false;

            if (buffered)
            {
                if (Input.GamePadAJustPressed)
                {
                    retVal = true;
                }
            }
            else
            {
                if (Input.GamePadAPressed)
                {
                    retVal = true;
                }
            }

            if (currentGameState == GameState.MENU || currentGameState == GameState.STAGE_RESULTS)
            {
                if (Input.KeyboardKeyJustPressed(Microsoft.Xna.Framework.Input.Keys.Enter))
                {
                    retVal = true;
                }
            }
            else
            {
                if (buffered)
                {
                    if (playerControls.GetIsAttackDownJustPressed())
                    {
                        retVal = true;
                    }
                }
                else
                {
                    if (playerControls.GetIsAttackDownPressed())
                    {
                        retVal = true;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// In menus only gamepad B counts, since HandleMenuInput checks Escape itself. Elsewhere
        /// the attackRight binding also counts, following the buffered flag.
        /// </summary>
        public bool IsBPressed(bool buffered)
        {
            bool retVal = false;

            if (buffered)
            {
                if (Input.GamePadBJustPressed)
                {
                    retVal = true;
                }
            }
            else
            {
                if (Input.GamePadBPressed)
                {
                    retVal = true;
                }
            }

            if (currentGameState == GameState.MENU || currentGameState == GameState.STAGE_RESULTS)
            {

            }
            else
            {
                if (buffered)
                {
                    if (playerControls.GetIsAttackRightJustPressed())
                    {
                        retVal = true;
                    }
                }
                else
                {
                    if (playerControls.GetIsAttackRightPressed())
                    {
                        retVal = true;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Space counts in menus. Elsewhere the attackLeft binding counts, following the buffered
        /// flag.
        /// </summary>
        public bool IsXPressed(bool buffered)
        {
            bool retVal = false;

            if (buffered)
            {
                if (Input.GamePadXJustPressed)
                {
                    retVal = true;
                }
            }
            else
            {
                if (Input.GamePadXPressed)
                {
                    retVal = true;
                }
            }

            if (currentGameState == GameState.MENU || currentGameState == GameState.STAGE_RESULTS)
            {
                if (Input.KeyboardKeyJustPressed(Microsoft.Xna.Framework.Input.Keys.Space))
                {
                    retVal = true;
                }
            }
            else
            {
                if (buffered)
                {
                    if (playerControls.GetIsAttackLeftJustPressed())
                    {
                        retVal = true;
                    }
                }
                else
                {
                    if (playerControls.GetIsAttackLeftPressed())
                    {
                        retVal = true;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// In menus only gamepad Y counts. Elsewhere the attackUp binding also counts, following
        /// the buffered flag.
        /// </summary>
        public bool IsYPressed(bool buffered)
        {
            bool retVal = false;

            if (buffered)
            {
                if (Input.GamePadYJustPressed)
                {
                    retVal = true;
                }
            }
            else
            {
                if (Input.GamePadYPressed)
                {
                    retVal = true;
                }
            }

            if (currentGameState == GameState.MENU || currentGameState == GameState.STAGE_RESULTS)
            {

            }
            else
            {
                if (buffered)
                {
                    if (playerControls.GetIsAttackUpJustPressed())
                    {
                        retVal = true;
                    }
                }
                else
                {
                    if (playerControls.GetIsAttackUpPressed())
                    {
                        retVal = true;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// The gamepad part follows the buffered flag without auto-repeat. In menus, keyboard up or
        /// attackUp counts on the first pressed frame and then repeats while held. In other states,
        /// buffered queries report the up binding only on the first frame through the upPressed
        /// latch, while unbuffered ones report it on every held frame.
        /// </summary>
        public bool IsUpPressed(bool buffered)
        {
            bool retVal = false;

            if (buffered)
            {
                retVal = Input.GamePadUpJustPressed;
            }
            else
            {
                retVal = Input.GamePadUpPressed;
            }

            if (currentGameState == GameState.MENU || currentGameState == GameState.STAGE_RESULTS)
            {
                bool added = false;
                if (startHoldingUp != -1)
                {
                    // The interval shrinks after each repeat. Holding from time 0 fires repeats at
                    // about 250, 450, 600, 700 and 800 ms, then every 100 ms.
                    if (Environment.TickCount - startHoldingUp > forceUpActionTime)
                    {
                        startHoldingUp = Environment.TickCount;
                        added = true;
                        forceUpActionTime -= 50;
                        if (forceUpActionTime < 100)
                        {
                            forceUpActionTime = 100;
                        }
                    }
                }

                if (playerControls.GetIsAttackUpJustPressed() ||
                    playerControls.GetIsUpJustPressed() || added)
                {
                    retVal = true;
                }

                // Starts the hold timer on the first held frame. Releasing both bindings resets
                // the timer and the 250 ms interval.
                if (playerControls.GetIsAttackUpPressed() || playerControls.GetIsUpPressed())
                {
                    if (startHoldingUp == -1)
                    {
                        startHoldingUp = Environment.TickCount;
                    }
                }
                else
                {
                    forceUpActionTime = 250;
                    startHoldingUp = -1;
                }
            }
            else
            {
                if (playerControls.GetIsUpPressed())
                {
                    if ((buffered && !upPressed) || !buffered)
                    {
                        upPressed = true;
                        retVal = true;
                    }
                }
                else
                {
                    upPressed = false;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Reports the held state with no edges or auto-repeat: gamepad up, plus keyboard up or
        /// attackUp in menus, or keyboard up alone in other states.
        /// </summary>
        public bool IsUpHeld()
        {
            bool retVal = false;
            retVal = Input.GamePadUpPressed;
            if (currentGameState == GameState.MENU || currentGameState == GameState.STAGE_RESULTS)
            {
                if (playerControls.GetIsAttackUpPressed() || playerControls.GetIsUpPressed())
                {
                    retVal = true;
                }
            }
            else
            {
                if (playerControls.GetIsUpPressed())
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same scheme as IsUpPressed with its own timer, interval and latch. In menus the
        /// attackDown binding also counts as down.
        /// </summary>
        public bool IsDownPressed(bool buffered)
        {
            bool retVal = false;

            if (buffered)
            {
                retVal = Input.GamePadDownJustPressed;
            }
            else
            {
                retVal = Input.GamePadDownPressed;
            }

            if (currentGameState == GameState.MENU || currentGameState == GameState.STAGE_RESULTS)
            {
                bool added = false;
                if (startHoldingDown != -1)
                {
                    // Same shrinking interval as up: 250, 200, 150, then 100 ms between repeats.
                    if (Environment.TickCount - startHoldingDown > forceDownActionTime)
                    {
                        startHoldingDown = Environment.TickCount;
                        added = true;
                        forceDownActionTime -= 50;
                        if (forceDownActionTime < 100)
                        {
                            forceDownActionTime = 100;
                        }
                    }
                }

                if (playerControls.GetIsAttackDownJustPressed() ||
                    playerControls.GetIsDownJustPressed() || added)
                {
                    retVal = true;
                }

                if (playerControls.GetIsAttackDownPressed() || playerControls.GetIsDownPressed())
                {
                    if (startHoldingDown == -1)
                    {
                        startHoldingDown = Environment.TickCount;
                    }
                }
                else
                {
                    forceDownActionTime = 250;
                    startHoldingDown = -1;
                }
            }
            else
            {
                if (playerControls.GetIsDownPressed())
                {
                    if ((buffered && !downPressed) || !buffered)
                    {
                        downPressed = true;
                        retVal = true;
                    }
                }
                else
                {
                    downPressed = false;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Held state for down, with the same per-state bindings as IsDownPressed and no repeat.
        /// </summary>
        public bool IsDownHeld()
        {
            bool retVal = false;

            retVal = Input.GamePadDownPressed;
            if (currentGameState == GameState.MENU || currentGameState == GameState.STAGE_RESULTS)
            {
                if (playerControls.GetIsAttackDownPressed() || playerControls.GetIsDownPressed())
                {
                    retVal = true;
                }
            }
            else
            {
                if (playerControls.GetIsDownPressed())
                {
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Unlike up and down, menu left has no auto-repeat: keyboard left or attackLeft counts
        /// only on the frame it is first pressed. In game it uses the leftPressed latch the same
        /// way IsUpPressed uses upPressed.
        /// </summary>
        public bool IsLeftPressed(bool buffered)
        {
            bool retVal = false;

            if (buffered)
            {
                retVal = Input.GamePadLeftJustPressed;
            }
            else
            {
                retVal = Input.GamePadLeftPressed;
            }

            if (currentGameState == GameState.MENU || currentGameState == GameState.STAGE_RESULTS)
            {
                if (playerControls.GetIsAttackLeftJustPressed() ||
                    playerControls.GetIsLeftJustPressed())
                {
                    retVal = true;
                }
            }
            else
            {
                if (playerControls.GetIsLeftPressed())
                {
                    if ((buffered && !leftPressed) || !buffered)
                    {
                        leftPressed = true;
                        retVal = true;
                    }
                }
                else
                {
                    leftPressed = false;
                }
            }

            return retVal;
        }

        public int GetPlayerLives()
        {
            return player.GetNumLives();
        }

        /// <summary>
        /// Mirror of IsLeftPressed using the right and attackRight bindings and the rightPressed
        /// latch.
        /// </summary>
        public bool IsRightPressed(bool buffered)
        {
            bool retVal = false;

            if (buffered)
            {
                retVal = Input.GamePadRightJustPressed;
            }
            else
            {
                retVal = Input.GamePadRightPressed;
            }

            if (currentGameState == GameState.MENU || currentGameState == GameState.STAGE_RESULTS)
            {
                if (playerControls.GetIsAttackRightJustPressed() ||
                    playerControls.GetIsRightJustPressed())
                {
                    retVal = true;
                }
            }
            else
            {
                if (playerControls.GetIsRightPressed())
                {
                    if ((buffered && !rightPressed) || !buffered)
                    {
                        rightPressed = true;
                        retVal = true;
                    }
                }
                else
                {
                    rightPressed = false;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Reads only the keyboard sprint binding.
        /// </summary>
        public bool IsSprintPressed()
        {
            bool retVal = false;

            if (playerControls.GetIsSprintPressed())
            {
                retVal = true;
            }

            return retVal;
        }

        public PlayerContainer GetPlayer()
        {
            return player;
        }

        public Vector3 GetPlayersPosition()
        {
            return player.GetWorldPosition();
        }

        public Vector3 GetPlayersVector(int whichPlayer)
        {
            return player.GetVector();
        }

        /// <summary>
        /// Spawns a mini explosion at the translation of the note's first attack wall, or at the
        /// note's own position when it has none. Calls within 150 ms of the previous explosion do
        /// nothing.
        /// </summary>
        public void DrawBeamFromPlayerToEnemy(Note note)
        {
            if (Environment.TickCount - lastMinExplosion > 150)
            {
                lastMinExplosion = Environment.TickCount;
                ParticleEngine.Instance.MiniExplosion(note.attackWallOnRhythm.Count == 0 ? note.Position : note.attackWallOnRhythm[0].matrix.Translation);
            }
        }

        /// <summary>
        /// Maps x over 0..maxX onto one full sine period lifted by halfY, so results fall between 0
        /// and 2 × halfY. For example, x = 0 gives halfY and x = maxX/4 gives 2 × halfY; the int
        /// cast truncates.
        /// </summary>
        private int getNormalizedSine(int x, int halfY, int maxX)
        {
            double period = 2*Math.PI;
            double xMult = (period/maxX);
            int retVal = (int)(Math.Sin(x*xMult)*halfY + halfY);

            return retVal;
        }

        /// <summary>
        /// Draws "LOADING" followed by 0 to 5 dots in a 200×200 box at (600, 400), adding one dot
        /// per pass and wrapping after five. The while loop has no exit condition.
        /// </summary>
        public void drawLoadingIcon()
        {
            String loadingText = "LOADING";
            int numDots = 0;
            while (true)
            {
                getMainSpriteBatch().Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, transformMatrix: Program.game.Res.Scale);
                Rectangle rect = new Rectangle(600, 400, 200, 200);
                string textToDraw = loadingText;
                for (int i = 0; i < numDots; i++)
                {
                    textToDraw += ".";
                }
                TextDrawer.DrawText(getMainSpriteBatch(), Font.ArialBlack12, textToDraw, rect, UI.TextHorizontalAlignment.Left, UI.TextVerticalAlignment.Top, Color.Yellow);
                numDots += 1;
                if (numDots > 5)
                {
                    numDots = 0;
                }

                getMainSpriteBatch().End();
            }
        }

        /// <summary>
        /// Draws only when a gamepad is connected. btnIcon is one of the image indices LoadContent
        /// stored, such as A_Button, and the caller must have begun Program.game.SpriteBatch.
        /// </summary>
        public void DrawButtonIcon(int btnIcon, Vector2 position, float scale)
        {
            Sprite useIcon;
            if(Input.GamePad.IsConnected)
            {
                useIcon = MediaManager.Instance.ContentList[btnIcon].spriteContainer;
                useIcon.Draw(Program.game.SpriteBatch, position, Color.White, 0, Vector2.Zero, scale);
            }
        }

        /// <summary>
        /// Switches to LOADING_LEVEL first, so every load below goes through the in-game content
        /// manager. Casual mode loads the "&lt;name&gt;_c" map, and other modes load
        /// "&lt;name&gt;", both from Content\Levels\&lt;name&gt;\. A new PlayerContainer replaces
        /// any previous one, LoadingScreen.LOADING_DONE reports completion, and StartLevel must
        /// follow.
        /// </summary>
        public void LoadLevel(string fileName)
        {
            currentGameState = GameState.LOADING_LEVEL;

            Engine3D.Instance.Initialize();

            worldBackground.Initialize();
            worldBackground.LoadContent();
            worldBackground.Reset();

            loadingThread = new Thread(new ThreadStart(drawLoadingIcon));

            RhythmEngine.Instance.LoadContent();

            // Set after Engine3D.Initialize, so Update sees this marker on the level's first
            // scrolling frame.
            Engine3D.Instance.StartingPosition = -9999f;

            if (LevelSelectScreen.currentlySelectedMode == LevelSelectScreen.GameMode.Casual)
            {
                MapManager.Instance.LoadLevel("Content\\Levels\\" + fileName + "\\" + fileName + "_c", GameEngine.Instance.getContentManager(), fileName);
            }
            else
            {
                MapManager.Instance.LoadLevel("Content\\Levels\\" + fileName + "\\" + fileName, GameEngine.Instance.getContentManager(), fileName);
            }

            player = new PlayerContainer();
            player.Initialize();
            player.LoadContent();

            LoadingScreen.LOADING_DONE = true;
        }

        /// <summary>
        /// Calls ApplyChanges on the graphics device manager only when the V_SYNC option differs
        /// from the current setting. Then it starts the rhythm engine, enters IN_GAME and starts
        /// the player, which LoadLevel must already have created.
        /// </summary>
        public void StartLevel()
        {
            if (Program.game.GetGraphicsDeviceManager().SynchronizeWithVerticalRetrace != V_SYNC)
            {
                Program.game.GetGraphicsDeviceManager().SynchronizeWithVerticalRetrace = V_SYNC;
                Program.game.GetGraphicsDeviceManager().ApplyChanges();
            }

            RhythmEngine.Instance.start();
            currentGameState = GameState.IN_GAME;

            player.Start();
        }

        public void ExitResultsScreen()
        {
            currentGameState = GameState.MENU;
        }

        /// <summary>
        /// leftAChallenge takes priority over gotoEndRoundResults. In every case the player is shut
        /// down after the screen change.
        /// </summary>
        public void StageComplete(bool gotoEndRoundResults, bool leftAChallenge)
        {
            if(leftAChallenge)
            {
                MenuManager.Instance.GoToScreenId((int)MenuManager.SCREEN_IDS.CHALLENGE_SCREEN_ID);
            }
            else if (gotoEndRoundResults)
            {
                MenuManager.Instance.GoToScreenId((int)MenuManager.SCREEN_IDS.RESULTS_SCREEN_ID);
            }
            else
            {
                MenuManager.Instance.GoToScreenId(MenuManager.LEVEL_SELECT_ID);
            }

            player.Shutdown();
        }

        /// <summary>
        /// Obtains the value of some option in the game configuration file
        /// </summary>
        /// <param name="configFile">the config file as one big string, generally from using StreamReader.ReadToEnd()</param>
        /// <param name="optionName">the name of the option you are looking for. Place this exactly as it is in the config file.</param>
        /// <returns>The value of that option, up to the end of its line</returns>
        public String GetOptionFromConfigFile(String configFile, String optionName)
        {
            // Takes the first place optionName appears anywhere in the text, skips the one
            // character after it (the '='), and copies up to the next CR, LF or the end. For
            // example, "fxVolume=80\r\n" with "fxVolume" gives "80". A name that does not appear
            // gives an empty string.
            int optionPos = configFile.IndexOf(optionName);
            String returnValue = "";
            if (optionPos == -1)
            {
                return returnValue;
            }
            int count = optionPos + optionName.Length + 1;
            while ((configFile[count] != '\r') && (configFile[count] != '\n'))
            {
                returnValue += configFile[count++];
                if (count >= configFile.Length) break;
            }
            return returnValue;
        }

        /// <summary>
        /// Unknown names change nothing. Values are stored as given and read by the gain helpers as
        /// percentages.
        /// </summary>
        public void SetVolume(String sound, int vol)
        {
            if (sound == "master")
            {
                masterVolume = vol;
            }

            if (sound == "music")
            {
                musicVolume = vol;
            }

            if (sound == "fx")
            {
                fxVolume = vol;
            }

        }

        /// <summary>
        /// Returns -1 for any name other than "master", "music" or "fx".
        /// </summary>
        public int GetVolume(String sound)
        {
            if (sound == "master")
                return masterVolume;
            else if (sound == "music")
                return musicVolume;
            else if (sound == "fx")
                return fxVolume;

            return -1;
        }

        public void WriteOptionsToGameConfig()
        {
            // Rewrites the whole file from current values, creating the Config folder if needed.
            // Each line is key=value so BootProcess can read it back with GetOptionFromConfigFile.
            String fileLocation = "Config/gameConfig.ini";

            // INITIALIZE CONFIG DIR
            if (!Directory.Exists("Config/"))
            {
                Directory.CreateDirectory("Config/");
            }

            // INITIALIZE CONFIG FILE
            TextWriter stream = new StreamWriter(fileLocation);

            // The password is written only after passing through Crypto3DES.Encrypt3DES, and
            // BootProcess reverses it with Decrypt3DES.
            Crypto3DES des = new Crypto3DES();

            // OPTIONS
            stream.WriteLine("// OPTIONS");
            stream.WriteLine("masterVolume=" + masterVolume.ToString());
            stream.WriteLine("musicVolume=" + musicVolume.ToString());
            stream.WriteLine("fxVolume=" + fxVolume.ToString());
            stream.WriteLine("fullScreen=" + Convert.ToInt32(Program.game.GraphicsDeviceManager.IsFullScreen).ToString());
            stream.WriteLine("resolution=" + Convert.ToInt32(Program.game.Res.Mode));

            stream.WriteLine("tickerEnabled=" + Convert.ToInt32(MenuManager.Instance.GetIsTickerEnabled()).ToString());
            stream.WriteLine("tickerFilter=" + Convert.ToInt32(MenuManager.Instance.GetTicker().GetFilter()).ToString());

            // Booleans are written as 0 or 1, and the quality tier as its enum number.
            stream.WriteLine(BLOOM_STRING + "=" + Convert.ToInt32(BLOOM_ENABLED));

            stream.WriteLine(SHOW_BTN_ICONS + "=" + Convert.ToInt32(USE_GAMEPAD_ICONS));

            stream.WriteLine(LIGHTING_STRING + "=" + Convert.ToInt32(LIGHTS_ENABLED));

            stream.WriteLine(AUDIO_OFFSET_STRING + "=" + RhythmEngine.AUDIO_OFFSET);

            stream.WriteLine(VSYNC_STRING + "=" + Convert.ToInt32(V_SYNC));

            stream.WriteLine(QUALITY_STRING + "=" + (int)graphicsSettings);

            stream.WriteLine(BRIGHTNESS_STRING + "=" + Program.game.brightnessAmount.ToString());

            stream.WriteLine(SKINS_STRING + "=" + ProfileManager.Instance.currentSkinIndex.ToString());

            stream.WriteLine("// CONTROLS");
            stream.WriteLine(CONTROLLER_TYPE + "=" + Convert.ToInt32(USING_GAMEPAD).ToString());

            stream.WriteLine(MOVE_LEFT + "=" + playerControls.moveLeft);
            stream.WriteLine(MOVE_RIGHT + "=" + playerControls.moveRight);
            stream.WriteLine(MOVE_UP + "=" + playerControls.moveUp);
            stream.WriteLine(MOVE_DOWN + "=" + playerControls.moveDown);

            stream.WriteLine(ATTACK_LEFT + "=" + playerControls.attackLeft);
            stream.WriteLine(ATTACK_RIGHT + "=" + playerControls.attackRight);
            stream.WriteLine(ATTACK_UP + "=" + playerControls.attackUp);
            stream.WriteLine(ATTACK_DOWN + "=" + playerControls.attackDown);

            stream.WriteLine(SPRINT + "=" + playerControls.sprint);

            // PROFILE
            stream.WriteLine("// PROFILE MANAGEMENT");
            stream.WriteLine("defaultLogin=" + ProfileManager.Instance.GetCurrentProfileName());
            stream.WriteLine("defaultPassword=" + des.Encrypt3DES(ProfileManager.Instance.GetCurrentPassword(), true));

            stream.WriteLine("loginAutomatically=" + Convert.ToInt32(ProfileManager.Instance.GetLoginAutomatically()).ToString());

            // PROGRESSION
            stream.WriteLine("// GAME PROGRESSION (don't alter unless you are a cheater!)");
            stream.WriteLine(UNLOCKS + "=3");

            // CHALLENGES
            stream.WriteLine(CHALLENGE_TYPE + "=" + ((int)ChallengeScreen.defaultGoalType));
            stream.WriteLine(SEARCH_RADIUS + "=" + ChallengeScreen.defaultSearchRadius);

            // The tutorial and calibration prompts are always saved as already shown.
            stream.WriteLine(SHOW_TUTORIAL + "=0");
            stream.WriteLine(SHOW_CALIBRATION + "=0");

            // These store 0 when the tutorial has been viewed and 1 otherwise, which is the form
            // BootProcess reads back.
            stream.WriteLine(PENDING_TUTORIAL + "=" + (ChallengeScreen.pendingTutorialViewed ? "0" : "1"));
            stream.WriteLine(CREATE_TUTORIAL + "=" + (ChallengeScreen.createTutorialViewed ? "0" : "1"));
            stream.WriteLine(COMPLETED_TUTORIAL + "=" + (ChallengeScreen.completedTutorialViewed ? "0" : "1"));
            stream.WriteLine(WEB_SERVER + "=" + Game1.WEBSERVER);

            // Done
            stream.Close();
        }

        /// <summary>
        /// Writes a default config file if the folder or file is missing, then reads the whole file
        /// into one string and pulls out each option by key. Entries read with TryParse or string
        /// comparison fall back to defaults. Entries read with int.Parse or Convert.ToInt32 throw
        /// if they are missing or not numeric. Volumes, controls, graphics, brightness, resolution
        /// and login settings are applied from what it reads.
        /// </summary>
        public void BootProcess()
        {
            String fileLocation = "Config/gameConfig.ini";

            // The defaults are full volume, windowed mode, resolution 1, quality 2 (HIGH), bloom
            // on, lighting off, and tutorials and calibration to be shown.
            if (!Directory.Exists("Config/") || !File.Exists(fileLocation))
            {
                // INITIALIZE CONFIG DIR
                if (!Directory.Exists("Config/"))
                    Directory.CreateDirectory("Config/");

                // INITIALIZE CONFIG FILE
                TextWriter stream = new StreamWriter(fileLocation);

                // OPTIONS
                stream.WriteLine("// OPTIONS");
                stream.WriteLine("masterVolume=100");
                stream.WriteLine("musicVolume=100");
                stream.WriteLine("fxVolume=100");
                stream.WriteLine("fullScreen=0");
                stream.WriteLine("resolution=1");

                stream.WriteLine("tickerEnabled=1");
                stream.WriteLine("tickerFilter=3");
                stream.WriteLine(BLOOM_STRING + "=1");
                stream.WriteLine(SHOW_BTN_ICONS + "=0");
                stream.WriteLine(LIGHTING_STRING + "=0");
                stream.WriteLine(AUDIO_OFFSET_STRING + "=0");
                stream.WriteLine(VSYNC_STRING + "=0");
                stream.WriteLine(QUALITY_STRING + "=2");
                stream.WriteLine(BRIGHTNESS_STRING + "=0");

                stream.WriteLine(SKINS_STRING + "=0");

                // CONTROLS
                stream.WriteLine("// CONTROLS");
                stream.WriteLine(CONTROLLER_TYPE + "=0");

                // Default bindings are stored as integers, which AssignConfigItem later parses
                // back into playerControls.
                stream.WriteLine(MOVE_LEFT + "=0");
                stream.WriteLine(MOVE_RIGHT + "=3");
                stream.WriteLine(MOVE_UP + "=22");
                stream.WriteLine(MOVE_DOWN + "=18");

                stream.WriteLine(ATTACK_LEFT + "=28");
                stream.WriteLine(ATTACK_RIGHT + "=29");
                stream.WriteLine(ATTACK_UP + "=26");
                stream.WriteLine(ATTACK_DOWN + "=27");

                stream.WriteLine(SPRINT + "=30");

                // PROFILE
                stream.WriteLine("// PROFILE MANAGEMENT");

                stream.WriteLine("defaultLogin=");
                stream.WriteLine("defaultPassword=");

                stream.WriteLine("loginAutomatically=1");
                stream.WriteLine(DEFAULT_OFFLINE_PROFILE + "=");

                // PROGRESSION
                stream.WriteLine("// GAME PROGRESSION (don't alter unless you are a cheater!)");
                stream.WriteLine(UNLOCKS + "=3");

                // CHALLENGES
                stream.WriteLine("// CHALLENGES");
                stream.WriteLine(CHALLENGE_TYPE + "=0");
                stream.WriteLine(SEARCH_RADIUS + "=5");

                stream.WriteLine(SHOW_TUTORIAL + "=1");
                stream.WriteLine(SHOW_CALIBRATION + "=1");

                stream.WriteLine(PENDING_TUTORIAL + "=1");
                stream.WriteLine(CREATE_TUTORIAL + "=1");
                stream.WriteLine(COMPLETED_TUTORIAL + "=1");
                stream.WriteLine(WEB_SERVER + "=" + Game1.WEBSERVER);

                // Done
                stream.Close();
            }

            // OPEN CONFIG FILE AND READ FROM IT
            StreamReader reader = new StreamReader(fileLocation);
            string configFileString = reader.ReadToEnd();
            reader.Close();

            // SETTINGS
            string tempControllerType = GetOptionFromConfigFile(configFileString, CONTROLLER_TYPE);
            // Every option is read before any is applied, so a missing key only matters at the
            // point its value is converted.
            string tempMasterSound = GetOptionFromConfigFile(configFileString, MASTERVOLUME);
            string tempMusicSound = GetOptionFromConfigFile(configFileString, MUSICVOLUME);
            string tempFXSound = GetOptionFromConfigFile(configFileString, FXVOLUME);
            string tempScreenType = GetOptionFromConfigFile(configFileString, FULL_SCREEN);
            string tempResolution = GetOptionFromConfigFile(configFileString, RESOLUTION);
            string tempDefaultLogin = GetOptionFromConfigFile(configFileString, DEFAULT_LOGIN);
            string tempDefaultPw = GetOptionFromConfigFile(configFileString, DEFAULT_PASSWORD);
            string tempAutoLogin = GetOptionFromConfigFile(configFileString, LOGIN_AUTOMATICALLY);
            string tempOffLineProfile = GetOptionFromConfigFile(configFileString, DEFAULT_OFFLINE_PROFILE);

            string temChallengeType = GetOptionFromConfigFile(configFileString, CHALLENGE_TYPE);
            string tempSearchRadius = GetOptionFromConfigFile(configFileString, SEARCH_RADIUS);
            Game1.WEBSERVER = GetOptionFromConfigFile(configFileString, WEB_SERVER);

            string tempShowTutorial = GetOptionFromConfigFile(configFileString, SHOW_TUTORIAL);
            // int.Parse throws here if the showTutorial entry is missing or not a number.
            Game1.SHOW_TUTORIAL = int.Parse(tempShowTutorial);

            string tempShowCalibration = GetOptionFromConfigFile(configFileString, SHOW_CALIBRATION);
            // Any value other than "0" means calibration should be shown. The three tutorial flags
            // below read "0" as already viewed.
            Game1.SHOW_CALIBRATION = tempShowCalibration == "0" ? 0 : 1;

            string tempShowCreateTutorial = GetOptionFromConfigFile(configFileString, CREATE_TUTORIAL);
            ChallengeScreen.createTutorialViewed = tempShowCreateTutorial == "0" ? true : false;

            string tempShowPendingTutorial = GetOptionFromConfigFile(configFileString, PENDING_TUTORIAL);
            ChallengeScreen.pendingTutorialViewed = tempShowPendingTutorial == "0" ? true : false;

            string tempShowCompletedTutorial = GetOptionFromConfigFile(configFileString, COMPLETED_TUTORIAL);
            ChallengeScreen.completedTutorialViewed = tempShowCompletedTutorial == "0" ? true : false;

            string tempSkins = GetOptionFromConfigFile(configFileString, SKINS_STRING);
            int tempParseSkins = 0;
            // A skin index that does not parse falls back to 0.
            if (int.TryParse(tempSkins, out tempParseSkins))
            {
                ProfileManager.Instance.currentSkinIndex = tempParseSkins;
            }
            else
            {
                ProfileManager.Instance.currentSkinIndex = 0;
            }

            string tempBloomEnabled = GetOptionFromConfigFile(configFileString, BLOOM_STRING);
            // Bloom and lighting stay on unless the entry is exactly "0". Gamepad icons and vsync
            // below stay off unless the entry is exactly "1".
            BLOOM_ENABLED = !(tempBloomEnabled == "0");

            string tempUseIcons = GetOptionFromConfigFile(configFileString, SHOW_BTN_ICONS);
            USE_GAMEPAD_ICONS = tempUseIcons == "1";

            string tempLightingEnabled = GetOptionFromConfigFile(configFileString, LIGHTING_STRING);
            LIGHTS_ENABLED = !(tempLightingEnabled == "0");

            string tempAOffset = GetOptionFromConfigFile(configFileString, AUDIO_OFFSET_STRING);
            // A non-integer audio offset falls back to 0.
            if (!int.TryParse(tempAOffset, out RhythmEngine.AUDIO_OFFSET))
            {
                RhythmEngine.AUDIO_OFFSET = 0;
            }

            string tempVSync = GetOptionFromConfigFile(configFileString, VSYNC_STRING);
            V_SYNC = tempVSync == "1";

            string tempQuality = GetOptionFromConfigFile(configFileString, QUALITY_STRING);

            // Only "1" to "3" pick a higher tier; any other value, including a missing entry,
            // selects LOW.
            if (tempQuality == "3")
            {
                graphicsSettings = GRAPHICS_QUALITY.ULTRA;
            }
            else if (tempQuality == "2")
            {
                graphicsSettings = GRAPHICS_QUALITY.HIGH;
            }
            else if (tempQuality == "1")
            {
                graphicsSettings = GRAPHICS_QUALITY.MEDIUM;
            }
            else
            {
                graphicsSettings = GRAPHICS_QUALITY.LOW;
            }

            // Sets the vsync flag without calling ApplyChanges here. StartLevel compares and
            // applies it when a level starts.
            Program.game.GetGraphicsDeviceManager().SynchronizeWithVerticalRetrace = V_SYNC;

            string tempBrightness = GetOptionFromConfigFile(configFileString, BRIGHTNESS_STRING);
            // Clamped to -0.5..0.5. A negative value tints with black at alpha equal to its
            // magnitude, and a positive value tints with white. For example, 0.8 clamps to white
            // at 0.5 alpha, and -0.2 gives black at 0.2.
            if (!float.TryParse(tempBrightness, out Program.game.brightnessAmount))
            {
                Program.game.brightnessAmount = 0f;
            }
            else
            {
                // Clamp
                Program.game.brightnessAmount = Math.Min(0.5f, Program.game.brightnessAmount);
                Program.game.brightnessAmount = Math.Max(-0.5f, Program.game.brightnessAmount);
            }

            if (Program.game.brightnessAmount < 0)
            {
                Program.game.brightnessColor = new Color(Color.Black, -Program.game.brightnessAmount);
            }
            else
            {
                Program.game.brightnessColor = new Color(Color.White, Program.game.brightnessAmount);
            }

            // CONTROLS

            string tempMoveUp = GetOptionFromConfigFile(configFileString, MOVE_UP);
            // The control keys are read with the same first-match lookup as every other option.
            string tempMoveDown = GetOptionFromConfigFile(configFileString, MOVE_DOWN);
            string tempMoveLeft = GetOptionFromConfigFile(configFileString, MOVE_LEFT);
            string tempMoveRight = GetOptionFromConfigFile(configFileString, MOVE_RIGHT);

            string tempShootUp = GetOptionFromConfigFile(configFileString, ATTACK_UP);
            string tempShootDown = GetOptionFromConfigFile(configFileString, ATTACK_DOWN);
            string tempShootLeft = GetOptionFromConfigFile(configFileString, ATTACK_LEFT);
            string tempShootRight = GetOptionFromConfigFile(configFileString, ATTACK_RIGHT);

            string tempSprint = GetOptionFromConfigFile(configFileString, SPRINT);

            // Each binding keeps its current value when its entry is missing or not an integer.
            playerControls.moveUp = AssignConfigItem(tempMoveUp, playerControls.moveUp);
            playerControls.moveDown = AssignConfigItem(tempMoveDown, playerControls.moveDown);
            playerControls.moveLeft = AssignConfigItem(tempMoveLeft, playerControls.moveLeft);
            playerControls.moveRight = AssignConfigItem(tempMoveRight, playerControls.moveRight);
            playerControls.attackUp = AssignConfigItem(tempShootUp, playerControls.attackUp);
            playerControls.attackDown = AssignConfigItem(tempShootDown, playerControls.attackDown);
            playerControls.attackLeft = AssignConfigItem(tempShootLeft, playerControls.attackLeft);
            playerControls.attackRight = AssignConfigItem(tempShootRight, playerControls.attackRight);
            playerControls.sprint = AssignConfigItem(tempSprint, playerControls.sprint);

            // SET VARIABLES
            USING_GAMEPAD = Convert.ToBoolean(Convert.ToInt32(tempControllerType));
            // Convert.ToInt32 throws if any of these entries is empty or not numeric.
            // Convert.ToBoolean treats any nonzero controller type as true.
            masterVolume = Convert.ToInt32(tempMasterSound);
            musicVolume = Convert.ToInt32(tempMusicSound);
            fxVolume = Convert.ToInt32(tempFXSound);

            ChallengeScreen.defaultGoalType = (ChallengeGoalType)Convert.ToInt32(temChallengeType);
            ChallengeScreen.defaultSearchRadius = Convert.ToInt32(tempSearchRadius);

            // The default receive type is always reset to ANYONE at boot, whatever the file holds.
            ChallengeScreen.defaultReceiveType = ChallengeReceiveType.ANYONE;

            // SET PROFILE VARIABLES
            Crypto3DES des = new Crypto3DES();


            // The login name is used as stored; only the password is decrypted.
            DEFAULTLOGIN = tempDefaultLogin;

            try
            {
                // Decrypts the stored password and strips NUL characters from both ends. If
                // decryption throws, the password is left empty.
                DEFAULTPW = des.Decrypt3DES(tempDefaultPw, true).Trim(new char[] { '\0' });
            }
            catch
            {
                DEFAULTPW = "";
            }

            // SET RESOLUTION SETTING
            if (tempResolution == "1")
            {
                // "1" selects 16:9, "2" selects 16:10 and anything else 4:3. A fullScreen entry of
                // "1" requests full screen.
                Program.game.ChangeResolution(ScreenMode.Res16x9, tempScreenType == "1" ? true : false);
            }
            else if (tempResolution == "2")
            {
                Program.game.ChangeResolution(ScreenMode.Res16x10, tempScreenType == "1" ? true : false);
            }
            else
            {
                Program.game.ChangeResolution(ScreenMode.Res4x3, tempScreenType == "1" ? true : false);
            }

            // Auto-login is considered only when a login name is stored. It then requires
            // loginAutomatically to be a nonzero number, and Convert.ToInt32 throws if that entry
            // is not numeric.
            if (tempDefaultLogin != "")
            {
                if (Convert.ToBoolean(Convert.ToInt32(tempAutoLogin)))
                {
                    AUTOLOGIN = true;
                }
            }

            // The offline profile name is passed on exactly as read.
            ProfileManager.Instance.SetDefaultOfflineProfileName(tempOffLineProfile);
        }

        /// <summary>
        /// Returns the parsed integer, or defaultOption when option is null, empty or not an
        /// integer. For example, "27" gives 27 and "x" gives the default.
        /// </summary>
        private int AssignConfigItem(string option, int defaultOption)
        {
            int intOption = 0;
            if (int.TryParse(option, out intOption))
            {
                return int.Parse(option);
            }
            else
            {
                return defaultOption;
            }
        }
    }
}
