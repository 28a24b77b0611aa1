/*
 * Shows a loading screen while a level loads on a background thread, then waits for a confirm
 * input to start the level. OnScreenLoad resets the shared static progress fields, starts a thread
 * that runs LevelSelectScreen.LoadLevel, and picks a random tip. Other code can set the public
 * static fields numModelsLoaded, amountLoaded and LOADING_DONE, and Update reads them every frame.
 * Update turns them into a 0 to 1 bar value and, once loading is done, ping-pongs a cross-fader
 * that pulses the confirm prompt. Draw renders the background, tip, spinning ring, bar and either
 * the loading label or the prompt, using image indices that Initialize must have loaded first.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.UI;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Helper;


namespace RhythmDestruction_Windows.Source.Menu
{
    class LoadingScreen : MenuScreen 
    {
        int loadingRing;
        int loadingBar;
        int loadingText;
        int pressStart;
        int pressStartGlow;
        int pressEnter;
        int pressEnterGlow;
        /// <summary>
        /// Image indices for tip0 to tip16, 17 entries in total, filled by Initialize; currentTip
        /// indexes this list.
        /// </summary>
        List<int> tips = new List<int>();
        int currentTip = 0;
        float loadingRingRot = 0;

        /// <summary>
        /// Progress fraction of the non-model loading, reset to 0 in OnScreenLoad; it counts for
        /// only 25% of the bar when models are also being loaded.
        /// </summary>
        public static float amountLoaded = 1;
        public static int numModelsLoaded = 0;
        public static int NUM_MODELS_LOADED_PERSTAGE = 97;
        /// <summary>
        /// Cleared in OnScreenLoad; while false, confirm input is ignored and the loading label is
        /// drawn instead of the prompt.
        /// </summary>
        public static bool LOADING_DONE = false;

        float totalAmountLoaded = 0;

        /// <summary>
        /// Set once per screen load: true only when no models had been loaded yet, which selects
        /// the weighted progress formula in Update.
        /// </summary>
        bool didWeHaveToLoadModels = true;

        /// <summary>
        /// Its value runs between 0 and 1 and sets the opposite alphas of the plain and glowing
        /// prompt images.
        /// </summary>
        SimpleEase crossFader;

        public LoadingScreen()
        {
            menuItems = new List<MenuItem>();
            curSelection = 0;
            previousMenuID = MenuManager.INVALID_MENU_ID;

            allowFog = false;
        }

        public override void Initialize()
        {
            spriteIdx = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\loadingScreen\\loadingBG", 1, 1, 1, 1.0f);
            loadingRing = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\loadingScreen\\loadingRing", 1, 1, 1, 1.0f);
            loadingBar = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\loadingScreen\\loadingBar", 1, 1, 1, 1.0f);
            loadingText = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\loadingScreen\\loadingStage", 1, 1, 1, 1.0f);
            pressEnter = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\loadingScreen\\pressEnter", 1, 1, 1, 1.0f);
            pressEnterGlow = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\loadingScreen\\pressEnterGlow", 1, 1, 1, 1.0f);
            pressStart = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\loadingScreen\\pressStart", 1, 1, 1, 1.0f);
            pressStartGlow = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\loadingScreen\\pressStartGlow", 1, 1, 1, 1.0f);

            // Counts 0 to 16 inclusive, so 17 tips are loaded; this must match the 0 to 17 range
            // used to pick currentTip.
            for (int i = 0; i <= 16; i++)
            {
                int index = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\loadingScreen\\tip" + i, 1, 1, 1, 1.0f);
                tips.Add(index);
            }
        }

        public override void OnScreenLoad()
        {
            LOADING_DONE = false;

            crossFader = new SimpleEase();
            crossFader.easeType = SimpleEase.EASE_TYPE.SINE;
            // Seeds the fader at 0 with zero duration, so when loading finishes, the first restart
            // in Update reads 0 and heads toward 1.
            crossFader.Start(0, 0, 0);

            amountLoaded = 0;

            // Decided before the loading thread starts, because numModelsLoaded can change once
            // loading begins.
            didWeHaveToLoadModels = (LoadingScreen.numModelsLoaded == 0);

            // The thread is kept on GameEngine.Instance, and the screen only watches the static
            // fields for its progress.
            GameEngine.Instance.loadingThread = new Thread(new ThreadStart(LevelSelectScreen.LoadLevel));
            GameEngine.Instance.loadingThread.Start();

            // Truncated to an int to pick one of the 17 tip images.
            currentTip = (int)Helper.Helper.RandomBetween(0, 17);
        }

        public override void Update()
        {
            // Spin speed follows the engine's per-frame speed offset, so rotation keeps pace with
            // frame timing.
            loadingRingRot += GameEngine.GetSpeedOffset() * .01f;

            if (didWeHaveToLoadModels)
            {
                // Models make up 75% of the bar and other loading 25%. With 48 of 97 models loaded
                // and amountLoaded 0 this gives about 0.371; with all 97 loaded and amountLoaded
                // 0.5 it gives 0.875.
                totalAmountLoaded = ((float)LoadingScreen.numModelsLoaded / (float)LoadingScreen.NUM_MODELS_LOADED_PERSTAGE * .75f) +
                                    (amountLoaded * .25f);
            }
            else
            {
                totalAmountLoaded = amountLoaded;
            }

            // The level starts only after loading is done, on A, gamepad up or Enter.
            if (LoadingScreen.LOADING_DONE && 
                (GameEngine.Instance.IsAPressed(true) || Helper.Input.GamePadUpJustPressed || Helper.Input.KeyboardKeyJustPressed(Keys.Enter)))
            {
                GameEngine.Instance.StartLevel();
            }

            if (LOADING_DONE)
            {
                if (!crossFader.IsRunning)
                {
                    // Each time the fade finishes, it restarts from its current value toward the
                    // other end over 1500, giving 0 to 1, then 1 to 0, and so on; any end value
                    // other than 0 heads back to 0.
                    crossFader.Start(crossFader.CurrentValue, crossFader.CurrentValue == 0 ? 1 : 0, 1500);
                }
                else
                {
                    // Advanced only while running, so the frame that restarts the fader does not
                    // step it.
                    crossFader.Update();
                }
            }
        }

        public override void OnSelection()
        {
        }

        public override void Draw(SpriteBatch sb)
        {
            Microsoft.Xna.Framework.Vector2 position = new Vector2(0, 0);
            Microsoft.Xna.Framework.Vector2 position1 = new Vector2(630, 180);

            Sprite s = MediaManager.Instance.ContentList[spriteIdx].spriteContainer;
            s.Draw(sb, position, Color.White, 0, Vector2.Zero, 1.0f);

            s = MediaManager.Instance.ContentList[tips[currentTip]].spriteContainer;
            s.Draw(sb, position1, Color.White, 0, Vector2.Zero, 1.0f);

            position = new Vector2(368, 355);
            s = MediaManager.Instance.ContentList[loadingRing].spriteContainer;
            // Drawn with an origin of (150,150), so the ring rotates about that point, which is
            // placed at (368,355).
            s.Draw(sb, position, Color.White, loadingRingRot, new Vector2(150, 150), 1.0f);

            s = MediaManager.Instance.ContentList[loadingBar].spriteContainer;
            // The bar is 116 pixels wide at full progress, so a value of 0.875 gives (int)101.5 =
            // 101 pixels.
            s.DrawWholeImageToDestinationRect(Program.game.SpriteBatch,
                new Rectangle(310, 365, (int)(116f * totalAmountLoaded), 4),
                Color.White, 0, new Vector2(0, 2));

            Microsoft.Xna.Framework.Vector2 loadingTextPos = new Vector2(368, 352);

            if (!LoadingScreen.LOADING_DONE)
            {
                s = MediaManager.Instance.ContentList[loadingText].spriteContainer;
                s.Draw(sb, loadingTextPos, Color.White, 0, new Vector2(68.5f, 5.5f), 1.0f);
            }
            else
            {
                // USE_GAMEPAD_ICONS chooses the Start-button prompt images over the Enter-key
                // images.
                if (GameEngine.USE_GAMEPAD_ICONS)
                {
                    s = MediaManager.Instance.ContentList[pressStart].spriteContainer;
                    // The plain prompt fades out as the glow fades in, and the glow grows by up to
                    // 5% at a fader value of 1.
                    s.Draw(sb, loadingTextPos, new Color(Color.White, 1 - crossFader.CurrentValue), 0, new Vector2(68.5f, 5.5f), 1.0f);

                    s = MediaManager.Instance.ContentList[pressStartGlow].spriteContainer;
                    s.Draw(sb, loadingTextPos, new Color(Color.White, crossFader.CurrentValue), 0, new Vector2(68.5f, 5.5f), 1 + (.05f * crossFader.CurrentValue));
                }
                else
                {
                    s = MediaManager.Instance.ContentList[pressEnter].spriteContainer;
                    s.Draw(sb, loadingTextPos, new Color(Color.White, 1 - crossFader.CurrentValue), 0, new Vector2(68.5f, 5.5f), 1.0f);

                    s = MediaManager.Instance.ContentList[pressEnterGlow].spriteContainer;
                    s.Draw(sb, loadingTextPos, new Color(Color.White, crossFader.CurrentValue), 0, new Vector2(68.5f, 5.5f), 1 + (.05f * crossFader.CurrentValue));
                }
            }
        }
    }
}
