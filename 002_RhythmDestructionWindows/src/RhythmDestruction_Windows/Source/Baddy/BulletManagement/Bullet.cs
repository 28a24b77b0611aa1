/*
 * Moves one projectile per frame and reports when it should be removed. A heat seeker steers
 * toward a target Note, or toward the first piece of that note's attack wall, and destroys it on
 * contact. Other bullets travel straight in the XZ plane and can turn after timed delays, sweeping
 * back and forth when invertAngleChanges is set. Alpha fades in from zero, and the bullet counts
 * as collidable only at full alpha. Player bullets trail a DPSF particle system that AddParticles
 * must create before Update or Draw use it. Other bullets draw as a sprite at their projected
 * screen position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Rhythm;
using DPSF;
using DPSF.ParticleSystems;

namespace RhythmDestruction_Windows.Source.Baddy.BulletManagement
{
    public class Bullet : BaseEntity
    {
        /// <summary>
        /// Static, so one value is added to the drawn size of every non-player bullet at once.
        /// </summary>
        public static float SIZE_PULSE = 0f;

        /// <summary>
        /// Starts at 0 and is raised by Update. It also serves as the sprite alpha and as the
        /// collision gate.
        /// </summary>
        private float alpha = 0f;
        public float lifeCounter = 0f;

        private Note target = null;

        /// <summary>
        /// Shared counter that gives each bullet a distinct ID, which Draw then passes as the smoke
        /// effect's ID.
        /// </summary>
        private static int UNIQUE_ID = 0;

        #region Position/Size
        private Vector3 position;
        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        private float depthPos = 0f;
        /// <summary>
        /// True only when alpha is exactly 1. Update clamps alpha to 1 on the frame after fade-in
        /// crosses 1, and only from then on does the bullet collide.
        /// </summary>
        public bool IsCollidable
        {
            get
            {
                return (alpha == 1f);
            }
        }
        #endregion

        #region BulletType
        private Vector3 vector;
        public Vector3 Vector
        {
            get { return vector; }
            set { vector = value; }
        }

        private int spriteIdx;
        public int SpriteIdx
        {
            get { return spriteIdx; }
            set { spriteIdx = value; }
        }

        /// <summary>
        /// Values for BulletType; nothing in this class branches on them.
        /// </summary>
        public const int NONE = -1, NORMAL = 0, LAZER = 1, CIRCULAR = 2, CIRCULAR_MAZE = 3, CANNONBLAST = 4;
        private int bulletType;
        public int BulletType
        {
            get { return bulletType; }
            set { bulletType = value; }
        }
        public float DepthPos
        {
            get { return depthPos; }
            set { depthPos = value; }
        }
        /// <summary>
        /// -1 means no smoke effect has been created yet; Draw creates one for a heat seeker on
        /// first draw.
        /// </summary>
        private int smokeID = -1;
        #endregion

        #region Speed/Rotation
        private float speed;
        public float Speed
        {
            get { return speed; }
            set { speed = value; }
        }

        private float rotation;
        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        private bool screenCoords;
        public bool ScreenCoords
        {
            get { return screenCoords; }
            set { screenCoords = value; }
        }
        #endregion

        public int ID = 0;
        public Color color = Color.White;
        public float angleDelayCounter = 0f;
        /// <summary>
        /// -1 means the bullet never expires by age. Otherwise it is compared with lifeCounter,
        /// which grows by GetSpeedOffset each Update.
        /// </summary>
        public int life = -1;
        public float bulletSize = 1f;
        //When bullets change direction after a delay
        public int angleToChangeAfterDelay;
        /// <summary>
        /// -1 turns off all direction changes in Update.
        /// </summary>
        public int changeDirDelay;
        /// <summary>
        /// With the default -1, the delay-based turn never fires, because angleChangesCounter
        /// starts at 0 and is never below -1.
        /// </summary>
        public int numAngleChanges = -1;
        public int angleChangesCounter = 0;
        public bool invertAngleChanges = false;
        public int angleMod = 1;
        /// <summary>
        /// 9999 is a sentinel meaning "not yet captured". The first Update replaces it with the
        /// integer part of curAngle, and inverted turns then swing around that angle.
        /// </summary>
        public int startingAngle = 9999;
        public double curAngle;
        public List<CollisionObject> colSpheres = new List<CollisionObject>();
        public PointLight light;

        /// <summary>
        /// Every bullet starts with AutoRotate off, so Update points it along its travel direction.
        /// </summary>
        public Bullet(bool isFromPlayer) : base()
        {
            ID = UNIQUE_ID++;
            isPlayerBullet = isFromPlayer;
            this.AutoRotate = false;
        }

        private bool isPlayerBullet = false;
        public bool IsPlayerBullet
        {
            get { return isPlayerBullet; }
        }

        private BulletPS bulletParticles;
        /// <summary>
        /// Only player bullets get particles. The emitter rate follows graphics quality: LOW 100,
        /// MEDIUM 135, HIGH 175 and ULTRA 200 per second, and 0 for any other setting. The emitter
        /// is placed at the current position, so Position should be set before this call.
        /// </summary>
        public void AddParticles()
        {
            if (isPlayerBullet == true)
            {
                int NUM_PARTICLES = 0;
                switch (GameEngine.graphicsSettings)
                {
                    case GameEngine.GRAPHICS_QUALITY.LOW:
                        NUM_PARTICLES += 100;
                        break;
                    case GameEngine.GRAPHICS_QUALITY.MEDIUM:
                        NUM_PARTICLES += 135;
                        break;
                    case GameEngine.GRAPHICS_QUALITY.HIGH:
                        NUM_PARTICLES += 175;
                        break;
                    case GameEngine.GRAPHICS_QUALITY.ULTRA:
                        NUM_PARTICLES += 200;
                        break;
                }

                //Create the bullet particle system
                bulletParticles = new BulletPS(Program.game);

                //Always initialize the engine before using it
                bulletParticles.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
                // Set the emitter rate
                bulletParticles.Emitter.ParticlesPerSecond = (float)NUM_PARTICLES;

                //Set the particle minimums, maximums, and area of effect properties
                bulletParticles.SetParticleProperties(2.0f, 3.0f, 2.5f, 2.5f, new Vector3(-1, 0, -1), new Vector3(1, 0, 1));

                // Set the entire system to emit from this position
                bulletParticles.Emitter.PositionData.Position = position;
            }
        }

        public bool AutoRotate { get; set; }
        private bool heatSeeker;
        public bool HeatSeeker
        {
            get { return heatSeeker; }
        }

        /// <summary>
        /// The target also drives removal: Update drops the bullet once target.Destroyed is true,
        /// even when bSeek is false.
        /// </summary>
        public void SetHeatSeeker(bool bSeek, Note npc)
        {
            heatSeeker = bSeek;
            target = npc;
        }

        /// <summary>
        /// Releases the smoke effect and, for player bullets, the particle system. Every removal
        /// path in Update calls this before returning true.
        /// </summary>
        public void Shutdown()
        {
            ParticleEngine.Instance.DisableSmoke(smokeID);
            if (bulletParticles != null)
            {
                bulletParticles.Destroy();
            }
        }

        /// <summary>
        /// Returns true when the caller should discard the bullet. Shutdown has already run by
        /// then.
        /// </summary>
        public bool Update()
        {
            lifeCounter += GameEngine.GetSpeedOffset();

            // && binds tighter than ||, so this reads (aged past a set life) or (target
            // destroyed).
            if (lifeCounter > life && life != -1 || (target!= null && target.Destroyed))
            {
                Shutdown();
                return true;
            }

            if (startingAngle == 9999)
            {
                startingAngle = (int)(curAngle);
            }

            // Because the check above already removes the bullet once lifeCounter exceeds life,
            // this fade-out runs only when lifeCounter equals life exactly. Otherwise alpha rises
            // 0.1 per speed unit until it reaches 1 and is held there.
            if (life != -1 && lifeCounter >= life)
            {
                alpha -= ((GameEngine.GetSpeedOffset() / 4));
            }
            else if (alpha >= 1)
            {
                alpha = 1;
            }
            else
            {
                alpha += (.1f * GameEngine.GetSpeedOffset());
            }

            Vector3 updateVector = new Vector3(0, 0, 0);

            if (heatSeeker)
            {
                Vector3 dist;
                // If it is attacking a wall, go after whatever piece is closest along the wall
                //  unless the song is scrolling, then wait for the asteroid field to start
                //  because stuff gets weird otherwise
                if (this.target.attackWallOnRhythm.Count != 0)
                {
                    // While the asteroid field scrolls, the wall piece's stored Z does not match
                    // where it is drawn. The aim point is pushed forward by the time elapsed since
                    // the first dangerous section, times BPM and NOTE_SPEED, then offset by the
                    // camera Z.
                    if (RhythmEngine.Instance.GetIsAsteroidFieldActive())
                    {
                        dist = new Vector3(
                            target.attackWallOnRhythm[0].matrix.Translation.X,
                            target.attackWallOnRhythm[0].matrix.Translation.Y,
                            target.attackWallOnRhythm[0].matrix.Translation.Z +
                                (float)((RhythmEngine.Instance.getMSecIn() - RhythmEngine.Instance.SongNotes.dangerousSections[0].msIntoSong) * RhythmEngine.Instance.getBPM() * RhythmEngine.NOTE_SPEED));

                        dist.Z += Engine3D.Instance.GetCamera().Position.Z;
                    }
                    else
                    {
                        dist = target.attackWallOnRhythm[0].matrix.Translation;
                    }
                }
                else
                    dist = target.Position;

                // length is the distance before normalising, so the hit test below uses real
                // distance, while updateVector becomes a unit direction.
                double length = Vector3.Distance(dist, position);
                updateVector = dist - position;

                updateVector.Normalize();

                // A hit is any distance under 2 units. The target is destroyed along the direction
                // of approach, and the bullet is removed the same frame.
                if (length < 2)
                {
                    target.Destroy(updateVector);
                    // Take out this wall from the wallOnRhythm and
                    //  do the bad guy death effect
                    if (this.target.attackWallOnRhythm.Count != 0)
                    {
                        target.gradePosition = target.attackWallOnRhythm[0].matrix.Translation;
                        target.Destroyed = true;
                        target.attackWallOnRhythm[0].Destroy(true);
                        // Removing the hit piece shifts the rest down, so the piece now at index 0
                        // becomes the next heat-seeking aim point.
                        target.attackWallOnRhythm.RemoveAt(0);
                        // Reassign the slide in times for the other wall peices
                        for (int i = 1; i < target.attackWallOnRhythm.Count; ++i)
                        {
                            // The loop starts at 1, so the new first piece keeps its chainStart.
                            // For example, with msIn 5000 and chainDelay 100, piece 1 gets 5200
                            // and piece 2 gets 5300.
                            target.attackWallOnRhythm[i].chainStart = (int)(
                                RhythmEngine.Instance.getMSecIn() + (target.attackWallOnRhythm[i].chainDelay * (i + 1)));
                        }
                        // The remaining pieces are handed to MapManager as a group, so they are
                        // destroyed one after another on the schedule set above.
                        Map.MapManager.Instance.QueueUpWallsToDestroy(target.attackWallOnRhythm);
                    }
                    Shutdown();
                    return true;
                }
            }
            else
            {
                angleDelayCounter += GameEngine.GetSpeedOffset();
                // The first clause fires a turn each time the delay passes, up to numAngleChanges
                // turns. The second fires the first inverted turn on the very first Update,
                // without waiting.
                if ((changeDirDelay != -1 && angleChangesCounter < numAngleChanges && angleDelayCounter > changeDirDelay) || 
                    (changeDirDelay != -1 && invertAngleChanges && angleChangesCounter == 0))
                {
                    angleChangesCounter++;
                    angleDelayCounter = 0;

                    if (invertAngleChanges)
                    {
                        int angle = angleToChangeAfterDelay;
                        if (angleChangesCounter == 2)
                        {
                            // After the first half-swing from the start angle, each swing crosses
                            // twice the angle (start+a to start−a). Doubling the delay once keeps
                            // the sweep timing even.
                            changeDirDelay *= 2;
                        }
                        if (angleMod < 0)
                        {
                            angle = startingAngle - angleToChangeAfterDelay;
                        }
                        else
                        {
                            angle = startingAngle + angleToChangeAfterDelay;
                        }

                        // The angle alternates around startingAngle: with start 90 and angle 30 it
                        // goes 120, 60, 120 and so on, as angleMod flips. C# % keeps the sign, so
                        // a start of 10 gives −20, which sin and cos still handle.
                        curAngle = angle % 360;
                    }
                    else
                    {
                        curAngle = ((curAngle + angleToChangeAfterDelay) % 360);
                    }

                    // Degrees map with 0° along +Z and 90° along +X. DegToRad takes an int, so any
                    // fractional part of curAngle is dropped.
                    vector.X = (float)Math.Sin(BulletManager.Instance.DegToRad((int)curAngle));
                    vector.Z = (float)Math.Cos(BulletManager.Instance.DegToRad((int)curAngle));
                    vector.Normalize();

                    if (invertAngleChanges)
                    {
                        angleMod *= -1;
                    }
                }

                updateVector = new Vector3(vector.X, 0, vector.Z);
                // Y is discarded so the bullet stays in the XZ plane. The zero check avoids
                // normalising a zero vector, which would produce NaN components.
                if (updateVector.X != 0 || updateVector.Z != 0)
                {
                    updateVector.Normalize();
                }
            }

            // Angle Calculation
            Vector3 idealVector = new Vector3(1, 0, 0);
            if (AutoRotate)
            {
                // This also effects heat seekers. More swag
                rotation += (GameEngine.GetSpeedOffset() * .05f);
            }
            else
            {
                // Atan2 of the ideal +X vector is 0, so this reduces to atan2(z, x) + π/2: travel
                // along +X gives π/2 and travel along +Z gives π.
                rotation = (float)(Math.Atan2(updateVector.Z, updateVector.X) - Math.Atan2(idealVector.Z, idealVector.X)) - MathHelper.PiOver2 + MathHelper.Pi;
            }


            float deltaChange = 1;
            {
                // Distance per frame scales with speed and both engine speed factors, so movement
                // follows game speed rather than frame count.
                deltaChange = speed * GameEngine.GetSpeedOffset() * GameEngine.SPEED_OFFSET;
            }

            position += (updateVector * deltaChange);

            // The projected point decides both where the sprite is drawn and when the bullet is
            // removed. It is removed past X −40 or 1800, or past Y −400 or 1400.
            screenPos = Engine3D.Instance.Point3DToScreen2D(position);
            

            if (isPlayerBullet == true)
            {
                //Update PS
                bulletParticles.Emitter.PositionData.Position = position;
                // The particle system advances by real elapsed seconds, not by the engine speed
                // offset used for movement.
                bulletParticles.Update((float)GameEngine.gameTime.ElapsedGameTime.TotalSeconds);
            }

            //Despawn if out of view
            if (screenPos.X < -40)
            {
                Shutdown();
                return true;
            }
            if (screenPos.X > 1800)
            {
                Shutdown();
                return true;
            }
            if (screenPos.Y < -400)
            {
                Shutdown();
                return true;
            }
            if (screenPos.Y > 1400)
            {
                Shutdown();
                return true;
            }

            return false;
        }

        public static int bulletImage;
        public static int longBullet;
        public static int longBulletBig;
        public static int beam;
        public static int crescent;
        public static int fireWhirl;
        public static int greenOrb;
        public static int javalin;
        public static int longArrow;
        public static int shortArrow;
        public static int smallArrow;
        public static int spear;

        public const string SMALLSPHERE = "SmallSphere";
        public const string MISSILE = "Missile";
        private Vector2 screenPos;
        public static float CAM_SIZING = 1;

        public void Draw(SpriteBatch sb)
        {
            if (heatSeeker == true)
            {
                // Created at most once per bullet. The ID is stored so Shutdown can disable that
                // same effect.
                if (smokeID == -1)
                {
                    smokeID = ParticleEngine.Instance.Smoke(position, 0, 0, ID);
                }
            }
            if (isPlayerBullet == true)
            {
                Matrix world = Matrix.Identity;

                //Draw world
                bulletParticles.SetWorldViewProjectionMatrices(world, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
                // Particles draw outside the sprite batch. The batch is then restarted with
                // Immediate sorting, NonPremultiplied blending and the resolution scale, so the
                // caller must have begun sb, and later sprites use these settings.
                sb.End();
                bulletParticles.Draw();
                sb.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, transformMatrix: Program.game.Res.Scale);

            }
            else
            {
                // Vector2.Zero is screenPos's value until the first Update, so this skips drawing
                // a bullet that has not been placed yet.
                if (screenPos != Vector2.Zero)
                {
                    Sprite temp = MediaManager.Instance.ContentList[SpriteIdx].spriteContainer;

                    // Drawn rotated about its centre, with fade alpha applied to color, at
                    // (bulletSize + SIZE_PULSE) × CAM_SIZING scale.
                    temp.Draw(sb, screenPos, new Color(color, alpha), rotation,
                        new Vector2(temp.getWidth() * .5f, temp.getHeight() * .5f),
                        (bulletSize + SIZE_PULSE) * CAM_SIZING);
                }
            }
        }
    }
}
