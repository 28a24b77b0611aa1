/*
 * A pickup worth a fixed number of points, drawn as two particle systems circling it plus a
 * textured billboard at its centre. The constructor builds three particle systems and loads the
 * shared point images once for all instances. Update moves the emitters each frame. When the
 * camera target comes within a Z window of the pickup, Update creates a point light and picks the
 * image and colours from Points; leaving the window tears the effects down. OnCollision awards the
 * points, shows a popup, disables the shockwave ring and clears the effects.
 */
using System;
using Microsoft.Xna.Framework;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using DPSF.ParticleSystems;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.Audio;
using RhythmDestruction_Windows.Source.UI;
using Microsoft.Xna.Framework.Graphics;

namespace RhythmDestruction_Windows.Source.Map
{
    public class PointsPowerup : Powerup
    {
        /// <summary>
        /// The enum values equal the point amounts, but the switch in Update matches the literals
        /// 1000, 3000 and 5000 directly.
        /// </summary>
        public enum PowerupPointsType { NUM_POINTS_TYPE_0 = 1000, NUM_POINTS_TYPE_1 = 3000, NUM_POINTS_TYPE_2 = 5000}
        /// <summary>
        /// These are image handles shared by every instance, where -1 means not loaded yet; the
        /// constructor checks only pointsGraphic0 before loading the whole set.
        /// </summary>
        public static int pointsGraphic0 = -1, pointsGraphic1 = -1, pointsGraphic2 = -1;
        /// <summary>
        /// These text images are loaded in the same one-time block as the graphics, including the
        /// bonus text.
        /// </summary>
        public static int pointsText0 = -1, pointsText1 = -1, pointsText2 = -1, pointsTextBossBonus = -1;
        /// <summary>
        /// These tints are used for both orbiting particle systems, one per point tier, in the same
        /// order as the graphics.
        /// </summary>
        public static Color color0 = new Color(255,255,160), color1 = new Color(0,255,255), color2 = new Color(0,250,78);
        PowerupSparklePS sparkle;
        PowerupCorePS core;
        PowerupCorePS powerupImage;
        public int Points { get { return points; } set { points = value; } }
        /// <summary>
        /// Points must be 1000, 3000 or 5000 for the switch in Update to choose an image. With any
        /// other value pointImage stays -1 and Draw shows nothing; with 0, OnCollision also skips
        /// the popup.
        /// </summary>
        int points = 0;
        /// <summary>
        /// OnCollision passes this to ParticleEngine.DisablePowerupRing.
        /// </summary>
        public int shockWaveID = -1;

        
        /// <summary>
        /// This stays -1 until the pickup first enters the camera window, and Draw checks for that.
        /// </summary>
        int pointImage = -1;
        /// <summary>
        /// A non-null light marks that the pickup is inside the camera window and its effects are
        /// set up.
        /// </summary>
        PointLight light = null;
        
        public PointsPowerup()
        {
            modelIndex = MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(), @"Meshes\Models\powerPickup");


            sparkle = new PowerupSparklePS(Program.game);
            sparkle.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
            
            core = new PowerupCorePS(Program.game);
            core.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);

