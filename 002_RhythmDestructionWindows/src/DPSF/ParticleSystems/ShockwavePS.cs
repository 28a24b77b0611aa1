/*
 * Sets up a textured-quad particle system for shockwave rings. AutoInitialize loads the ring
 * texture, installs the update events and turns off automatic emission, and callers then tune
 * colors, sizes and velocity through the setters before emitting. Each new ring starts flat at the
 * emitter position, grows every update by a step scaled by GameEngine.GetSpeedOffset, fades over
 * its one-second life and, while FallFast is set, drifts along Z.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Engine;
namespace DPSF.ParticleSystems
{
	[Serializable]
	class ShockwavePS : DefaultTexturedQuadParticleSystem
	{
		/// <summary>
		/// Constructor.  Load the PS.
		/// </summary>
		public ShockwavePS(Game cGame) : base(cGame) { }

		/// <summary>
		/// Loads the texture, runs this system's preset and sets the emitter defaults its callers rely on.
		/// </summary>
		public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
		{
			InitializeParticleSystem(cGraphicsDevice, cContentManager, 1000, "Particles\\shockwaveRing");
			LoadRandomEvents();
			// Turned off after LoadRandomEvents, so the emitter spawns nothing on its own and
			// rings appear only when emission is requested.
			Emitter.EmitParticlesAutomatically = false;
		}

        /// <summary>
        /// UpdatePos reads this on every particle update, so toggling it also affects rings already
        /// alive, not only new ones.
        /// </summary>
        bool fallFast = false;

        public bool FallFast
        {
            get { return fallFast; }
            set { this.fallFast = value; }
        }

		/// <summary>
		/// Override the default renderstates for these particles.
		/// </summary>
		protected override void SetRenderState(RenderState cRenderState)
		{
			// Call the base class's method
			base.SetRenderState(cRenderState);
            // A destination blend of One adds each ring onto what is behind it, so overlapping
            // rings brighten.
            cRenderState.DestinationBlend = Blend.One;
		}

        public void LoadRandomEvents()
        {
            // Set the Particle Initialization function
            this.ParticleInitializationFunction = InitializeParticle;

            // Setup all of the particle events
            this.ParticleEvents.RemoveAllEvents();
            this.ParticleEvents.AddEveryTimeEvent(UpdatePos);
            // Fades each ring's transparency by lerp across its lifetime, which LoadRandomEvents
            // sets to exactly one second.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyToFadeOutUsingLerp, 100);

            // Set the Emitter properties
            this.Emitter.PositionData.Position = new Vector3(0f, 0f, 0f);

            // Set the Initial Properties for the ShockwaveEmitter
            this.InitialProperties.LifetimeMin = 1f;
            this.InitialProperties.LifetimeMax = 1f;
        }

        public void SetParticleColors(Color startColorMin, Color startColorMax, Color endColorMin, Color endColorMax)
        {
            InitialProperties.StartColorMin = startColorMin;
            InitialProperties.StartColorMax = startColorMax;

            InitialProperties.EndColorMin = endColorMin;
            InitialProperties.EndColorMax = endColorMax;
        }

        public void SetParticleProperties(float minStartSize, float maxStartSize, float minEndSize, float maxEndSize, Vector3 velMin, Vector3 velMax)
        {
            this.InitialProperties.StartSizeMin = minStartSize;
            this.InitialProperties.StartSizeMax = maxStartSize;

            this.InitialProperties.EndSizeMin = minEndSize;
            this.InitialProperties.EndSizeMax = maxEndSize;

            this.InitialProperties.VelocityMin = velMin;
            this.InitialProperties.VelocityMax = velMax;
        }
        /// <summary>
        /// Size grows by a fixed step per call rather than by timePassed: at a speed offset of 1,
        /// 60 updates add 51 to the size.
        /// </summary>
        public void UpdatePos(DefaultTexturedQuadParticle cParticle, float timePassed)
        {
            this.UpdateParticlePositionAndVelocityUsingAcceleration(cParticle, timePassed);
            cParticle.Size += 0.85f * GameEngine.GetSpeedOffset();
            if (FallFast)
                cParticle.Position.Z += 0.2f;
        }
        
        public void InitializeParticle(DefaultTexturedQuadParticle cParticle)
        {
            this.InitializeParticleUsingInitialProperties(cParticle);
            // Replaces the position from the initial properties with the emitter position, so
            // every ring is centered on it. Normal Up lays the quad flat, facing up, and the size
            // restarts at 5 for UpdatePos to grow.
            cParticle.Position = this.Emitter.PositionData.Position;
            cParticle.Normal = Vector3.Up;
            cParticle.Size = 5f;
        }

        public void InitializeParticleSpiral(DefaultTexturedQuadParticle cParticle)
        {
            this.InitializeParticleUsingInitialProperties(cParticle);
        }
    }
}
