/*
 * Configures a point-sprite particle system for explosion sparks. AutoInitialize sets up the
 * system and calls LoadEvents, which installs InitializeParticle as the per-particle setup and
 * registers the update events and the property ranges. Automatic emission is then switched off, so
 * particles appear only when they are emitted explicitly.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Sparks thrown out in every direction by a burst, slowing as they burn out.
    /// </summary>
    [Serializable]
    class ExplosionFlyingSparksParticleSystem : DefaultPointSpriteParticleSystem
    {
        /// <summary>
        /// Slowest (X) and fastest (Y) speed of a spark, in units per second.
        /// </summary>
        public Vector2 ExplosionVelocity = new Vector2(15, 40);

        public ExplosionFlyingSparksParticleSystem(Game cGame) : base(cGame) { }

        /// <summary>
        /// Loads the texture, runs this system's preset and sets the emitter defaults its callers rely on.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            // Room for up to 1000 particles, all drawn with the given texture.
            InitializeParticleSystem(cGraphicsDevice, cContentManager, 1000, "Particles\\particle");
            LoadEvents();
            Emitter.EmitParticlesAutomatically = false;
        }

        protected override void SetRenderState(RenderState cRenderState)
        {
            base.SetRenderState(cRenderState);
            // RenderState.ToBlendState uses this only while alpha blending is on. The base's
            // source factor is kept and what is already drawn is added at full weight, so
            // overlapping sparks brighten.
            cRenderState.DestinationBlend = Blend.One;
        }

        public void LoadEvents()
        {
            ParticleInitializationFunction = InitializeParticle;

            // Clearing first lets LoadEvents run again without registering each event twice.
            ParticleEvents.RemoveAllEvents();
            ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAndVelocityUsingAcceleration);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleVelocityUsingFriction);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyToFadeOutUsingLerp, 100);

            // Each range is a minimum and a maximum; every new particle's value falls between
            // them, with colours interpolated between their two ends.
            InitialProperties.LifetimeMin = 0.5f;
            InitialProperties.LifetimeMax = 1f;
            InitialProperties.StartSizeMin = 0.5f;
            InitialProperties.StartSizeMax = 1f;
            InitialProperties.EndSizeMin = 0.5f;
            InitialProperties.EndSizeMax = 1f;
            InitialProperties.StartColorMin = Color.Yellow;
            InitialProperties.StartColorMax = Color.White;
            InitialProperties.EndColorMin = Color.OrangeRed;
            InitialProperties.EndColorMax = Color.Red;
            InitialProperties.InterpolateBetweenMinAndMaxColors = true;
            InitialProperties.FrictionMin = 10f;
            InitialProperties.FrictionMax = 20f;
        }

        public void InitializeParticle(DefaultPointSpriteParticle cParticle)
        {
            InitializeParticleUsingInitialProperties(cParticle);
            // Set after the initial properties so these two values win. Each spark starts at the
            // emitter, moving along a random unit direction at a speed between ExplosionVelocity.X
            // and Y; for example, direction (0,1,0) at speed 30 gives velocity (0,30,0).
            cParticle.Position = Emitter.PositionData.Position;
            cParticle.Velocity = DPSFHelper.RandomNormalizedVector() * RandomNumber.Between(ExplosionVelocity.X, ExplosionVelocity.Y);
        }
    }
}
