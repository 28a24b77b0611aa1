/*
 * A point-sprite particle system that draws rocket-trail style effects with additive blending.
 * AutoInitialize allocates the system and applies the default trail preset. LoadRandomSpiralEvents
 * and LoadTubeEvents replace the per-particle update events, the initializer and the
 * initial-property ranges with other presets. Each preset overwrites the same InitialProperties
 * and emitter position, so the Set* methods only keep their values if they are called after the
 * preset they adjust.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DPSF;

namespace DPSF.ParticleSystems
{
    [Serializable]
    class RocketTrailPS: DefaultPointSpriteParticleSystem
    {
        private bool m_FallFast;

        public RocketTrailPS(Game cGame)
            : base(cGame)
		{
		}

        /// <summary>
        /// Loads the texture and runs this system's preset.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            // Per DPSF, 1000 is the number of particles allocated for this system, and the texture
            // is loaded through the content manager.
            InitializeParticleSystem(cGraphicsDevice, cContentManager, 1000, "Particles\\particle");
            // The preset runs after the system is initialized, so the events and properties it
            // sets are the ones used from the first update.
            LoadRandomEvents();
        }

        public bool FallFast { get { return m_FallFast; } set { m_FallFast = value; } }

        protected override void SetRenderState(RenderState cRenderState)
        {
            base.SetRenderState(cRenderState);
            // A destination blend of One adds each particle's colour onto what is already drawn,
            // so overlapping trail particles brighten instead of covering each other.
            cRenderState.DestinationBlend = Blend.One;
        }

		public void LoadRandomEvents()
		{
            //Reset initialize and update functions
            ParticleInitializationFunction = InitializeParticle;
            // Clearing the events first keeps a reload of this preset from stacking a second copy
            // of each updater on top of the old ones.
            ParticleEvents.RemoveAllEvents();

            this.Emitter.PositionData.Position = new Vector3(0, 0, 0);

            //Add in update functions to have the effect do something

            this.ParticleEvents.AddEveryTimeEvent(this.UpdatePos);
            this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticleVelocityUsingFriction);
            // The execution order of 100 makes the fade run after the two events above, which are
            // added without an order.
            this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticleTransparencyToFadeOutUsingLerp, 100);
            
            // Each particle lives a random 0.5 to 1.0 seconds, so the trail left behind by a
            // moving emitter is about that long.
            InitialProperties.LifetimeMin = 0.5f;
            InitialProperties.LifetimeMax = 1.0f;

            InitialProperties.PositionMin = Vector3.Zero;
            InitialProperties.PositionMax = Vector3.Zero;

            InitialProperties.StartSizeMin = 2f;
            InitialProperties.StartSizeMax = 2f;
            InitialProperties.EndSizeMin = 2f;
            InitialProperties.EndSizeMax = 2f;

            // Start colours are drawn from the range between mid grey and white.
            InitialProperties.StartColorMin = new Color(100, 100, 100);
            InitialProperties.StartColorMax = Color.White;
            InitialProperties.EndColorMin = Color.Red;
            InitialProperties.EndColorMax = Color.Red;
            InitialProperties.InterpolateBetweenMinAndMaxColors = false;

            // With velocity, acceleration and friction all zero, a particle stays exactly where it
            // was emitted. It only drifts if SetParticleProperties gives it a velocity range, and
            // the friction updater then leaves that velocity unchanged.
            InitialProperties.VelocityMin = Vector3.Zero;
            InitialProperties.VelocityMax = Vector3.Zero;
            InitialProperties.AccelerationMin = Vector3.Zero;
            InitialProperties.AccelerationMax = Vector3.Zero;
            InitialProperties.FrictionMin = 0.0f;
            InitialProperties.FrictionMax = 0.0f;
            InitialProperties.VelocityIsAffectedByEmittersOrientation = false;
            // Position is not taken from the emitter automatically here; InitializeParticle copies
            // it explicitly instead.
            InitialProperties.PositionIsAffectedByEmittersPosition = false;
		}

        public void SetParticleColors(Color startC0, Color startC1, Color endC0, Color endC1)
        {
            InitialProperties.StartColorMin = startC0;
            InitialProperties.StartColorMax = startC1;
            InitialProperties.EndColorMin = endC0;
            InitialProperties.EndColorMax = endC1;
        }

        /// <summary>
        /// Overwrites the preset's size and velocity ranges; each particle gets a value from within
        /// each min–max pair.
        /// </summary>
        public void SetParticleProperties(float minStartSize, float maxStartSize, float minEndSize, float maxEndSize, Vector3 velMin, Vector3 velMax)
        {
            InitialProperties.StartSizeMin = minStartSize;
            InitialProperties.StartSizeMax = maxStartSize;
            InitialProperties.EndSizeMin = minEndSize;
            InitialProperties.EndSizeMax = maxEndSize;
            InitialProperties.VelocityMin = velMin;
            InitialProperties.VelocityMax = velMax;
        }

        public void SetLifeProperties(float minLife, float maxLife)
        {
            InitialProperties.LifetimeMin = minLife;
            InitialProperties.LifetimeMax = maxLife;
        }

        /// <summary>
        /// Advances the particle's velocity by its acceleration and its position by its velocity
        /// for the time passed.
        /// </summary>
        public void UpdatePos(DefaultPointSpriteParticle cParticle, float timePassed)
        {
            UpdateParticlePositionAndVelocityUsingAcceleration(cParticle, timePassed);
        }

		public void InitializeParticle(DefaultPointSpriteParticle cParticle)
		{
			//Do generic initialization and then add custom initialization as needed here
			InitializeParticleUsingInitialProperties(cParticle);

            // Replaces the zero position drawn from InitialProperties with the emitter's current
            // position, so each particle is placed where the emitter is at the moment it is
            // spawned.
            cParticle.Position = Emitter.PositionData.Position;
		}

        public void InitializeParticleSpiral(DefaultPointSpriteParticle cParticle)
        {
            InitializeParticleUsingInitialProperties(cParticle);
        }

        /// <summary>
        /// Spiral preset: every particle lives 2 seconds at size 20, starts between red and dark
        /// red, and moves at 50 units per second along X. Its colour and size are lerped each
        /// update toward the end values.
        /// </summary>
        public void LoadRandomSpiralEvents()
        {
            ParticleInitializationFunction = InitializeParticleSpiral;
            ParticleEvents.RemoveAllEvents();

            this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticlePositionAndVelocityUsingAcceleration);
            this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticleSizeUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticleColorUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(this.UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut, 100);
            Emitter.PositionData.Position = new Vector3(0, 50, 0);
            InitialProperties.LifetimeMin = 2.0f;
            InitialProperties.LifetimeMax = 2.0f;

            InitialProperties.PositionMin = Vector3.Zero;
            InitialProperties.PositionMax = Vector3.Zero;

            InitialProperties.StartSizeMin = 20f;
            InitialProperties.StartSizeMax = 20f;
            InitialProperties.EndSizeMin = 20f;
            InitialProperties.EndSizeMax = 20f;

            InitialProperties.StartColorMin = Color.Red;
            InitialProperties.StartColorMax = Color.DarkRed;
            InitialProperties.EndColorMin = Color.Black;
            InitialProperties.EndColorMax = Color.White;

            InitialProperties.VelocityMin = new Vector3(50, 0, 0);
            InitialProperties.VelocityMax = new Vector3(50, 0, 0);
            InitialProperties.AccelerationMin = Vector3.Zero;
            InitialProperties.AccelerationMax = Vector3.Zero;
        }

        public void LoadTubeEvents()
        {
            // Builds on the spiral preset and then overrides only the emitter position and
            // emission rate.
            LoadRandomSpiralEvents();
            Emitter.PositionData.Position = new Vector3(50, 100, -200);
            Emitter.ParticlesPerSecond = 1000f;
        }
	}
}
