/*
 * The player's ship: it loads its own model, exhaust particles and two lights, moves from input or
 * forced targets, auto-fires at a boss, handles death and respawn, and draws itself. Move* calls
 * write one axis of forceToApply, and Update applies that force once and then zeroes it, so
 * movement calls for a frame must come before that frame's Update. DestroyPlayer hides the avatar
 * and stamps deathTimer. Update later either flags game over or respawns the ship with the ease
 * and spin animations and starts flickerTimer. Draw runs the flicker and sets isAlive again.
 * Initialize must run before Update or Draw, because it creates the eases, particles and lights
 * they use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Engine;

using Microsoft.Xna.Framework;
using RhythmDestruction_Windows.Source.Helper;
using static RhythmDestruction_Windows.Source.Helper.Input;
using DPSF.ParticleSystems;
using RhythmDestruction_Windows.Source.Graphics;
using DPSF;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.Menu;
using RhythmDestruction_Windows.Source.Map;
using RhythmDestruction_Windows.Source.UI;
using RhythmDestruction_Windows.Source.Audio;

namespace RhythmDestruction_Windows.Source.Player
{
    /// <summary>
    /// Per-frame position lives in local space (m_Position), and Update converts it to shipWorldPos
    /// from the camera's travel; drawing, bullets, lights and collisions all use the world copy.
    /// </summary>
    public class PlayerContainer : BaseEntity
    {

        /// <summary>
        /// Starting value of numLives; DestroyPlayer only decrements it in Normal mode.
        /// </summary>
        public static int LIVES_PER_LEVEL = 4;
        /// <summary>
        /// Length in milliseconds of the first flicker half-period after a respawn; Draw restores
        /// it when the flicker ends.
        /// </summary>
        private static int MAX_FLICKER_DELAY = 225;
        /// <summary>
        /// Factor applied to flickerDelay on every flicker toggle: 225 × 0.9^52 is about 0.94, so
        /// the flicker ends after 52 toggles, once the delay drops to 1 ms or less.
        /// </summary>
        private static float DELAY_DECREMENT = 0.9f;

        /// <summary>
        /// Force per frame for a full-strength move; Update further scales it by
        /// GameEngine.GetSpeedOffset() and GameEngine.SPEED_OFFSET.
        /// </summary>
        public static float DEFAULT_SPEED = 0.16f;
        /// <summary>
        /// A public value that callers can pass to SetMaxSpeed; inside this class any m_maxSpeed
        /// other than DEFAULT_SPEED counts as sprinting.
        /// </summary>
        public static float SPRINT_SPEED = 0.3f;

        /// <summary>
        /// Static and shared by every instance; Initialize overwrites it with the model's collision
        /// radius plus 0.05.
        /// </summary>
        public static float SIZE = 0.23f;//Radius

        /// <summary>
        /// False while the ship is destroyed and waiting to respawn; Update uses it to choose
        /// between respawn handling and normal exhaust emission.
        /// </summary>
        public bool drawAvatar;

        private int numLives = LIVES_PER_LEVEL;
        /// <summary>
        /// TickCount at the moment of death; Update respawns 500 ms later, or sets isDead 6500 ms
        /// later once lives reach zero.
        /// </summary>
        private int deathTimer; //Timer for when the avatar is "dead"

        private int modelIndex;
        private int textureIndex;
        /// <summary>
        /// Content index of the additive glow sprite that DrawPlayerParticles fades in while
        /// sprinting.
        /// </summary>
        private int speedBurstGlow;

        private bool inputEnabled = true;

        //Position
        public Vector3 m_Position = new Vector3(0, 0, 3);
        /// <summary>
        /// Only SetMaxSpeed changes it, and the Move methods multiply their force by it.
        /// </summary>
        private float m_maxSpeed = DEFAULT_SPEED;
        /// <summary>
        /// Set by the Move methods and cleared at the end of every Update.
        /// </summary>
        private bool m_movingX = false;
        private bool m_movingY = false;
        /// <summary>
        /// Displacement requested for this frame. Each Move call overwrites one component, so a
        /// later call on the same axis replaces an earlier one. Update adds it to m_Position and
        /// resets it to zero, and forced movement zeroes it as well.
        /// </summary>
        private Vector3 forceToApply;//Virtual forx applied to the avatar when he is going somewhere specific

        /// <summary>
        /// -1 until the first movement made by the player (not forced), then the song time in
        /// milliseconds at that moment; Initialize resets it.
        /// </summary>
        public int timeMovedFirstLeft = -1;
        public int timeMovedFirstRight = -1;
        public int timeMovedFirstUp = -1;
        public int timeMovedFirstDown = -1;
        /// <summary>
        /// Score percentage at the first movement of the player in each direction, or -1 until
        /// then.
        /// </summary>
        public float percentScoreAtFirstLeftMovement = -1;
        public float percentScoreAtFirstRightMovement = -1;
        public float percentScoreAtFirstUpMovement = -1;
        public float percentScoreAtFirstDownMovement = -1;

        /// <summary>
        /// The X and Z force actually applied in the last Update; they outlive the reset of
        /// forceToApply and feed GetVector and ShootingAnimation.
        /// </summary>
        private float m_fDX = 0.0f;
        private float m_fDY = 0.0f;
        /// <summary>
        /// Roll angle in radians that gives the banking look, kept within ±0.3 by Update.
        /// </summary>
        private float turnAmount = 0.0f;
        private int turning = 0;
        private Vector2 prevForwardNormal = Vector2.Zero;

        //Space stuff
        public int asteroidLives = 3;

        //Effects
        DPSF.ParticleSystems.ExaustPS exaustParticles;
        /// <summary>
        /// Centre relative to the ship, taken from the model's first collision entry;
        /// GetCollisionPosition adds shipWorldPos to it.
        /// </summary>
        public BoundingSphere boundingSphere;
        /// <summary>
        /// Used in two ways. After a respawn it runs 75→0 and drives Y and Z as the ship descends.
        /// While the ship is dead it runs from the current X to 0 and drives X.
        /// </summary>
        private SimpleEase ease;
        /// <summary>
        /// Extra roll added to turnAmount in Draw; on respawn it unwinds from -1600 degrees to 0
        /// over 2000 ms.
        /// </summary>
        private SimpleEase spin;

        /// <summary>
        /// Set to red on death; each Draw moves every channel toward 1 until the value is white
        /// again.
        /// </summary>
        private Color shipColor = Color.White;
        /// <summary>
        /// -1 when not flickering, otherwise the TickCount of the last flicker toggle. While it is
        /// set, DestroyPlayer does nothing and auto-fire is off.
        /// </summary>
        private int flickerTimer = -1;
        private float flickerDelay = MAX_FLICKER_DELAY;
        private bool flickerShowing = true;

        /// <summary>
        /// Recomputed from GetWorldPosition at the start of every Update.
        /// </summary>
        public Vector3 shipWorldPos = Vector3.Zero;
        /// <summary>
        /// World positions of the auto-fire shots; Update moves them, tests them against the boss
        /// and removes them.
        /// </summary>
        private List<Vector3> bulletShots = new List<Vector3>();
        /// <summary>
        /// Vector3.Zero means no forced target, so the exact origin can never be a destination.
        /// </summary>
        private Vector3 moveToLocation = Vector3.Zero;
        /// <summary>
        /// TickCount of the last forced-movement step.
        /// </summary>
        private int lastForcedMovement = 0;
        /// <summary>
        /// Public switch that Update checks before adding an auto-fire shot.
        /// </summary>
        public bool CAN_FIRE_AUTO = true;

        /// <summary>
        /// Sprint meter from 0 to 100; it drains while sprinting and refills otherwise.
        /// </summary>
        public float sprintAmount = 100;
        /// <summary>
        /// Becomes true when the meter hits 0 and stays true until it refills to 100, which blocks
        /// SetMaxSpeed from starting a sprint in between.
        /// </summary>
        public bool sprintEmpty = false;
        private bool introAnim = true;
        private float distanceTraveledX = 0;
        private float distanceTraveledY = 0;
        /// <summary>
        /// Opacity from 0 to 1 of the speed-burst glow, eased in and out in DrawPlayerParticles.
        /// </summary>
        private float speedBurstAlpha = 0;
        public bool stayedInUpperAreaOfScreen = true;

        public bool moveAndShot = false;
        /// <summary>
        /// TickCount of the last auto-fire shot; the -1 start lets the first shot fire at once.
        /// </summary>
        private int lastShot = -1;
        private int bulletShot;

        /// <summary>
        /// Small blue light placed on the ship, in addition to the dimmer grey light, which Update
        /// places one unit above it.
        /// </summary>
        private PointLight light2;

        /// <summary>
        /// Cleared by DestroyPlayer and set again by Draw once the respawn flicker passes its first
        /// delay; GetIsAlive also requires drawAvatar.
        /// </summary>
        private bool isAlive = true;
        /// <summary>
        /// Set by Update 6.5 s after the last life is lost.
        /// </summary>
        public bool isDead = false;

        public PlayerContainer() 
        {

        }

        /// <summary>
        /// Resets the per-level state and loads content, so it must run before Update or Draw. Each
        /// call registers two new lights with Engine3D.
        /// </summary>
        public void Initialize()
        {

            m_Position = new Vector3(0, 0, 3);

            // Starting a zero-length ease from 0 to 0 and updating it once gives the ease a value
            // before the first real animation.
            ease = new SimpleEase();
            ease.easeType = SimpleEase.EASE_TYPE.QUADRIC_OUT;
            ease.Start(0, 0, 0);
            ease.Update();

            spin = new SimpleEase();
            spin.easeType = SimpleEase.EASE_TYPE.QUADRIC_OUT;
            spin.Start(0, 0, 0);
            spin.Update();

            timeMovedFirstLeft = -1;
            timeMovedFirstRight = -1;
            timeMovedFirstUp = -1;
            timeMovedFirstDown = -1;

            percentScoreAtFirstLeftMovement = -1;
            percentScoreAtFirstRightMovement = -1;
            percentScoreAtFirstUpMovement = -1;
            percentScoreAtFirstDownMovement = -1;

            drawAvatar = true;

            moveAndShot = false;
            distanceTraveledX = 0;
            distanceTraveledY = 0;

            // customSkins is indexed only when currentSkinIndex is in range; for example, with two
            // custom skins and an index of 5 the ship falls back to skin 0 and loads playerShip0.
            int curSkinIndex = 0;
            if (ProfileManager.Instance.currentSkinIndex < ProfileManager.Instance.customSkins.Count)
            {
                curSkinIndex = ProfileManager.Instance.customSkins[ProfileManager.Instance.currentSkinIndex];
            }

            speedBurstGlow = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Particles\\speedBoost", 1, 123, 15, 1);

            forceToApply = Vector3.Zero;

            modelIndex = MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(), "Meshes\\Models\\playerShip" + curSkinIndex, "Meshes\\Textures\\playerTexture" + curSkinIndex, false, "Meshes\\Textures\\playerTextureSpec" + curSkinIndex, 0.25f, 0.1f);
            // The sphere's centre and radius come from the first entry of the model's first
            // collision group, so the model must have at least one.
            boundingSphere = new BoundingSphere(MediaManager.Instance.ModelList[modelIndex].collisionGroups[0][0].matrix.Translation, MediaManager.Instance.ModelList[modelIndex].collisionGroups[0][0].radius);
          
            // Adds 0.05 to the collision radius, which rewrites the shared static for every
            // instance.
            SIZE = boundingSphere.Radius+0.05f;

            textureIndex = MediaManager.Instance.LoadTexture2D("Meshes\\Textures\\crossTexture");

            bulletShot = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Particles\\playerBullet", 1, 0, 0, 1);

            // Emission stays manual until Update sees a visible avatar; SetInAsteroidSection must
            // come after this line, because it writes to the particle system.
            exaustParticles = new ExaustPS(Program.game);
            exaustParticles.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
            exaustParticles.Emitter.ParticlesPerSecond = 150;
            // Stays off until Update turns on automatic emission while drawAvatar is true.
            exaustParticles.Emitter.EmitParticlesAutomatically = false;
            exaustParticles.Emitter.PositionData.Position = m_Position;
            // Leaves input enabled and the normal exhaust look in place; it does not clear a
            // pending moveToLocation.
            SetInAsteroidSection(false);

            isDead = false;

            // Dim grey light; Update moves it one unit above the ship each frame.
            light = new PointLight(Vector4.Zero);
            light.Range = 13;
            light.Falloff = 1;
            light.Color = new Color(40, 40, 40).ToVector4();
            Engine3D.Instance.AddLight(ref light);

            // Short-range blue light that Update keeps at the ship's position.
            light2 = new PointLight(Vector4.Zero);
            light2.Range = 4;
            light2.Falloff = 0.1f;
            light2.Color = Color.LightBlue.ToVector4();
            Engine3D.Instance.AddLight(ref light2);

        }

        public void Start()
        {

        }

        /// <summary>
        /// Entering the section disables input, sets a large life count and flies the ship toward
        /// (0,0,10) with a denser exhaust. Leaving it only re-enables input and restores the normal
        /// exhaust.
        /// </summary>
        public void SetInAsteroidSection(bool isInAsteroidSection)
        {
            // With input disabled, only calls with forceMovement true or the moveToLocation glide
            // can move the ship.
            if (isInAsteroidSection)
            {
                asteroidLives = 3000;
                EnableInput(false);
                MoveToLocation(new Vector3(0, 0, 10));
                exaustParticles.Emitter.ParticlesPerSecond = 350;
                exaustParticles.SetParticleProperties(2, 2, 0.1f, 0.1f, new Vector3(-2, 0, 10), new Vector3(2, 0, 5), 0.1f, 0.75f);
            }
            else
            {

                // Any target set while in the section keeps gliding, because moveToLocation is not
                // cleared here.
                EnableInput(true);

                //Particle settings...dark color...short life...small size
                exaustParticles.SetParticleProperties(2, 2, 0.1f, 0.1f, new Vector3(-2, 0, 5), new Vector3(2, 0, 10), 0.1f, 0.1f);
                exaustParticles.Emitter.ParticlesPerSecond = 100;
            }
        }

        public void EnableInput(bool enable)
        {
            inputEnabled = enable;
        }

        /// <summary>
        /// Update glides the ship 10% of the remaining distance per step until it is within 0.1,
        /// then clears the target.
        /// </summary>
        public void MoveToLocation(Vector3 destination)
        {
            moveToLocation = destination;
        }

        public void AsteroidSectionMiss()
        {
        }

        /**
         * Adjusts where we are in the asteroid field so we are directly above any active lane
         */
        public void AdjustAsteroidSectionPosition(Note curNote)
        {
            // Each note moves the ship at most once. An X-button note puts the ship 3 units left
            // of the note's X, and a B-button note 3 units right. Notes for any other button are
            // only marked as passed.
            if (!curNote.AsteroidNotePassed) //Don't force our location if the note is long gone
            {
                curNote.AsteroidNotePassed = true;
                // The target keeps Z at 10, matching the depth used when the asteroid section
                // starts.
                if (curNote.ButtonID == GameEngine.X_Button)
                {
                    MoveToLocationInAsteroidSection(curNote.Position.X - 3);
                }
                else if (curNote.ButtonID == GameEngine.B_Button)
                {
                    MoveToLocationInAsteroidSection(curNote.Position.X + 3);
                }
            }
        }

        /// <summary>
        /// Y is fixed at 0 and Z at 10, so only the lane position changes.
        /// </summary>
        public void MoveToLocationInAsteroidSection(float x)
        {
            MoveToLocation(new Vector3(x, 0, 10));
        }

        public void Shutdown()
        {
        }

        public Vector3 GetPosition()
        {
            return m_Position;
        }

        /// <summary>
        /// Shifts Z by how far the camera target has travelled from the starting position.
        /// </summary>
        public Vector3 GetWorldPosition()
        {
            Vector3 ret = m_Position;
            // Example: StartingPosition 100 and camera target Z 60 give an offset of 40, so a
            // local Z of 3 becomes -37.
            ret.Z -= (Engine3D.Instance.StartingPosition - (Engine3D.Instance.GetCamera().Target.Z));
            return ret;
        }

        public Vector3 GetCollisionPosition()
        {
            return shipWorldPos + boundingSphere.Center;
        }

        /// <summary>
        /// False while the ease runs, which covers both the dead slide and the respawn descent.
        /// </summary>
        public bool GetCanMove()
        {
            return !ease.IsRunning;
        }

        public int GetNumLives()
        {
            return numLives;
        }

        /// <summary>
        /// The direction of travel combines the last applied X and Z force with the scroll speed on
        /// Z. Example: m_fDX 0.16, m_fDY 0 and scroll 0.12 give (0.16,0,0.12), which normalizes to
        /// (0.8,0,0.6).
        /// </summary>
        public Vector3 GetVector()
        {
            Vector3 vec = new Vector3(m_fDX, 0, m_fDY + RhythmEngine.Instance.currentScrollSpeed);
            // Returns zero instead of normalizing a zero-length vector.
            if (vec.X == 0 && vec.Y == 0 && vec.Z == 0)
                return Vector3.Zero;
            vec.Normalize();
            return vec;
        }

        public void MoveLeft(bool forceMovement)
        {
            MoveLeft(forceMovement, 1);
        }

        /// <summary>
        /// A forced move ignores disabled input and does not count toward the first-movement stats;
        /// otherwise disabled input makes the call do nothing.
        /// </summary>
        public void MoveLeft(bool forceMovement, float speed)
        {
            // Every directional Move overload starts with this same gate.
            if (!inputEnabled && !forceMovement)
            {
                return;
            }

            m_movingX = true;

            // When the stick is past the deadzone, speed is scaled by tilt plus 0.3 and capped at
            // 1. A tilt of -0.5 gives 0.8 and a force of -0.128, while -0.9 gives 1.2, which is
            // capped to 1. Inside the deadzone the caller's speed is used uncapped.
            if (GamePad.ThumbSticks.Left.X < -Game1.JOYSTICK_DEADZONE)
            {
                speed *= Math.Abs(GamePad.ThumbSticks.Left.X) + 0.3f;
                speed = Math.Min(1, speed);
            }

            forceToApply.X = -m_maxSpeed * speed;

            // Only the first movement by the player in a level is recorded, until Initialize
            // resets it to -1.
            if (timeMovedFirstLeft == -1 && !forceMovement)
            {
                timeMovedFirstLeft = (int)RhythmEngine.Instance.getMSecIn();
                percentScoreAtFirstLeftMovement = RhythmEngine.Instance.GetScorePercentage();
            }
        }

        public void MoveRight(bool forceMovement)
        {
            MoveRight(forceMovement, 1);
        }

        public void MoveRight(bool forceMovement, float speed)
        {
            if (!inputEnabled && !forceMovement)
            {
                return;
            }

            m_movingX = true;

            if (GamePad.ThumbSticks.Left.X > Game1.JOYSTICK_DEADZONE)
            {
                speed *= Math.Abs(GamePad.ThumbSticks.Left.X)+0.3f;
                speed = Math.Min(1, speed);
            }

            forceToApply.X = m_maxSpeed * speed;
            if (timeMovedFirstRight == -1 && !forceMovement)
            {
                timeMovedFirstRight = (int)RhythmEngine.Instance.getMSecIn();
                percentScoreAtFirstRightMovement = RhythmEngine.Instance.GetScorePercentage();
            }
        }

        public void MoveDown(bool forceMovement)
        {
            MoveDown(forceMovement, 1);
        }

        /// <summary>
        /// Positive Z moves the ship down the screen, which the MoveUp overloads mirror with
        /// negative Z.
        /// </summary>
        public void MoveDown(bool forceMovement, float speed)
        {
            if (!inputEnabled && !forceMovement)
            {
                return;
            }

            m_movingY = true;

            if (GamePad.ThumbSticks.Left.Y < -Game1.JOYSTICK_DEADZONE)
            {
                speed *= Math.Abs(GamePad.ThumbSticks.Left.Y)+0.3f;
                speed = Math.Min(1, speed);
            }

            // Writing Z replaces any MoveUp force set earlier in the same frame.
            forceToApply.Z = m_maxSpeed * speed;
            if (timeMovedFirstDown == -1 && !forceMovement)
            {
                timeMovedFirstDown = (int)RhythmEngine.Instance.getMSecIn();
                percentScoreAtFirstDownMovement = RhythmEngine.Instance.GetScorePercentage();
            }
        }

        public void MoveUp(bool forceMovement)
        {
            MoveUp(forceMovement, 1);
        }

        public void MoveUp(bool forceMovement, float speed)
        {
            if (!inputEnabled && !forceMovement)
            {
                return;
            }

            m_movingY = true;

            if (GamePad.ThumbSticks.Left.Y > Game1.JOYSTICK_DEADZONE)
            {
                speed *= Math.Abs(GamePad.ThumbSticks.Left.Y)+0.3f;
                speed = Math.Min(1, speed);
            }

            // Negative Z is up the screen.
            forceToApply.Z = -m_maxSpeed*speed;//up

            if (timeMovedFirstUp == -1 && !forceMovement)
            {
                timeMovedFirstUp = (int)RhythmEngine.Instance.getMSecIn();
                percentScoreAtFirstUpMovement = RhythmEngine.Instance.GetScorePercentage();
            }
        }

        public void LoadContent()
        {
        }

        /// <summary>
        /// Draws the auto-fire shots as 2D sprites at their projected positions, then runs the
        /// flicker timing and draws the ship model.
        /// </summary>
        public void Draw(SpriteBatch sb, SampleArcBallCamera camera)
        {
            
                
            // Shots are drawn even while the avatar is hidden.
            if (bulletShots.Count > 0)
            {
                for (int i = 0; i < bulletShots.Count; i++)
                {
                    MediaManager.Instance.ContentList[bulletShot].spriteContainer.Draw(Program.game.SpriteBatch, Engine3D.Instance.Point3DToScreen2D(bulletShots[i]), Color.White, 0, new Vector2(33, 80), 1);
                }
            }

            if (drawAvatar)
            {
                if (flickerTimer != -1)
                {
                    // Past one delay the ship counts as alive again. Past two delays the timer
                    // restarts, the delay shrinks by 10% and visibility toggles. Example: toggles
                    // happen after about 450 ms, then 405 ms, then 364 ms.
                    int diff = System.Environment.TickCount - flickerTimer;
                    if (diff > flickerDelay)
                    {
                        isAlive = true;
                        // Ending the flicker puts every value back to its idle state, so that
                        // DestroyPlayer works again.
                        if (diff > (flickerDelay * 2))
                        {
                            flickerTimer = System.Environment.TickCount;
                            flickerDelay *= DELAY_DECREMENT;
                            flickerShowing = !flickerShowing;
                            // The flicker ends once the delay has shrunk to 1 ms or less.
                            if (flickerDelay <= 1)
                            {
                                flickerShowing = true;
                                flickerDelay = MAX_FLICKER_DELAY;
                                flickerTimer = -1;
                            }
                        }
                        //Only hide if we are dead....alive, always show
                        if (!flickerShowing)
                        {
                            // The hidden phase only applies after the respawn descent has
                            // finished; while the ease runs the ship is always drawn.
                            if (!ease.IsRunning) //If we are respawning...we must show
                                return;
                        }
                    }
                }

                Vector3 shipDisplayLocation = shipWorldPos;

                RDTexture dynTex = (RDTexture)MediaManager.Instance.RDTextures[textureIndex];

                Matrix rdCrossMatrix = Matrix.CreateTranslation(shipDisplayLocation);
                // Rolls by bank plus spin, turns 180 degrees about Y, then translates to the world
                // position.
                Matrix rdCrossMatrix2 = Matrix.CreateRotationZ(turnAmount + spin.CurrentValue) * Matrix.CreateRotationY(MathHelper.ToRadians(180)) * rdCrossMatrix;

                /////EVERYTHING ABOVE THIS IS SPRITEBATCH...BELOW IS 3d

                Engine3D.Instance.DrawModel(modelIndex, dynTex.material, rdCrossMatrix2, 1, false, false);

                // Each call adds 0.05 × speed offset to every channel, capped at 1. Starting from
                // red at an offset of 1, green and blue reach 1 after 20 draws.
                if (shipColor != Color.White)
                {
                    Vector3 color = shipColor.ToVector3();
                    color.X += 0.05f * GameEngine.GetSpeedOffset();
                    color.Y += 0.05f * GameEngine.GetSpeedOffset();
                    color.Z += 0.05f * GameEngine.GetSpeedOffset();
                    if (color.X > 1)
                    {
                        color.X = 1;
                    }
                    if (color.Y > 1)
                    {
                        color.Y = 1;
                    }
                    if (color.Z > 1)
                    {
                        color.Z = 1;
                    }
                    shipColor = new Color(color);
                }
            }
        }

        /// <summary>
        /// Draws the exhaust with an identity world matrix, because the emitter is already placed
        /// in world space, then fades the speed glow.
        /// </summary>
        public void DrawPlayerParticles()
        {
            exaustParticles.SetWorldViewProjectionMatrices(Matrix.Identity, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
            exaustParticles.Draw();

            
            // The alpha rises or falls by 0.1 per frame at an offset of 1, so the glow takes 10
            // frames to appear fully and 10 to vanish.
            if (m_maxSpeed > DEFAULT_SPEED)
            {
                speedBurstAlpha += 0.1f * GameEngine.GetSpeedOffset();
                speedBurstAlpha = Math.Min(1, speedBurstAlpha);
            }
            else if (speedBurstAlpha > 0)
            {
                speedBurstAlpha -= 0.1f * GameEngine.GetSpeedOffset();
                speedBurstAlpha = Math.Max(0, speedBurstAlpha);
            }
            // The glow is drawn in its own additive SpriteBatch pass, offset (1,30) below the
            // ship's projected point.
            if (speedBurstAlpha > 0)
            {
                Program.game.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                MediaManager.Instance.ContentList[speedBurstGlow].spriteContainer.Draw(Program.game.SpriteBatch, Engine3D.Instance.Point3DToScreen2D(shipWorldPos) + new Vector2(1,30), new Color(Color.White, speedBurstAlpha), 0, new Vector2(55,55), 1.5f);
                Program.game.SpriteBatch.End();
            }
        }

        /// <summary>
        /// A sprint can only start when the ship is visible, input is enabled, and the meter is
        /// above zero and not locked empty. If any of these fails, the speed is forced back to
        /// DEFAULT_SPEED.
        /// </summary>
        public void SetMaxSpeed(float speed)
        {
            // Sprint is refused until the meter fully refills once it runs dry.
            if (drawAvatar && !sprintEmpty && inputEnabled && sprintAmount > 0)
            {
                // Switching from the default speed to any other value also switches the exhaust to
                // the sprint look.
                if (m_maxSpeed == DEFAULT_SPEED && speed != DEFAULT_SPEED)
                {
                    exaustParticles.SetParticleProperties(4, 4, 1.1f, 1.1f, new Vector3(-1.5f, 0, 7), new Vector3(1.5f, 0, 13), 0.25f, 0.25f);
                    exaustParticles.SetParticleColors(Color.Cyan, Color.Cyan, Color.Cyan, Color.Cyan);

                    m_maxSpeed = speed;
                }
                else if (!GameEngine.Instance.IsSprintPressed())
                {
                    //Particle settings...dark color...short life...small size
                    exaustParticles.SetParticleProperties(2, 2, 0.1f, 0.1f, new Vector3(-2, 0, 5), new Vector3(2, 0, 10), 0.1f, 0.1f);
                    exaustParticles.SetParticleColors(Color.Cyan, Color.Cyan, Color.Cyan, Color.Cyan);

                    // Any other call while the sprint button is released restores the default
                    // speed; while it is held, the current speed is kept.
                    m_maxSpeed = DEFAULT_SPEED;
                }
            }
            else
            {
                // Restores the normal exhaust only if a sprint was active, so repeated calls do
                // not reset the particles.
                if (m_maxSpeed != DEFAULT_SPEED)
                {
                    exaustParticles.SetParticleProperties(2, 2, 0.1f, 0.1f, new Vector3(-2, 0, 5), new Vector3(2, 0, 10), 0.1f, 0.1f);
                    exaustParticles.SetParticleColors(Color.Cyan, Color.Cyan, Color.Cyan, Color.Cyan);
                    m_maxSpeed = DEFAULT_SPEED;
                }
            }
        }

        /// <summary>
        /// Runs in this order each frame: world position, auto-fire and shot collision, lights,
        /// sprint meter, eases, exhaust, the death or respawn branch, forced glide, bounds, force
        /// integration, banking, then the end-of-frame reset.
        /// </summary>
        public void Update()
        {
            // Computed first so that everything else this frame uses the current camera offset.
            shipWorldPos = GetWorldPosition();

            // Auto-fire only happens while scrolling is stopped, the ship is visible and not
            // flickering, and at most once every 150 ms.
            if (RhythmEngine.Instance.currentScrollSpeed == 0 && drawAvatar && flickerTimer == -1 && CAN_FIRE_AUTO && System.Environment.TickCount - lastShot > 150)
            {
                Vector3 bulletShotPosition = shipWorldPos;
                bulletShots.Add(bulletShotPosition);
                lastShot = System.Environment.TickCount;
            }

            for (int i = 0; i < bulletShots.Count; i++)
            {
                // Shots travel 0.4 units toward -Z per frame at an offset of 1 and are dropped
                // once more than 15 units past the camera target.
                bulletShots[i] -= new Vector3(0, 0, 0.4f * GameEngine.GetSpeedOffset());
                // RemoveAt(i--) keeps the loop from skipping the element that shifts into slot i.
                if (bulletShots[i].Z - Engine3D.Instance.GetCamera().Target.Z < -15)
                    bulletShots.RemoveAt(i--);
                else
                {
                    // A zero result means no hit. Any other result is an offset added to the shot
                    // position to place the explosion.
                    Vector3 hitSomething = MapManager.Instance.GetCurrentBoss().CheckForCollision(bulletShots[i]);
                    if (hitSomething != Vector3.Zero)
                    {
                        RhythmEngine.Instance.bossPartsShot++;
                        // Points awarded are the multiplier times the tier index; for example, 4 ×
                        // 2 gives 8.
                        RhythmEngine.Instance.AddPoints(RhythmEngine.Instance.Multiplier * LevelManager.Instance.GetCurrentTierIndex());
                        Hud.Instance.AnimateScore();
                        ParticleEngine.Instance.BossSmallExplosion(bulletShots[i] + hitSomething);
                        bulletShots.RemoveAt(i--);
                    }
                }

            }

            light.Position = new Vector4(shipWorldPos.X,shipWorldPos.Y+1,shipWorldPos.Z, 1);

            light2.Position = new Vector4(shipWorldPos.X, shipWorldPos.Y, shipWorldPos.Z, 1);

            // The meter drains 2 per frame and refills 1 per frame at an offset of 1. That gives
            // 50 frames from full to empty and 100 frames from empty back to full.
            if (m_maxSpeed != DEFAULT_SPEED)//We are sprinting...decrease our sprintAmount
            {
                sprintAmount -= 2 * GameEngine.GetSpeedOffset();
                sprintAmount = Math.Max(0, sprintAmount);
                if (sprintAmount == 0)
                {
                    sprintEmpty = true;
                }
            }
            else
            {
                // Reaching exactly 100 relies on the Math.Min cap, which is what clears the empty
                // lock.
                sprintAmount += 1 * GameEngine.GetSpeedOffset();
                sprintAmount = Math.Min(100, sprintAmount);
                if (sprintAmount == 100)
                {
                    sprintEmpty = false;
                }
            }

            // The ease's meaning depends on visibility: a respawn descent while visible, or the X
            // slide while dead.
            if (ease.IsRunning)
            {
                ease.Update();
                // During the descent the value runs 75→0. Y is 0.8 times the value and Z is 0.2
                // times the value plus 2, so the ship goes from (Y 60, Z 17) down to (Y 0, Z 2).
                if (drawAvatar)
                {
                    m_Position.Y = ease.CurrentValue*0.8f;
                    m_Position.Z = ease.CurrentValue*0.2f + 2f;
                }
                else
                {
                    //This value should be between 0 and 1 based on the ease duration
                    m_Position.X = ease.CurrentValue;
                }
            }

            if (spin.IsRunning)
            {
                spin.Update();
            }

            //Update the particles location in 3d Space
            exaustParticles.Emitter.PositionData.Position = shipWorldPos + new Vector3(0, 0, 1.25f);
            exaustParticles.Update((float)GameEngine.gameTime.ElapsedGameTime.TotalSeconds);

            // While the ship is dead there is no exhaust. With no lives left, the only effect is
            // to set isDead after 6.5 s. With lives left, the ship respawns 0.5 s after death.
            if (!drawAvatar)
            {
                exaustParticles.Emitter.EmitParticlesAutomatically = false;
                //If we are dead...wait the appropriate amount of time then move back to center.
                if (numLives == 0)
                {
                    // deathTimer is set in DestroyPlayer, so this measures from the moment of
                    // death.
                    if (System.Environment.TickCount > deathTimer + 6500)
                    {
                        isDead = true;
                    }
                }
                else if (System.Environment.TickCount > deathTimer + 500)
                {
                    // The respawn starts the ship high and far off, starts the descent and spin,
                    // makes it visible and begins the flicker that makes it invulnerable.
                    m_Position.X = 0;
                    m_Position.Y = 75;
                    m_Position.Z = 75;
                    ease.Start(75, 0, 2000);
                    ease.easeType = SimpleEase.EASE_TYPE.QUADRIC_OUT;
                    spin.Start(MathHelper.ToRadians(-1600), 0, 2000);
                    drawAvatar = true;
                    flickerTimer = System.Environment.TickCount;
                }
                else
                {
                    // Before the respawn, the rest of Update is skipped, unless the asteroid field
                    // is active, in which case forced movement and bounds still apply.
                    if (!RhythmEngine.Instance.GetIsAsteroidFieldActive())
                    {
                        return;
                    }
                }
            }
            else
            {
                exaustParticles.Emitter.EmitParticlesAutomatically = true;
            }

            //Handle Forced Movement...can't be too quick either or the player is moving too fast and skips the entire space path.
            if (System.Environment.TickCount - lastForcedMovement >= 1)
            {
                // Each step covers 10% of the remaining distance; the forceToApply reset stops
                // input from fighting the glide.
                if (moveToLocation != Vector3.Zero)
                {
                    forceToApply = Vector3.Zero;
                    // Example: from X 0 to a target of 10, the steps are 1, then 1.9, and so on;
                    // the ship is within 0.1 after 44 steps, since 10 × 0.9^44 is about 0.097.
                    m_Position = moveToLocation - (moveToLocation - m_Position) * 0.9f;//Trailing effect....makes the movement look a bit more silky smooth
                    lastForcedMovement = System.Environment.TickCount;
                    // Clearing the target hands control back to forceToApply movement.
                    if (Vector3.Distance(m_Position, moveToLocation) < 0.1f)
                    {
                        moveToLocation = Vector3.Zero;
                    }
                }
            }

            // Bounds are skipped during the exit sequence so that the ship can leave the play
            // area.
            if (!Engine3D.Instance.showingExitSequence)
            {
                float limitX = 28;
                // The allowed range is X in [-28, 29] and Z in [-(limitZ+1), limitZ], with limitZ
                // 15 while scrolling is stopped and 12 otherwise.
                float limitZ = RhythmEngine.Instance.currentScrollSpeed == 0 ? 15 : 12;//Limit the player from going below the confines of the scroll

                // The clamp runs before this frame's force is added.
                if (m_Position.X < -limitX)
                {
                    m_Position.X = -limitX;
                }
                if (m_Position.Z < -(limitZ + 1))
                {
                    m_Position.Z = -(limitZ + 1);
                }

                if (m_Position.X > (limitX + 1))
                {
                    m_Position.X = (limitX + 1);
                }
                if (m_Position.Z > (limitZ))
                {
                    m_Position.Z = (limitZ);
                }
            }

            // The force is scaled by both the per-frame speed offset and the global SPEED_OFFSET.
            m_Position += forceToApply * GameEngine.GetSpeedOffset() * GameEngine.SPEED_OFFSET;

            #region Look like you are turning a little
            // The bank moves 0.01 per frame toward ±0.3, reaching full tilt in 30 frames. With no
            // sideways force it decays by 10% per frame until it is within 0.001.
            float rate = .01f;
            float max = .3f;
            if (forceToApply.X > 0)
                turnAmount = MathHelper.Clamp(turnAmount + rate, 0, max);
            else if (forceToApply.X < 0)
                turnAmount = MathHelper.Clamp(turnAmount - rate, -max, 0);
            else
            {
                // The threshold stops the multiply once the angle is negligible.
                if (turnAmount > 0.001f || turnAmount < -0.001f)
                {
                    turnAmount *= .9f;
                }
            }
            #endregion

            // The last force is saved before the reset so that GetVector and ShootingAnimation can
            // read this frame's movement.
            m_fDX = forceToApply.X;
            m_fDY = forceToApply.Z;
            forceToApply = Vector3.Zero;

            m_movingX = false;
            m_movingY = false;
        }

        /// <summary>
        /// Both must hold; during the first flicker delay after a respawn, isAlive is still false.
        /// </summary>
        public bool GetIsAlive()
        {
            return (drawAvatar && isAlive);
        }

        /// <summary>
        /// Kills the ship, resets combo and multiplier, and takes a life in Normal mode; the death
        /// and respawn timing then continues in Update.
        /// </summary>
        public void DestroyPlayer()
        {
            // Nothing happens during the exit sequence, while the ship is already dead, or while
            // the respawn flicker runs.
            if (!Engine3D.Instance.showingExitSequence && GetIsAlive() && flickerTimer == -1)
            {
                isAlive = false;
                ParticleEngine.Instance.Shockwave(shipWorldPos, Color.LightBlue, Color.LightBlue);
                GameEngine.Instance.AddCameraShake(0.5f);
                shipColor = Color.Red;
                //Clear up any notes that may be on the screen
                Vector2 middlePoint = Engine3D.Instance.Point3DToScreen2D(GetWorldPosition());
                middlePoint.X += 32;
                middlePoint.Y += 32;
                ParticleEngine.Instance.Explosion(GetWorldPosition());
                
                GameEngine.Instance.RippleThatBitch(middlePoint);

                drawAvatar = false;
                deathTimer = System.Environment.TickCount;

                RhythmEngine.Instance.Combo = 0;

                // X slides from its current value to 0 over 450 ms; Update applies this to X while
                // drawAvatar is false.
                ease.Start(m_Position.X, 0, 450);//Ease back to back, not all the way gets the "bounce effect"
                ease.easeType = SimpleEase.EASE_TYPE.SINE;

                if (RhythmEngine.Instance.Multiplier > 1)
                {
                    RhythmEngine.Instance.Multiplier = 1;
                }

                // In any mode other than Normal, lives are never lost.
                if (LevelSelectScreen.currentlySelectedMode == LevelSelectScreen.GameMode.Normal)
                    numLives--;

                // Pinning lives at 0 is what sends Update into the game-over branch.
                if (numLives <= 0)
                {
                    GameEngine.Instance.ShowDeathAnim();
                    SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.PLAYER_DEATH_GAME_OVER);
                    numLives = 0;
                }
                else
                {
                    SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.PLAYER_DEATH);
                }

                // On game over the audio reduction lasts 5000 ms; otherwise it is 0.
                GameEngine.Instance.ReduceAudio(true, numLives == 0 ? 5000 : 0);

                if (RhythmEngine.Instance.bossActive)
                {
                    MapManager.Instance.GetCurrentBoss().diedDuringBoss = true;
                }

                // After the active enemies are cleared, Z is set to 75 to move the ship out of
                // view until the respawn.
                RhythmEngine.Instance.KillActiveEnemies();

                //Move the player ship out of the vision range of Hud/Camera
                m_Position.Z = 75;
            }
        }

        public void ExaustAnimation()
        {
        }

        /// <summary>
        /// Fires a heat-seeking missile from the ship at the note's baddy, and flags moveAndShot if
        /// the ship moved in the last Update.
        /// </summary>
        public void ShootingAnimation(Note npc)
        {
            
                // m_fDX and m_fDY hold the last applied force, so this reflects the most recent
                // frame.
                if (m_fDX != 0 || m_fDY != 0)
                {
                    moveAndShot = true;
                }

                //Fire off bullets
                Baddy.BulletManagement.Bullet bullet = new Baddy.BulletManagement.Bullet(true);
                // World coordinates with a zero vector; the heat-seeker setting below steers the
                // missile.
                bullet.ScreenCoords = false;
                bullet.Position = GetWorldPosition();
                bullet.SpriteIdx = Baddy.BulletManagement.BulletManager.Instance.MissileBulletSpriteIndex;//Set up the missle type
                bullet.BulletType = Baddy.BulletManagement.Bullet.NORMAL;
                bullet.Vector = new Vector3(0, 0, 0);
                // Missiles aimed at a MissileMan baddy travel at speed 3; all other targets get
                // speed 1.
                if (npc.BaddyID == (int)NoteManager.Baddies.MissileMan)
                {
                    bullet.Speed = 3;
                }
                else
                {
                    bullet.Speed = 1;
                }
                
                // The note is passed as the target to home in on.
                bullet.SetHeatSeeker(true, npc);

                //Set a bullet trail....close to our ship
                bullet.AddParticles();
                Baddy.BulletManagement.BulletManager.Instance.bullets.Add(bullet);
            
        }
    }
}
