/*
 * Runs a timed "hyper" stage of a rhythm game: a grid of scaling background tiles, a ribbon path
 * built from song notes, lane-change and attack indicators, a scattered field of 2D asteroids kept
 * clear of the ribbon, and a player sprite held at a fixed screen X while the world pans.
 * LoadContent must run first, because it fills the media indices and the static image tables that
 * the nested classes read. StartAsteroidField resets the state and arms a one-time asteroid
 * generation. Draw then runs every frame as both the update and the render step, moving through a
 * slide-in phase, the main content phase and, after StopAsteroidField, a fade and slide-out phase.
 * At the end of the slide-out, FinishedAsteroidField zeroes timerStart, so GetIsActive reports
 * false. The class also hands out random 3D asteroid model indices and texture indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Engine;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Helper;

namespace RhythmDestruction_Windows.Source.Rhythm
{
    public class AsteroidField
    {
        /// <summary>
        /// One tile of the background grid, drawn centred on pos plus localPos. Its scale eases
        /// toward a target once a delay, measured in song milliseconds, has passed after SetToFade.
        /// Every tile draws the same image, chosen by the static cubeIndex.
        /// </summary>
        class hyperCube
        {
            /// <summary>
            /// Shared by every tile and set by LoadContent; Init and Draw index MediaManager with
            /// it, so they fail if LoadContent has not run.
            /// </summary>
            public static int cubeIndex;
            public Vector2 pos = Vector2.Zero;
            public float alpha = 1.0f;
            public Vector2 localPos = Vector2.Zero;
            public VectorEase ease = new VectorEase();
            public SimpleEase scaleEase = new SimpleEase();
            /// <summary>
            /// Draw reads the X, Y and Z of this ease's current location as the red, green and blue
            /// of the tint. Init starts it at white.
            /// </summary>
            public VectorEase colorEase = new VectorEase();
            public float scale = 1f;

            public int width, height;
            /// <summary>
            /// A value of -1 means no scale change is pending. SetToFade arms it, and Update resets
            /// it to -1 at the moment the scale ease is launched, so each arming launches exactly
            /// one ease.
            /// </summary>
            public int delayToFade = -1;
            /// <summary>
            /// Song time in milliseconds when SetToFade was called; Update measures the delay from
            /// here.
            /// </summary>
            public int startoffade = 0;
            private float scaleToVal = 1f;
            public void Init()
            {
                // A random value in 0.5 to 1.3 is capped at 1, so any draw above 1 (for example
                // 1.2) gives a fully opaque tile, which makes full opacity more likely than any
                // single lower value.
                alpha = Math.Min(1, Helper.Helper.RandomBetween(0.5f, 1.3f));
                colorEase.Start(Color.White.ToVector3(), Color.White.ToVector3(), 0, 0, 0);
                colorEase.easeType = SimpleEase.EASE_TYPE.LINEAR;
                ease.Start(new Vector3(0, 0f, 1), new Vector3(0, 0, 1), 0, 0, 0);
                ease.easeType = SimpleEase.EASE_TYPE.QUADRIC_OUT;

                // The scale ease is recreated and started from 0 to 0, so a new tile draws at
                // scale 0, and stays invisible until SetToFade arms a change and its delay
                // elapses.
                scaleEase = new SimpleEase();
                scaleEase.easeType = SimpleEase.EASE_TYPE.QUADRIC_OUT;
                scaleEase.Start(0, 0, 0);


                // The texture size is cached so that Draw can use half of it as the rotation and
                // scale origin.
                width = MediaManager.Instance.ContentList[cubeIndex].spriteContainer.GetTexture().Width;
                height = MediaManager.Instance.ContentList[cubeIndex].spriteContainer.GetTexture().Height;
            }
            /// <summary>
            /// Only records the request; the 800 ms scale ease starts later, inside Update, once
            /// the delay has elapsed. A second call before then replaces the pending target and
            /// delay.
            /// </summary>
            public void SetToFade(int delay, float scaleTo)
            {
                scaleToVal = scaleTo;
                delayToFade = delay;
                startoffade = (int)RhythmEngine.Instance.getMSecIn();
            }
            public void Update()
            {
                // Example: SetToFade(300, 1) at song time 10000 means the first Update with the
                // song past 10300 starts the ease. A negative delay fires on the next Update.
                if (delayToFade != -1 && RhythmEngine.Instance.getMSecIn() - startoffade > delayToFade)
                {
                    delayToFade = -1;
                    // The ease starts from the current scale rather than from 0, so a tile whose
                    // earlier ease was still running changes direction without a jump.
                    scaleEase.Start(scaleEase.CurrentValue, scaleToVal, 800);
                }
                if (scaleEase.IsRunning)
                {
                    scaleEase.Update();
                }
                localPos = new Vector2(ease.CurrentLocation.X, ease.CurrentLocation.Y);
                scale = (scaleEase.CurrentValue);
            }
            public void Draw()
            {
                Sprite cube = MediaManager.Instance.ContentList[cubeIndex].spriteContainer;
                // The origin is half the texture size, so pos + localPos marks the tile's centre
                // and the scaling grows outward from that point.
                cube.Draw(Program.game.SpriteBatch, pos + localPos, new Color(colorEase.CurrentLocation.X, colorEase.CurrentLocation.Y, colorEase.CurrentLocation.Z, alpha), 0, new Vector2(width * 0.5f, height * 0.5f), scale);
            }
        }
        /// <summary>
        /// A single 2D asteroid with a random type, spin speed, scale and starting angle. It moves
        /// vertically by whatever amount each Update is given, and it is drawn only while it is
        /// near the visible area.
        /// </summary>
        class hyperAsteroid
        {
            public int type = 0;

            public Vector2 pos = Vector2.Zero;
            public Vector2 localPos = Vector2.Zero;
            public int imageIndex;
            private VectorEase ease = new VectorEase();
            private float rot;
            private float scale;
            public int width, height;
            private float rotSpeed;
            public bool destroyed = false;
            /// <summary>
            /// Filled by LoadContent with NUM_TYPES media indices; Init picks one of them at
            /// random.
            /// </summary>
            public static int[] asteroidImages;
            public static int NUM_TYPES = 5;
            /// <summary>
            /// One explosion animation per asteroid type, built in LoadContent. Draw switches to
            /// explodingGraphic instead of the still sprite whenever that field is not null.
            /// </summary>
            public static AnimatedGraphic[] asteroidExplosions;
            private AnimatedGraphic explodingGraphic;

            public void Init()
            {
               
                // The spin multiplier is between 0.75 and 2.25, and scale is between half size and
                // full size, so asteroids differ in look and in motion.
                rotSpeed =  Helper.Helper.RandomBetween(0.75f, 2.25f);
                scale = Helper.Helper.RandomBetween(0.5f, 1.0f);
                rot = Helper.Helper.RandomBetween(0, (float)Math.PI * 2f);
                ease.Start(new Vector3(0, 0, 0f), new Vector3(0, 0, 0), 0, 0, 0);
                ease.easeType = SimpleEase.EASE_TYPE.SINE;
                // The random float is truncated to pick a type; for example, 3.7 becomes 3, which
                // selects asteroidImages[3].
                int temp = (int)Helper.Helper.RandomBetween(0, NUM_TYPES);

                imageIndex = asteroidImages[temp];
                type = temp;
                width = MediaManager.Instance.ContentList[imageIndex].spriteContainer.GetTexture().Width;
                height = MediaManager.Instance.ContentList[imageIndex].spriteContainer.GetTexture().Height;

            }
            /// <summary>
            /// The vertical shift is applied once per call and is not scaled by time, so the caller
            /// must pass the per-frame amount. Rotation, in contrast, is scaled by the engine speed
            /// offset.
            /// </summary>
            public void Update(float changeInYPerFrame)
            {
                if (ease.IsRunning)
                {
                    ease.Update();
                }
                pos.Y += changeInYPerFrame;
                // Example: with rotSpeed 2 and a speed offset of 1, the angle grows by 0.05
                // radians each call.
                rot += 0.025f * GameEngine.GetSpeedOffset() * rotSpeed;
                localPos = new Vector2(ease.CurrentLocation.X, ease.CurrentLocation.Y);
            }

            public void Destroy()
            {
            }
            public void Draw(float cameraX)
            {
                // Culling: the asteroid is drawn only while pos.Y lies between minus twice its
                // height and 800. For a 128-pixel-tall image, that range is -256 to 800.
                if (pos.Y > -height * 2 && pos.Y < 800)
                {
                    if (explodingGraphic == null)
                    {
                        Sprite asteroid = MediaManager.Instance.ContentList[imageIndex].spriteContainer;

                        // The half-size shift combined with the half-size origin makes pos the
                        // top-left corner of the unrotated image. This matches the collision
                        // rectangles that the outer Draw builds from pos, width and height.
                        asteroid.Draw(Program.game.SpriteBatch, pos + localPos + new Vector2(cameraX + (width * 0.5f), (height * 0.5f)), Color.White,rot, new Vector2(width * 0.5f,height*.5f), scale);
                    }
                    else
                    {
                        explodingGraphic.rot = rot;
                        explodingGraphic.Draw(Program.game.SpriteBatch, pos + localPos + new Vector2(cameraX + (width * 0.5f), (height * 0.5f)), 1f);
                    }
                }
            }
        }
        /// <summary>
        /// A per-frame record of one indicator image, its position and its alpha. These are
        /// collected during the note loop and drawn after the asteroids, so they appear on top of
        /// them.
        /// </summary>
        class HyperNotes
        {
            public int imageIndex;
            public Vector2 pos;
            public float alpha = 1f;
        }
        /// <summary>
        /// Set to Environment.TickCount by StartAsteroidField and reset to 0 by
        /// FinishedAsteroidField; GetIsActive only checks whether it is non-zero.
        /// </summary>
        private int timerStart = 0;
        private int spawnPointX = -25;
        /// <summary>
        /// Song time in milliseconds that marks the start of the section; Draw only considers notes
        /// later than this time.
        /// </summary>
        private int asteroidStartTime ;
        private List<int> asteroidModels;
        private List<int> asteroidModelsSmall;

        private List<int> asteroidTextures;
        private List<int> dodgeLeftIndicators = new List<int>();
        private List<int> dodgeRightIndicators = new List<int>();
        private List<int> attackIndicators = new List<int>();
        private int hyperSpeedOverlay;
        private float hyperSpeedOverlayAlpha = 5f;
        private ShockwavePS shockwavePS;
        /// <summary>
        /// Camera target Z captured when the section starts; it is -1 while the section is not
        /// running.
        /// </summary>
        public float ZPosAsteroidSectionStart = -1f;
        private int ribbonVert, ribbonTurnLeft, ribbonTurnRight,ribbonTurnLeftTight,ribbonTurnRightTight, ribbonFadeOut, overlay, hyperBG, hyperBGFade,
            transitionBGImage, shipGlow, hyperPlayerImage,hyperIndicator, noteArea;

        private int leftArrowMiss, rightArrowMiss, upArrowMiss, leftArrowHit, rightArrowHit, upArrowHit; 
        /// <summary>
        /// Shared by the slide-in, the slide-out and the cross-fade cover. Its current value is the
        /// X coordinate of the transition image.
        /// </summary>
        private SimpleEase transitionInEase = new SimpleEase();
        /// <summary>
        /// Drives the alpha of the hyperBG layer. Draw clamps it to at most 1, so while the value
        /// is above 1 the layer stays fully opaque.
        /// </summary>
        private SimpleEase bgFader = new SimpleEase();
        /// <summary>
        /// Eases the player's horizontal offset. playerXPos is the target, which moves by 103 for
        /// each lane change.
        /// </summary>
        private SimpleEase playerXPosEase = new SimpleEase();
        private float playerXPos = 0f;
        private List<hyperCube> hyperCubes = new List<hyperCube>();
        private List<hyperAsteroid> hyperAsteroids = new List<hyperAsteroid>();
        private int panX = 0;
        /// <summary>
        /// Multiplied by RhythmEngine's hyperScrollRate to turn milliseconds into ribbon pixels in
        /// Draw.
        /// </summary>
        private float stageScrollSpeed = 0.004f;
        /// <summary>
        /// Set by StartAsteroidField. It is cleared during the first main-phase Draw, which is also
        /// the frame that builds the asteroid field.
        /// </summary>
        private bool generateAsteroids = false;
        /// <summary>
        /// Screen Y of the first drawn ribbon segment in the previous frame. The change in it from
        /// frame to frame tells the asteroids how far to scroll.
        /// </summary>
        private float firstYPos = 0;
        /// <summary>
        /// The negative of the player's eased X, written at the end of each main-phase Draw. The
        /// ribbon, the asteroids and the glow are shifted by it, which keeps the player centred
        /// while the world pans.
        /// </summary>
        private float panCameraAmount = 0f;
        private bool transitioningIn = true, transitioningOut = false;
        /// <summary>
        /// Fade level of the stage content, from 0 to 1. It rises after the slide-in and falls
        /// after StopAsteroidField; once it reaches 0 or below, the slide-out begins.
        /// </summary>
        private float contentAlpha = 0f;
        #region LoadContent

        /// <summary>
        /// Loads every image, animation and model this stage uses and stores their MediaManager
        /// indices. It must run before StartAsteroidField or Draw, because both read these indices
        /// and the static tables.
        /// </summary>
        public void LoadContent()
        {
            asteroidModels = new List<int>();
            asteroidTextures = new List<int>();
            hyperCube.cubeIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\hyperGrid",1,128,128,1f);
            hyperIndicator = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\diamond",1,128,128,1f);
            hyperAsteroid.asteroidImages = new int[hyperAsteroid.NUM_TYPES];
            hyperAsteroid.asteroidImages[0] = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\asteroid1",1,128,128,1f);
            hyperAsteroid.asteroidImages[1] = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\asteroid2",1,128,128,1f);
            hyperAsteroid.asteroidImages[2] = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\asteroid3",1,128,128,1f);
            hyperAsteroid.asteroidImages[3] = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\asteroid4",1,128,128,1f);
            hyperAsteroid.asteroidImages[4] = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\asteroid5",1,128,128,1f);
            hyperAsteroid.asteroidExplosions = new AnimatedGraphic[hyperAsteroid.NUM_TYPES];
            // Each explosion animation has six damage frames followed by an empty frame, so it
            // ends on a blank image; for example, i = 2 loads asteroid3_d1 through asteroid3_d6.
            for (int i = 0; i < hyperAsteroid.asteroidExplosions.Length; i++)
            {
                // The asset names are numbered from 1, while the array is indexed from 0.
                int temp = i + 1;
                hyperAsteroid.asteroidExplosions[i] = new AnimatedGraphic();
                for (int j = 1; j <= 6; j++)
                {
                    hyperAsteroid.asteroidExplosions[i].AddGraphicToAnimation(Program.game.ContentManager, "HyperSection\\asteroids\\asteroid" + temp + "_d" + j, 138, 169, 1f);
                }
                hyperAsteroid.asteroidExplosions[i].AddGraphicToAnimation(Program.game.ContentManager, "HyperSection\\asteroids\\asteroidEmpty", 138, 169, 1f);

            }
                noteArea = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\noteArea",1,128,128,1f);
            hyperPlayerImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\hyperPlayer",1,128,128,1f);
            hyperSpeedOverlay = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Player\\hyperJumpTrail",1,128,128,1f);
            leftArrowMiss = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\leftArrowMiss",1,128,128,1f);
            rightArrowMiss = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\rightArrowMiss",1,128,128,1f);
            upArrowMiss = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\upArrowMiss",1,128,128,1f);

            upArrowHit = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\upArrowHit",1,128,128,1f);
            leftArrowHit = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\leftArrowHit",1,128,128,1f);
            rightArrowHit = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\rightArrowHit",1,128,128,1f);
            // The left, right and attack lists each hold six images. Draw indexes them by
            // Note.NoteColor, so that value must be between 0 and 5.
            dodgeLeftIndicators.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\leftArrow4", 1, 128, 128, 1f));
            dodgeLeftIndicators.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\leftArrow8", 1, 128, 128, 1f));
            dodgeLeftIndicators.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\leftArrow12", 1, 128, 128, 1f));
            dodgeLeftIndicators.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\leftArrow16", 1, 128, 128, 1f));
            dodgeLeftIndicators.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\leftArrow24", 1, 128, 128, 1f));
            dodgeLeftIndicators.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\leftArrow32", 1, 128, 128, 1f));
            dodgeRightIndicators.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\rightArrow4", 1, 128, 128, 1f));
            dodgeRightIndicators.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\rightArrow8", 1, 128, 128, 1f));
            dodgeRightIndicators.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\rightArrow12", 1, 128, 128, 1f));
            dodgeRightIndicators.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\rightArrow16", 1, 128, 128, 1f));
            dodgeRightIndicators.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\rightArrow24", 1, 128, 128, 1f));
            dodgeRightIndicators.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\rightArrow32", 1, 128, 128, 1f));
            attackIndicators.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\upArrow4", 1, 128, 128, 1f));
            attackIndicators.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\upArrow8", 1, 128, 128, 1f));
            attackIndicators.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\upArrow12", 1, 128, 128, 1f));
            attackIndicators.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\upArrow16", 1, 128, 128, 1f));
            attackIndicators.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\upArrow24", 1, 128, 128, 1f));
            attackIndicators.Add(MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\upArrow32", 1, 128, 128, 1f));
            ribbonVert = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\ribbonUp", 1, 128, 128, 1f);
            ribbonTurnLeft = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\ribbonLeftSmooth", 1, 128, 128, 1f);
            ribbonTurnRight = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\ribbonRightSmooth", 1, 128, 128, 1f);
            ribbonTurnLeftTight = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\ribbonLeftTight", 1, 128, 128, 1f);
            ribbonTurnRightTight = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\ribbonRightTight", 1, 128, 128, 1f);
            ribbonFadeOut = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\ribbonFade", 1, 128, 128, 1f);
            overlay = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\hyperOverlay", 1, 128, 128, 1f);
            hyperBG = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\hyperBG", 1, 128, 128, 1f);
            hyperBGFade = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\hyperBGfade", 1, 128, 128, 1f);
            transitionBGImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\transition", 1, 128, 128, 1f);
            shipGlow = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "HyperSection\\playerShipGlow", 1, 128, 128, 1f);
            
            //load 3D assets
            asteroidModels.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(), "Meshes\\Models\\asteroid1"));
            // These five large models are the pool that GetAsteroidModel picks from.
            asteroidModels.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(), "Meshes\\Models\\asteroid2"));
            asteroidModels.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(), "Meshes\\Models\\asteroid3"));
            asteroidModels.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(), "Meshes\\Models\\asteroid4"));
            asteroidModels.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(), "Meshes\\Models\\asteroid5"));

            // Only two textures are loaded, so GetAsteroidTexture accepts only index 0 or 1.
            asteroidTextures.Add(MediaManager.Instance.LoadTexture2D("Meshes\\Textures\\asteroid1"));
            asteroidTextures.Add(MediaManager.Instance.LoadTexture2D("Meshes\\Textures\\asteroid2"));

            asteroidModelsSmall = new List<int>();
            // A separate pool of five smaller models, used by GetSmallAsteroidModel.
            asteroidModelsSmall.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(), "Meshes\\Models\\asteroid6"));
            asteroidModelsSmall.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(), "Meshes\\Models\\asteroid7"));
            asteroidModelsSmall.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(), "Meshes\\Models\\asteroid8"));
            asteroidModelsSmall.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(), "Meshes\\Models\\asteroid9"));
            asteroidModelsSmall.Add(MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(), "Meshes\\Models\\asteroid10"));
        }

        #endregion

        #region SetUp

        /// <summary>
        /// Resets the stage and starts the slide-in. It also rebuilds the grid, clears any previous
        /// asteroids and arms a fresh asteroid generation. The startTime is truncated to int
        /// milliseconds and later marks the first note to draw.
        /// </summary>
        public void StartAsteroidField(double startTime)
        {
            transitioningIn = true;
            transitioningOut = false;
            transitionInEase = new SimpleEase();
            // The transition image eases from X = 1280 to X = -249. Draw stays in its slide-in
            // phase until this ease stops running.
            transitionInEase.Start(1280f, -249, 500f);
            transitionInEase.easeType = SimpleEase.EASE_TYPE.SINE;
            bgFader = new SimpleEase();
            // The first background pass goes from -1 to 1. After that, Draw alternates between a
            // pass from 2 down to -2 and a pass from 0 up to 9.
            bgFader.Start(-1, 1, 1000);
            bgFader.easeType = SimpleEase.EASE_TYPE.LINEAR;
            hyperCubes = new List<hyperCube>();
            // A grid of 13 rows by 15 columns, 195 tiles in all, spaced 99 pixels apart
            // horizontally and 70 vertically. The first row sits at Y = -70, so the rows span from
            // -70 to 770.
            for (int y = 0; y < 13; y ++)
            {
                for (int x = 0; x < 15; x++)
                {
                    hyperCube c = new hyperCube();
                    c.Init();
                    c.pos = new Vector2(x * 99, y * 70 - 70);
                    hyperCubes.Add(c);
                }
            }
            hyperAsteroids = new List<hyperAsteroid>();
            // This makes the first main-phase Draw collect the ribbon rectangles and scatter
            // asteroids around them.
            generateAsteroids = true;
            playerXPosEase.Start(0, 0, 0);
            playerXPosEase.easeType = SimpleEase.EASE_TYPE.QUADRIC_OUT;
            playerXPos = 0f;
            timerStart = Environment.TickCount;
            asteroidStartTime = (int)startTime;
            GameEngine.Instance.GetPlayer().SetInAsteroidSection(true);
            hyperSpeedOverlayAlpha = 5f;

            ZPosAsteroidSectionStart = Engine3D.Instance.GetCamera().Target.Z;
            // The player's 3D position is projected to screen space so that the ripple effect
            // begins at the ship.
            Vector2 screenPoint = Engine3D.Instance.Point3DToScreen2D(GameEngine.Instance.GetPlayersPosition());
            GameEngine.Instance.RippleThatBitch(screenPoint, true);
            RhythmEngine.Instance.UpdateMultiplier();
        }
        #endregion

        #region GettersAndSetters
        
        /// <summary>
        /// The random float is truncated to an index into asteroidModels, which holds five entries
        /// after LoadContent.
        /// </summary>
        public int GetAsteroidModel()
        {
            int temp = (int)Helper.Helper.RandomBetween(0, asteroidModels.Count);
            return asteroidModels[temp];
        }

        public int GetSmallAsteroidModel()
        {
            int temp = (int)Helper.Helper.RandomBetween(0, asteroidModelsSmall.Count);
            return asteroidModelsSmall[temp];
        }

        /// <summary>
        /// No range check is done; idx must index a loaded texture, which means 0 or 1.
        /// </summary>
        public int GetAsteroidTexture(int idx)
        {
            return asteroidTextures[idx];
        }
        
        public int GetStartingTime() { return asteroidStartTime; }

        /// <summary>
        /// Begins the exit: Draw keeps drawing the content while contentAlpha drops, and then
        /// slides the transition image out. Each tile shrinks to 0 after a delay of 0.75 times its
        /// Y, so lower rows shrink later; for example, Y = 700 waits 525 ms, and the row at -70
        /// gets a negative delay and starts at once.
        /// </summary>
        public void StopAsteroidField() {
            transitioningOut = true;
            for (int i = 0; i < hyperCubes.Count;i++){
                hyperCubes[i].SetToFade((int)(hyperCubes[i].pos.Y * 0.75f), 0);
            }
        }
        /// <summary>
        /// Called from Draw when the slide-out completes. It zeroes timerStart, which makes
        /// GetIsActive return false, and it clears the player's section flag.
        /// </summary>
        private void FinishedAsteroidField() {
            ZPosAsteroidSectionStart = -1;
            timerStart = 0;
            GameEngine.Instance.GetPlayer().SetInAsteroidSection(false);
            RhythmEngine.Instance.UpdateMultiplier();
        }
        public bool GetIsActive() { return timerStart != 0; }

        #endregion

        #region Update

        public void Update()
        {
        }

        #endregion
        public void ShowMissedNoteEffect()
        {
        }
        #region Draw

        public bool IsTransitioningIn() { return transitioningIn; }
        public bool IsTransitioningOut() { return transitioningOut; }
        public void TransitionIn() { }
        /// <summary>
        /// Runs once per frame and does both updating and drawing. It has three phases: the
        /// slide-in of the transition image, the slide-out once a requested exit has faded
        /// contentAlpha to 0 or below, and otherwise the main content with the grid, background,
        /// ribbon, asteroids, indicators and player.
        /// </summary>
        public void Draw()
        {
            if (transitioningIn)
            {

                // When the slide-in ease finishes, the content fade is reset to 0 and every tile
                // is told to grow to full scale. The delay is 0.75 times the tile's distance from
                // Y = 720, so the bottom rows appear first; for example, Y = 700 waits 15 ms and Y
                // = -70 waits 592 ms.
                if (!transitionInEase.IsRunning)
                {
                    contentAlpha = 0f;
                    for (int i = 0; i < hyperCubes.Count; i++)
                    {
                        float dif = Math.Abs(720f - hyperCubes[i].pos.Y);
                        hyperCubes[i].SetToFade((int)(dif * 0.75f),1);
                    }
                    transitioningIn = false;
                }
                transitionInEase.Update();
                Sprite tr = MediaManager.Instance.ContentList[transitionBGImage].spriteContainer;
                tr.Draw(Program.game.SpriteBatch, new Vector2(transitionInEase.CurrentValue, -140f), Color.White, 0, Vector2.Zero, 1f);
            }

            else if (transitioningOut && contentAlpha <= 0f)
            {

                // On the first frame here, the slide-in has already ended at -249, so the ease is
                // restarted toward 1280 over 900. When that run also stops, its value equals 1280
                // exactly, and the stage finishes and returns without drawing.
                if (!transitionInEase.IsRunning)
                {
                    if (transitionInEase.CurrentValue == 1280f)
                    {
                        FinishedAsteroidField();
                        return;
                    }
                    transitionInEase.Start(-249f, 1280, 900f);
                }
                transitionInEase.Update();
                Sprite tr = MediaManager.Instance.ContentList[transitionBGImage].spriteContainer;
                tr.Draw(Program.game.SpriteBatch, new Vector2(transitionInEase.CurrentValue, -140f), Color.White, 0, Vector2.Zero, 1f);
            }
            else
            {
               
                #region Background
                // The background cycle: whenever a pass ends away from -2, a pass from 2 to -2
                // over 2500 starts; when it ends at -2, a pass from 0 to 9 over 5000 starts. So
                // the layer fades out, then comes back and holds near full opacity while the value
                // is above 1.
                bgFader.Update();
                if (!bgFader.IsRunning)
                {
                    if (bgFader.CurrentValue == -2f)
                    {
                        bgFader.Start(0, 9, 5000);
                    }
                    else
                    {
                        bgFader.Start(2, -2, 2500);
                    }

                }
                // hyperBGFade is drawn fully opaque underneath, and hyperBG is blended over it
                // using the bgFader alpha.
                Sprite bg = MediaManager.Instance.ContentList[hyperBGFade].spriteContainer;
                bg.Draw(Program.game.SpriteBatch, new Vector2(0, 0), Color.White, 0, Vector2.Zero, 1f);
                bg = MediaManager.Instance.ContentList[hyperBG].spriteContainer;
                bg.Draw(Program.game.SpriteBatch, new Vector2(0, 0), new Color(Color.White, Math.Min(1f,bgFader.CurrentValue)), 0, Vector2.Zero, 1f);
                #endregion
                // Each tile is updated and drawn in the same pass, so its delayed scale change is
                // checked once per frame.
                for (int i = 0; i < hyperCubes.Count; i++)
                {
                    hyperCubes[i].Update();
                    hyperCubes[i].Draw();
                }

                float timeIn = (float)RhythmEngine.Instance.getMSecIn();
                float runningX = 0;
                // A fixed vertical offset that is added to every ribbon and indicator position.
                int HEIGHT = 360;
                playerXPosEase.Update();
                Sprite spriteToDraw;
                //player glow
                spriteToDraw = MediaManager.Instance.ContentList[shipGlow].spriteContainer;
                // Because panCameraAmount holds the negative of the previous frame's eased X, the
                // two terms almost cancel, and the glow stays near X = 440.
                spriteToDraw.Draw(Program.game.SpriteBatch, new Vector2(playerXPosEase.CurrentValue + 440 + panCameraAmount, 0), new Color(Color.White, contentAlpha), 0, Vector2.Zero, 1f);
                // last counts the notes drawn so far this frame. The first one sets minY and
                // firstYPos, and each later note overwrites maxY, so maxY ends at the top of the
                // last segment.
                int maxY=0, minY=0, last=0;
                float lastVal = 0;
                Vector2 lastDestination = Vector2.Zero;
                // This list is allocated only on the generation frame; on other frames it stays
                // null and is never touched.
                List<Rectangle> moveAbleBlocks = null;
                List<HyperNotes> hyperNotesToDraw = new List<HyperNotes>();
                float scrollFactor = RhythmEngine.Instance.hyperScrollRate * stageScrollSpeed;
                // The loop starts at 1 because each note is measured against the note before it.
                // Only notes strictly between the section start and
                // dangerousSections[1].msIntoSong are drawn.
                for (int i = 1; i < RhythmEngine.Instance.SongNotes.GetNotesCount(); i++)
                {
                    Note n = RhythmEngine.Instance.SongNotes.getNotes(i);
                    Note lastNote = RhythmEngine.Instance.SongNotes.getNotes(i - 1);
                    if (n.MSIntoSong > GetStartingTime() && n.MSIntoSong < RhythmEngine.Instance.SongNotes.dangerousSections[1].msIntoSong)
                    {
                        
                        // Milliseconds until the note are turned into pixels. Example: with
                        // hyperScrollRate 1, scrollFactor is 0.004, so a note 1000 ms ahead gives
                        // yPos 540, destination Y -540, and a drawn Y of -180 after HEIGHT is
                        // added.
                        double yPos = (n.MSIntoSong - timeIn) * 135f * scrollFactor;
                        double lastYPos = (lastNote.MSIntoSong - timeIn) * 135f * scrollFactor  ;
                        spriteToDraw = null;
                            Vector2 destination = new Vector2(570f + panCameraAmount, (float)Math.Round(-yPos));
                            float ribbonPanX = runningX;
                            int grabOffset = 0;
                            // The pixel gap to the previous note; for example, a 500 ms gap at a
                            // factor of 0.004 gives 270.
                            int height = (int)(Math.Round(yPos - lastYPos));
                            // Button 0 is a left lane change. The ribbon column moves 103 to the
                            // left. A gap of at least 210 pixels uses the smooth turn, which
                            // occupies 209 pixels; a shorter gap uses the tight turn, which
                            // occupies 101.
                            if (n.ButtonID == 0)
                            {

                                ribbonPanX -= 103f;
                                if (height >= 210)
                                {
                                    grabOffset = 209;
                                    spriteToDraw = MediaManager.Instance.ContentList[ribbonTurnLeft].spriteContainer;
                                }
                                else
                                {
                                    grabOffset = 101;
                                    spriteToDraw = MediaManager.Instance.ContentList[ribbonTurnLeftTight].spriteContainer;
                                }
                                lastDestination.X = destination.X + ribbonPanX;
                                lastDestination.Y = destination.Y + HEIGHT;
                                spriteToDraw.Draw(Program.game.SpriteBatch, new Vector2(destination.X + ribbonPanX, destination.Y + HEIGHT), new Color(Color.White, 0.8f * contentAlpha), 0, Vector2.Zero, 1f);

                            }
                            else if (n.ButtonID == 3)
                            {

                                ribbonPanX += 103f;
                                if (height >= 210)
                                {
                                    grabOffset = 209;
                                    spriteToDraw = MediaManager.Instance.ContentList[ribbonTurnRight].spriteContainer;
                                }
                                else
                                {
                                    grabOffset = 101;
                                    spriteToDraw = MediaManager.Instance.ContentList[ribbonTurnRightTight].spriteContainer;
                                }
                                lastDestination.X = destination.X + ribbonPanX;
                                lastDestination.Y = destination.Y + HEIGHT;
                                // The right-turn piece is placed at the old column, runningX,
                                // while ribbonPanX, which carries the column to the next note, is
                                // already shifted 103 to the right.
                                spriteToDraw.Draw(Program.game.SpriteBatch, new Vector2(destination.X + runningX, destination.Y + HEIGHT), new Color(Color.White, 0.8f * contentAlpha), 0, Vector2.Zero, 1f);

                            }
                            else
                            {
                                // Any other button keeps the ribbon straight in the current
                                // column.
                                lastDestination.X = destination.X + runningX;
                                lastDestination.Y = destination.Y + HEIGHT;
                            }
                            destination.X += runningX;
                            // The straight segment fills whatever gap the turn piece leaves.
                            // Example: a gap of 270 with the smooth turn leaves a segment 61
                            // pixels tall, 137 pixels wide, starting just below the turn.
                            height -= grabOffset;
                            Rectangle ribbonDestRect = new Rectangle((int)destination.X, (int)destination.Y + HEIGHT + grabOffset, 137, height);
                            // On the generation frame, each straight segment and each turn piece
                            // is recorded as an area the asteroids must avoid. A left turn widens
                            // its area 140 pixels to the left, and a right turn widens its area 50
                            // pixels to the right.
                            if (generateAsteroids)
                            {
                                if (moveAbleBlocks == null)
                                {
                                    moveAbleBlocks = new List<Rectangle>();
                                }
                                Rectangle ribbonDestRectMove = new Rectangle(ribbonDestRect.X, ribbonDestRect.Y, ribbonDestRect.Width + 25, ribbonDestRect.Height + grabOffset);
                                moveAbleBlocks.Add(ribbonDestRect);
                                if (n.ButtonID == 0)
                                {
                                    ribbonDestRectMove = new Rectangle(ribbonDestRect.X - 140, ribbonDestRect.Y - grabOffset, ribbonDestRect.Width + 140, grabOffset);
                                    moveAbleBlocks.Add(ribbonDestRectMove);
                                }
                                else if (n.ButtonID == 3)
                                {
                                    ribbonDestRectMove = new Rectangle(ribbonDestRect.X, ribbonDestRect.Y - grabOffset, ribbonDestRect.Width + 50, grabOffset);
                                    moveAbleBlocks.Add(ribbonDestRectMove);

                                }
                            }
                            // For the first drawn note, lastVal takes the previous frame's
                            // firstYPos, and then firstYPos takes this frame's value. On
                            // non-generation frames the result is the previous value minus the
                            // current one; for example, -540 last frame and -535 now gives -5, so
                            // the asteroids move down by 5 pixels, matching the ribbon.
                            if (last == 0)
                            {
                                lastVal = firstYPos;
                                minY = (int)destination.Y;
                                firstYPos = minY;
                                if (!generateAsteroids)
                                {
                                    lastVal -= firstYPos;
                                }
                            }
                            else
                            {
                                maxY = (int)destination.Y - height;
                            }

                            spriteToDraw = MediaManager.Instance.ContentList[ribbonVert].spriteContainer;
                            spriteToDraw.DrawWholeImageToDestinationRect(Program.game.SpriteBatch, ribbonDestRect, new Color(Color.White, 0.8f * contentAlpha));

                            // The note's timing relative to the song, in milliseconds. A note more
                            // than 200 ms past that is still ungraded is graded as a MISS and
                            // scored.
                            float distFromPlayer = n.MSIntoSong - timeIn;
                            if (distFromPlayer < -200)
                            {
                                if (n.getGrade() == Note.NO_GRADE)
                                {
                                    n.setGrading(Note.MISS, 200);
                                    RhythmEngine.Instance.UpdateScore(n.getGrade(), 200, 0, n);
                                }
                            }

                            // Each note triggers this only once, when it is graded or more than 50
                            // ms past. Left and right notes then move the player's target by 103
                            // and ease toward it over 450.
                            if (!n.hyperNoteSeen && (n.getGrade() != Note.NO_GRADE || distFromPlayer < -50))
                            {
                                n.hyperNoteSeen = true;

                                bool fast = grabOffset < 150;
                                if (n.ButtonID == 0)
                                {
                                    playerXPos -= 103f;
                                    playerXPosEase.Start(playerXPosEase.CurrentValue, playerXPos, fast ? 450 : 450);
                                }
                                else if (n.ButtonID == 3)
                                {
                                    playerXPos += 103f;
                                    playerXPosEase.Start(playerXPosEase.CurrentValue, playerXPos, fast ? 450 : 450);
                                }
                            }

                        Vector2 indicatorPos = new Vector2(destination.X + 26, destination.Y + HEIGHT + 167);
                        Vector2 fin = Vector2.Zero;
                        float bpm = RhythmEngine.Instance.getBPM();
                        if (n.ButtonID == 3)
                        {
                            indicatorPos.Y -= 4;
                            indicatorPos.X += 20;
                        }
                        else if (n.ButtonID == 1 || n.ButtonID == 2)
                        {
                            indicatorPos.X += 8;


                        }
                        else
                        {
                            indicatorPos.Y -= 4;
                        }
                        // fin is a copy of the Vector2 value, so the adjustments made to
                        // indicatorPos in the switch and afterwards do not change what is stored
                        // in asteroidIndicator.
                        fin = indicatorPos;
                        bool updateY = false;
                            
                        n.asteroidIcon = indicatorPos;
                        HyperNotes hyperNote = new HyperNotes();
                        switch (n.ButtonID)
                        {
                        case 0:
                            // Grades below 3 take the hit branch: the indicator fades by 0.065
                            // times the speed offset each frame and snaps to Y = 522. If the grade
                            // is not below 3 and the note is more than 50 ms past, the miss image
                            // is shown; otherwise the countdown image is chosen by NoteColor.
                            if (n.getGrade() < 3)
                            {
                                n.alpha -= GameEngine.GetSpeedOffset() * 0.065f;
                                indicatorPos.Y = 522;
                                hyperNote.imageIndex = leftArrowHit;
                            }
                            else if (RhythmEngine.Instance.getMSecIn() > n.MSIntoSong + 50)
                            {
                                hyperNote.imageIndex = leftArrowMiss;
                            }
                            else
                            {

                                hyperNote.imageIndex = dodgeLeftIndicators[n.NoteColor];
                            }
                            
                            break;
                        case 3:
                            if (n.getGrade() < 3)
                            {
                                n.alpha -= GameEngine.GetSpeedOffset() * 0.065f;
                                indicatorPos.Y = 522;
                                hyperNote.imageIndex = rightArrowHit;
                            }
                            else if (RhythmEngine.Instance.getMSecIn() > n.MSIntoSong + 50)
                            {
                                hyperNote.imageIndex = rightArrowMiss;
                            }
                            else
                            {

                                hyperNote.imageIndex = dodgeRightIndicators[n.NoteColor];
                            }
                            break;
                        default:
                            // This marks the default case, for buttons other than 0 and 3, so that
                            // the X adjustment below takes the attack branch.
                            updateY = true;
                            if (n.getGrade() < 3)
                            {
                                n.alpha -= GameEngine.GetSpeedOffset() * 0.065f;
                                indicatorPos.Y = 522+8;
                                hyperNote.imageIndex = upArrowHit;
                            }
                            else if (RhythmEngine.Instance.getMSecIn() > n.MSIntoSong + 50)
                            {
                                hyperNote.imageIndex = upArrowMiss;
                            }
                            else
                            {

                                hyperNote.imageIndex = attackIndicators[n.NoteColor];
                            }
                            break;
                        }
                        hyperNote.alpha = n.alpha;
                        n.asteroidIndicator = fin;
                        if (updateY)
                        {
                           indicatorPos.X -= 2;
                           hyperNote.pos = indicatorPos;
                       }
                        else
                        {
                            // The final X adjustments for each direction: left indicators move 14
                            // to the right, and right indicators move 322 to the left.
                            if (n.ButtonID == 0)
                            {
                                indicatorPos.X +=14;
                            }
                            else if (n.ButtonID == 3)
                            {
                                indicatorPos.X -=322;
                            }
                            hyperNote.pos = indicatorPos;
                        }

                        hyperNotesToDraw.Add(hyperNote);
                        // The column reached by this note becomes the starting column for the next
                        // note's ribbon.
                        runningX = ribbonPanX;
                        last++;
                    }
                }
                 
                // A fade-out cap is drawn 500 pixels above the last segment, so the ribbon does
                // not end abruptly.
                spriteToDraw = MediaManager.Instance.ContentList[ribbonFadeOut].spriteContainer;
                spriteToDraw.Draw(Program.game.SpriteBatch, new Vector2(lastDestination.X, lastDestination.Y - 500), new Color(Color.White, 0.8f * contentAlpha), 0, Vector2.Zero, 1f);
                // The one-time asteroid generation runs on the first main-phase frame and needs at
                // least one note in range, so that moveAbleBlocks has entries. A 3000-pixel-tall
                // block, widened 150 pixels on each side, is added above the last segment. Then
                // 550 random placements are tried, and those overlapping any block or any accepted
                // asteroid are dropped, so at most 550 asteroids are created.
                if (generateAsteroids)
                {
                    generateAsteroids = false;
                    
                        maxY += minY;
                    
                    Rectangle tempR = new Rectangle(moveAbleBlocks[moveAbleBlocks.Count - 1].X-150, moveAbleBlocks[moveAbleBlocks.Count - 1].Y-3000, moveAbleBlocks[moveAbleBlocks.Count - 1].Width+300, 3000);
                    moveAbleBlocks.Add(tempR);
                    for (int d = 0; d < 550; d++)
                    {
                        hyperAsteroid b = new hyperAsteroid();
                        // X spans the screen width with a small margin. Y is picked between the
                        // top of the ribbon, shifted by minY, and -1000.
                        b.pos = new Vector2(Helper.Helper.RandomBetween(-15, 1275), Helper.Helper.RandomBetween(maxY, -1000));
                        b.Init();
                        bool success = true;
                        for (int j = 0; j < moveAbleBlocks.Count; j++)
                        {
                            // The candidate's rectangle is padded by 10 pixels, which leaves a
                            // small gap between asteroids and the ribbon.
                            if (moveAbleBlocks[j].Intersects(new Rectangle((int)b.pos.X, (int)b.pos.Y, b.width + 10, b.height + 10)))
                            {
                                success = false;
                                break;
                            }
                        }
                        if (success)
                        {
                            for (int j = 0; j < hyperAsteroids.Count; j++)
                            {
                                Rectangle tempRo = new Rectangle((int)hyperAsteroids[j].pos.X, (int)hyperAsteroids[j].pos.Y, hyperAsteroids[j].width, hyperAsteroids[j].height);
                                if (tempRo.Intersects(new Rectangle((int)b.pos.X, (int)b.pos.Y, b.width + 10, b.height + 10)))
                                {
                                    success = false;
                                    break;
                                }
                            }
                        }
                        if (success)
                        {
                            hyperAsteroids.Add(b);
                        }
                    }
                }
                // Asteroids scroll by the same amount as the ribbon this frame and are shifted by
                // the camera pan.
                for (int i = 0; i < hyperAsteroids.Count; i++)
                {
                    hyperAsteroids[i].Update(-lastVal);
                    hyperAsteroids[i].Draw(panCameraAmount);
                }

                spriteToDraw = MediaManager.Instance.ContentList[noteArea].spriteContainer;
                spriteToDraw.Draw(Program.game.SpriteBatch, new Vector2(10, 524), new Color(Color.White, 1f * contentAlpha), 0, Vector2.Zero, 1f);
                spriteToDraw = MediaManager.Instance.ContentList[hyperIndicator].spriteContainer;
                spriteToDraw.Draw(Program.game.SpriteBatch, new Vector2(572, 520), new Color(Color.White, 1f * contentAlpha), 0, Vector2.Zero, 1f);
                for (int i = 0; i < hyperNotesToDraw.Count; i++)
                {
                    // An attack hit is drawn twice, mirrored apart, with the spread growing as it
                    // fades. Example: at alpha 0.6 the shake is 30, so the two copies sit 30
                    // pixels to each side.
                    if (hyperNotesToDraw[i].imageIndex == upArrowHit)
                    {
                        float shake = 75-(75*hyperNotesToDraw[i].alpha);
                        MediaManager.Instance.ContentList[hyperNotesToDraw[i].imageIndex].spriteContainer.Draw(Program.game.SpriteBatch, hyperNotesToDraw[i].pos+ new Vector2(shake, 0), new Color(Color.White, hyperNotesToDraw[i].alpha * contentAlpha), 0, Vector2.Zero, 1f);
                        MediaManager.Instance.ContentList[hyperNotesToDraw[i].imageIndex].spriteContainer.Draw(Program.game.SpriteBatch, hyperNotesToDraw[i].pos + new Vector2(-shake, 0), new Color(Color.White, hyperNotesToDraw[i].alpha * contentAlpha), 0, Vector2.Zero, 1f);
                    }
                    else
                    {
                    MediaManager.Instance.ContentList[hyperNotesToDraw[i].imageIndex].spriteContainer.Draw(Program.game.SpriteBatch, hyperNotesToDraw[i].pos, new Color(Color.White, hyperNotesToDraw[i].alpha * contentAlpha), 0, Vector2.Zero, 1f);
                    }
                }
                // The pan is updated only after the world has been drawn, so the world uses the
                // previous frame's pan. The player's X works out to the eased X plus 608 minus the
                // eased X, which is always 608.
                panCameraAmount = -playerXPosEase.CurrentValue;
                spriteToDraw = MediaManager.Instance.ContentList[hyperPlayerImage].spriteContainer;
                spriteToDraw.Draw(Program.game.SpriteBatch, new Vector2(playerXPosEase.CurrentValue + 608 + panCameraAmount, 553), new Color(Color.White, contentAlpha), 0, Vector2.Zero, 1f);
                spriteToDraw = MediaManager.Instance.ContentList[overlay].spriteContainer;
                spriteToDraw.Draw(Program.game.SpriteBatch, Vector2.Zero, Color.White, 0, Vector2.Zero, 1f);


                // Until the content is fully visible, the transition image, which rests at -249
                // after the slide-in, is drawn with the inverse alpha, so the two layers
                // cross-fade.
                if (contentAlpha < 1f)
                {
                    spriteToDraw = MediaManager.Instance.ContentList[transitionBGImage].spriteContainer;
                    spriteToDraw.Draw(Program.game.SpriteBatch, new Vector2(transitionInEase.CurrentValue, -140f), new Color(Color.White, 1 - contentAlpha), 0, Vector2.Zero, 1f);
                }
                // The fade moves by 0.03 times the speed offset each frame, about 34 frames at an
                // offset of 1. Fading in is capped at 1. Fading out continues until contentAlpha
                // reaches 0 or below, and the slide-out branch takes over on the next frame.
                if (transitioningOut)
                {
                    contentAlpha -= 0.03f * GameEngine.GetSpeedOffset();
                }
                else if (contentAlpha < 1f)
                {
                    contentAlpha += 0.03f * GameEngine.GetSpeedOffset();
                }
                else
                {
                    contentAlpha = 1f;
                }
            }
        }


        #endregion
    }
}