            powerupImage = new PowerupCorePS(Program.game);
            powerupImage.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);

            // The first instance loads the images, and later instances reuse the static handles.
            if (pointsGraphic0 == -1)
            {
                pointsGraphic0 = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"Powerups\1kpts", 1, 1, 1, 1.0f);
                pointsGraphic1 = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"Powerups\3kpts", 1, 1, 1, 1.0f);
                pointsGraphic2 = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"Powerups\5kpts", 1, 1, 1, 1.0f);
                pointsText0 = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"Powerups\1kText", 1, 1, 1, 1.0f);
                pointsText1 = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"Powerups\3kText", 1, 1, 1, 1.0f);
                pointsText2 = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"Powerups\5kText", 1, 1, 1, 1.0f);
                pointsTextBossBonus = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), @"Powerups\10kText", 1, 1, 1, 1.0f);
            }
        }
        public override void Update(GameTime gameTime)
        {
                base.Update(gameTime);
                // A point 1 unit out along local X is turned about Y by rot and then moved by the
                // pickup's matrix, so the core orbits the pickup; at rot 0 it sits at matrix
                // applied to (1,0,0).
                core.Emitter.PositionData.Position = (Matrix.CreateTranslation(1,0,0) * Matrix.CreateRotationY(rot) *matrix).Translation;
                core.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

                // The sparkle shares the core's orbiting position, so the two trails overlap.
                sparkle.Emitter.PositionData.Position = core.Emitter.PositionData.Position;
                sparkle.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

                // The billboard stays at the pickup's centre rather than orbiting.
                powerupImage.Emitter.PositionData.Position = matrix.Translation;
                powerupImage.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

                // The orbit angle grows by 0.1 radians per frame, scaled by the engine speed
                // offset.
                rot += .1f*GameEngine.GetSpeedOffset();

                // delta is the camera target Z minus the pickup Z, and the pickup is outside when
                // delta < -20 or > 16; with the pickup at Z 100, a target at 85 gives -15 (inside)
                // and a target at 75 gives -25 (outside).
                if (Engine3D.Instance.GetCamera().Target.Z - matrix.Translation.Z < -20.0f || 
                    Engine3D.Instance.GetCamera().Target.Z - matrix.Translation.Z > 16.0f)
                {
                    // The teardown runs only once per exit, because RemoveParticles nulls the
                    // light.
                    if (light != null)
                    {
                        RemoveParticles();
                    }
                }
                else
                {
                    if (light == null)
                    {
                        // The light is created on each entry into the window, so colours and the
                        // image are reapplied after every teardown.
                        light = new PointLight(new Vector4(matrix.Translation, 1.0f));
                        light.Range = 12.0f;
                        light.Falloff = 1.0f;
                        // The tier is chosen from points; an unmatched value leaves the light with
                        // no colour set and pointImage unchanged.
                        switch (points)
                        {
                            case 1000:
                                pointImage = pointsGraphic0;
                                sparkle.SetParticleColors(color0,color0,color0,color0);
                                core.SetParticleColors(color0, color0, color0, color0);
                                light.Color = new Color(30,150,255).ToVector4(); ;
                                break;
                            case 3000:
                                pointImage = pointsGraphic1;
                                sparkle.SetParticleColors(color1, color1, color1, color1);
                                core.SetParticleColors(color1, color1, color1, color1);
                                light.Color = Color.Orange.ToVector4();
                                break;
                            case 5000:
                                pointImage = pointsGraphic2;
                                sparkle.SetParticleColors(color2, color2, color2, color2);
                                core.SetParticleColors(color2, color2, color2, color2);
                                light.Color = Color.Green.ToVector4(); ;
                                break;
                        }
                        // The billboard system is set up with the tier image chosen above.
                        powerupImage.SetSingle();
                        powerupImage.SetTexture(pointImage);
                    }

                    // The pickup drifts forward 0.2 Z per frame while the asteroid field is
                    // active, but only while inside the window.
                    if (RhythmEngine.Instance.GetIsAsteroidFieldActive())
                    {
                        matrix.Translation = matrix.Translation + new Vector3(0, 0, .2f);
                    }
                }
        }

        /// <summary>
        /// Clears both orbiting particle systems and removes the light from the engine, nulling it
        /// so the next window entry rebuilds it; the billboard system is not cleared here.
        /// </summary>
        void RemoveParticles()
        {
            if (sparkle != null)
            {
                if (sparkle.NumberOfActiveParticles > 0)
                {
                    sparkle.RemoveAllParticles();
                }
            }

            if (core != null)
            {
                if (core.NumberOfActiveParticles > 0)
                {
                    core.RemoveAllParticles();
                }
            }
            if (light != null)
            {
                Engine3D.Instance.RemoveLight(ref light);
                light = null;
            }
        }

        /// <summary>
        /// PowerupManager calls this when the living player is within 2 units of an uncollected
        /// pickup; it returns true.
        /// </summary>
        public override bool OnCollision()
        {
            base.OnCollision();

            SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.PICKUP);
            RhythmEngine.Instance.AddPoints(points);
            // Setting collected makes PowerupManager stop updating and drawing this pickup.
            collected = true;
            
            if (points != 0)
            {
                // The pickup's world position is projected to the screen, and the popup is placed
                // 25 pixels to its left.
                Vector2 pos = Engine3D.Instance.Point3DToScreen2D(matrix.Translation);
                Hud.Instance.ShowBonusPoints(new Vector2(pos.X - 25, pos.Y), points);
            }
            
            ParticleEngine.Instance.DisablePowerupRing(shockWaveID);

            RemoveParticles();
            
            

            return true;
        }
        public override void Draw()
        {
                // Drawing needs an image chosen and the camera target within 60 units of the
                // player ship; the pickup's own distance is not checked here.
                if (pointImage != -1 && Vector3.Distance(Engine3D.Instance.GetCamera().Target, GameEngine.Instance.GetPlayer().shipWorldPos) < 60.0f)
                {
                    sparkle.SetWorldViewProjectionMatrices(Matrix.Identity, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
                    sparkle.Draw();

                    core.SetWorldViewProjectionMatrices(Matrix.Identity, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
                    core.Draw();
                    
                    powerupImage.SetWorldViewProjectionMatrices(Matrix.Identity, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
                    powerupImage.Draw();
                }
            
        }

        /// <summary>
        /// This pickup has no 2D overlay.
        /// </summary>
        public override void Draw2D()
        {
        }
    }
}
