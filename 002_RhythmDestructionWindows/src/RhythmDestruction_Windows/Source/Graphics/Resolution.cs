/*
 * Maps a ScreenMode to a fixed back-buffer size and to per-mode tables of camera distances, menu
 * values and 2D offsets, each read by indexing with the mode's integer value. Setting Mode only
 * updates the stored width and height. SetResolution pushes them to the GraphicsDeviceManager and,
 * once a camera exists, reinitializes the 3D engine, game, menus and bloom. LoadContent must run
 * before Draw, which covers part of the screen with a blocker image in two of the modes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Menu;
using RhythmDestruction_Windows.Source.Graphics;

namespace RhythmDestruction_Windows.Source.Graphics
{
    public class Resolution
    {
        private int screenWidth;
        private int screenHeight;
        private Matrix scale;
        private ScreenMode currentMode;
        private ScreenMode baseMode;
        /// <summary>
        /// Index into MediaManager.Instance.ContentList of the blocker image; it is set by
        /// LoadContent and read by Draw, so loading must come first.
        /// </summary>
        private int WIDESCREEN_BAR;

        // Format is X, Y
        private static readonly int[,] resolutions = new int[,]
        {
            { 1280, 960 },
            { 1280, 720 },
            { 1280, 800 }
        };

        /// <summary>
        /// Every per-mode table has one entry per row of resolutions, in the same order, so a
        /// ScreenMode whose integer value is 3 or more would index past them. The rows are 4:3
        /// (1280x960), 16:9 (1280x720) and 16:10 (1280x800).
        /// </summary>
        private static readonly float[] cameraDistances = new float[]
        {
            42f,
            32f,
            35f
        };

        /// <summary>
        /// Zoomed-out counterparts of cameraDistances, each about a quarter larger, e.g. 32 becomes
        /// 40.
        /// </summary>
        private static readonly float[] cameraDistancesZoomedOut = new float[]
        {
            52f,
            40f,
            44f
        };

        private static readonly float[] Position2DScale = new float[]
        {
            1f,
            1f,
            1f
        };

        private static readonly float[] Scale2DScale = new float[]
        {
            1f,
            1f,
            1f
        };

        // Uses Format is X, Y
        private static readonly float[,] Position2DOffset = new float[,]
        {
            { 0, 120 },
            { 0, 0 },
            { 0, 40 }
        };

        // Uses Format is X, Y
        private static readonly float[,] RingPosition2DOffset = new float[,]
        {
            { 0, 0 },
            { 0, 0 },
            { 0, 0 }
        };

        private static readonly float[] menuSizeOffset = new float[]
        {
            1f,
            1f,
            1f
        };

        private static readonly float[] menuSpacing3D = new float[]
        {
            82f, //3d menu object spacing
            82f,
            82f
        };

        public float CameraDistance
        {
            get
            {
                return cameraDistances[(int)this.currentMode];
            }
        }

        public float CameraDistanceZoomedOut
        {
            get
            {
                return cameraDistancesZoomedOut[(int)this.currentMode];
            }
        }

        public float MenuSizeOffset
        {
            get
            {
                return menuSizeOffset[(int)this.currentMode];
            }
        }

        public float MenuSpacing3D
        {
            get
            {
                return menuSpacing3D[(int)this.currentMode];
            }
        }

        public int ScreenWidth
        {
            get
            {
                return screenWidth;
            }
        }

        public int ScreenHeight
        {
            get
            {
                return screenHeight;
            }
        }

        public Matrix Scale
        {
            get
            {
                return scale;
            }
        }

        /// <summary>
        /// True only for Res16x9, the mode the first constructor picks.
        /// </summary>
        public bool GetIsWideScreen()
        {
            return currentMode == ScreenMode.Res16x9;
        }

        /// <summary>
        /// Both constructors set this to the starting mode; later Mode changes leave it untouched.
        /// </summary>
        public ScreenMode BaseMode
        {
            get { return baseMode; }
            set { baseMode = value; }
        }

        /// <summary>
        /// Setting Mode changes only the stored width and height; Scale and the graphics device
        /// keep their old values until SetResolution is called.
        /// </summary>
        public ScreenMode Mode
        {
            get { return currentMode; }
            set
            {
                currentMode = value;
                screenWidth = resolutions[(int)currentMode, 0];
                screenHeight = resolutions[(int)currentMode, 1];
            }
        }

        public Resolution(GraphicsDeviceManager graphics, bool fullScreen)
        {
            Mode = ScreenMode.Res16x9;
            baseMode = currentMode;
            SetResolution(graphics, fullScreen);
        }

        public Resolution(GraphicsDeviceManager graphics, ScreenMode mode, bool fullScreen)
        {
            Mode = mode;
            baseMode = currentMode;
            SetResolution(graphics, fullScreen);
        }

        /// <summary>
        /// The engine and menu refresh runs only when Engine3D already has a camera, and it runs
        /// before the new back-buffer size is set and applied.
        /// </summary>
        public void SetResolution(GraphicsDeviceManager graphics, bool fullScreen)
        {
            graphics.IsFullScreen = fullScreen;

            if (Engine3D.Instance.GetCamera() != null)
            {
                Engine3D.Instance.Initialize();
                Engine3D.Instance.LoadContent();
                GameEngine.Instance.UpdateResolution();
                MenuManager.Instance.UpdateResolution();

                if (GameEngine.Instance.BLOOM_ENABLED)
                    Program.game.bloom.UpdateResolution();
            }

            graphics.PreferredBackBufferWidth = screenWidth;
            graphics.PreferredBackBufferHeight = screenHeight;
            // Both ratios divide the stored size by the same table entry Mode copied it from, e.g.
            // 1280/1280 and 720/720, so Scale comes out as the identity.
            scale = Matrix.CreateScale((float)screenWidth / (float)resolutions[(int)currentMode, 0], (float)screenHeight / (float)resolutions[(int)currentMode, 1], 1);

            graphics.ApplyChanges();
        }

        public void LoadContent()
        {
            WIDESCREEN_BAR = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud\\blocker", 1, 1, 1, 1.0f);
        }

        // Draws bars to hide unwanted screen real estate caused by the different resolutions
        public void Draw()
        {
            Image img;
            // Only Res4x3 and Res16x10 draw the blocker, at the origin and 80 pixels above it
            // respectively; any other mode draws nothing.
            switch (Mode)
            {
                case ScreenMode.Res4x3:
                    img = MediaManager.Instance.ContentList[WIDESCREEN_BAR];
                    img.spriteContainer.DrawNoResolutionDependence(GameEngine.Instance.getMainSpriteBatch(), 
                        Vector2.Zero, Color.White, 0f, Vector2.Zero, 1f);
                    break;
                case ScreenMode.Res16x10:
                    img = MediaManager.Instance.ContentList[WIDESCREEN_BAR];
                    img.spriteContainer.DrawNoResolutionDependence(GameEngine.Instance.getMainSpriteBatch(), 
                        new Vector2(0, -80), Color.White, 0f, Vector2.Zero, 1f);
                    break;
            }


        }

        /// <summary>
        /// Adds only the mode's Y offset, then scales. With the row {0, 120} and scale 1, (100, 50)
        /// becomes (100, 170); the X offset is not applied here.
        /// </summary>
        public Vector2 Convert2DPosition(Vector2 pos)
        {
            pos.Y += Position2DOffset[(int)this.Mode, 1];
            return pos * Position2DScale[(int)this.Mode];
        }

        public Vector2 GetPosition2DOffset()
        {
            return new Vector2(Position2DOffset[(int)this.Mode, 0], Position2DOffset[(int)this.Mode, 1]);
        }

        public float Convert2DScale(float scale)
        {
            return scale * Scale2DScale[(int)this.Mode];
        }

        /// <summary>
        /// Adds both X and Y offsets without scaling; every row is zero, so positions pass through
        /// unchanged.
        /// </summary>
        public Vector2 RingPosOffset(Vector2 pos)
        {
            pos.X += RingPosition2DOffset[(int)this.Mode, 0];
            pos.Y += RingPosition2DOffset[(int)this.Mode, 1];
            return pos;
        }
    }
}
