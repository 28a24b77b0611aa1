/*
 * A hidden pickup that does nothing until PowerupManager.ShowToken sets visible. While visible it
 * circles a sparkle and a core particle system around itself, drifts forward during the asteroid
 * field and draws both systems. Unlike the points pickup, it has no light, image or score.
 * Collection hides the token, marks it collected and clears its particles, and WasTokenCollected
 * reads that flag.
 */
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
    public class TokenPowerup : Powerup
    {
        PowerupSparklePS sparkle;
        PowerupCorePS core;
        public TokenPowerup()
        {
            // A token starts hidden, so Update, Draw and OnCollision do nothing until ShowToken
            // reveals it.
            this.visible = false;
            collected = false;
            modelIndex = MediaManager.Instance.LoadModel(GameEngine.Instance.getContentManager(), @"Meshes\Models\powerPickup");

            sparkle = new PowerupSparklePS(Program.game);
            sparkle.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);

            core = new PowerupCorePS(Program.game);
            core.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
        }
        public override void Update(GameTime gameTime)
        {
            if (visible)
            {
                base.Update(gameTime);
                // The orbit radius is 0.5 units, half that of the points pickup, and it is spun by
                // rot in the same way.
                core.Emitter.PositionData.Position = (Matrix.CreateTranslation(0.5f, 0, 0) * Matrix.CreateRotationY(rot) * matrix).Translation;
                core.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

                sparkle.Emitter.PositionData.Position = core.Emitter.PositionData.Position;
                sparkle.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                rot += .1f * GameEngine.GetSpeedOffset();

                // Drift needs the asteroid field active and camera target Z minus token Z at most
                // 21; with the token at Z 100, a target at 130 gives 30 and the token holds still.
                if (!(Engine3D.Instance.GetCamera().Target.Z - matrix.Translation.Z > 21.0f) && RhythmEngine.Instance.GetIsAsteroidFieldActive())
                {
                    matrix.Translation = matrix.Translation + new Vector3(0, 0, .2f);
                }
            }
        }
        /// <summary>
        /// The manager checks only collected, so it can call this for a hidden token; the visible
        /// guard stops a hidden token from being collected. It returns false either way.
        /// </summary>
        public override bool OnCollision()
        {
            if (visible)
            {
                base.OnCollision();

                visible = false;
                collected = true;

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
            }
            return false;
        }
        public override void Draw()
        {
            if (visible)
            {
                sparkle.SetWorldViewProjectionMatrices(Matrix.Identity, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
                sparkle.Draw();

                core.SetWorldViewProjectionMatrices(Matrix.Identity, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
                core.Draw();
            }
        }
    }
}
