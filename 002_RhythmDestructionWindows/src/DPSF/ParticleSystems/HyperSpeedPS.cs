using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using DPSF;
namespace DPSF.ParticleSystems
{
	/// <summary>
	/// Point-sprite streaks launched along +Z from behind the emitter to give a speed effect.
	/// </summary>
	[Serializable]
	class HyperSpeedPS : DefaultPointSpriteParticleSystem
	{
		/// <summary>
		/// This is used to determine whether to use additive blending.
		/// </summary>
		public bool mbUseAdditiveBlending = true;

		/// <summary>
		/// Constructor.  Load the PS.
		/// </summary>
		public HyperSpeedPS(Game cGame)
			: base(cGame)
		{
        }

		/// <summary>
		/// Loads the texture and runs this system's preset.
		/// </summary>
		public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
		{
			InitializeParticleSystem(cGraphicsDevice, cContentManager, 1000, "Particles\\particle");
			LoadFireRingEvents();
		}

		/// <summary>
		/// Override the default Shader Effect parameters for our particles.
		/// </summary>
		protected override void SetEffectParameters()
		{
			// Call the base Method
			base.SetEffectParameters();
		}

		/// <summary>
		/// Override the default renderstates for these particles.
		/// </summary>
		protected override void SetRenderState(RenderState cRenderState)
		{
			// Call the base class's method
			base.SetRenderState(cRenderState);

			// Set the Renderstates
			if (mbUseAdditiveBlending == true)
			{
				// Additive blending only when the flag is set; otherwise the base blend state is
				// kept.
				cRenderState.DestinationBlend = Blend.One;
			}
		}


		/// <summary>
		/// Must run before emitting: it clears existing events and leaves position and velocity
		/// update as the only one.
		/// </summary>
		public void LoadFireRingEvents()
		{

			// Set the Particle Initialization function
			this.ParticleInitializationFunction = InitializeParticle;

			// Setup all of the particle events
			this.ParticleEvents.RemoveAllEvents();
			// Acceleration is set to zero below, so particles move at a constant velocity.
			this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAndVelocityUsingAcceleration);

			// Set the Emitter properties
			this.Emitter.PositionData.Position = new Vector3(0f, 0f, 0f);

			// Set the Initial Properties for the FireEmitter
			this.InitialProperties.PositionMin = Vector3.Zero;
			this.InitialProperties.PositionMax = Vector3.Zero;

			InitialProperties.StartSizeMin = 5f;
			InitialProperties.StartSizeMax = 5f;
			InitialProperties.EndSizeMin = 8f;
			InitialProperties.EndSizeMax = 8f;


			this.InitialProperties.StartColorMin = Color.Cyan;
			this.InitialProperties.StartColorMax = Color.Blue;
			this.InitialProperties.EndColorMin = Color.LightBlue;
			this.InitialProperties.EndColorMax = Color.Cyan;
			this.InitialProperties.InterpolateBetweenMinAndMaxColors = false;

			this.InitialProperties.AccelerationMin = Vector3.Zero;
			this.InitialProperties.AccelerationMax = Vector3.Zero;

			this.InitialProperties.PositionIsAffectedByEmittersPosition = false;
			this.InitialProperties.VelocityIsAffectedByEmittersOrientation = false;

		}

        public void SetVelocity(Vector3 min, Vector3 max)
        {
            InitialProperties.VelocityMin = min;
            InitialProperties.VelocityMax = max;
        }

        public void SetProperties(float lifeMin, float lifeMax, float startSizeMin, float startSizeMax, float endSizeMin, float endSizeMax)
        {
            // Defaults to a spawn range from the origin to 5 units along X.
            SetProperties(lifeMin, lifeMax, startSizeMin, startSizeMax, endSizeMin, endSizeMax,
                new Vector3(0, 0, 0),
                new Vector3(5, 0, 0));
        }

        public void SetPosMinMax(Vector3 min, Vector3 max)
        {
            this.InitialProperties.PositionMin = min;
            this.InitialProperties.PositionMax = max;
        }
        public void SetProperties(float lifeMin, float lifeMax, float startSizeMin, float startSizeMax, float endSizeMin, float endSizeMax, Vector3 posMin, Vector3 posMax)
        {
            this.InitialProperties.LifetimeMin = lifeMin;
            this.InitialProperties.LifetimeMax = lifeMax;

            InitialProperties.StartSizeMin = startSizeMin;
            InitialProperties.StartSizeMax = startSizeMax;
            InitialProperties.EndSizeMin = endSizeMin;
            InitialProperties.EndSizeMax = endSizeMax;

            this.InitialProperties.PositionMin = posMin;
            this.InitialProperties.PositionMax = posMax;
        }

		/// <summary>
		/// The Particle Initialization Function.  Used to set the initial properties of a newly created particle.
		/// </summary>
		public void InitializeParticle(DefaultPointSpriteParticle cParticle)
		{
			// Initialize the Particle's life and position using the ParticleSystem's "Initial Properties"
			this.InitializeParticleUsingInitialProperties(cParticle);

            // Position, velocity, size and lifetime set here replace the ranges from
            // InitialProperties and SetProperties, so those setters have no effect on them.
            float offsetX = DPSFHelper.RandomNumberBetween(-40, 40);
            float offsetY = DPSFHelper.RandomNumberBetween(-10, 0);
            float size = DPSFHelper.RandomNumberBetween(300, 1000);

            cParticle.Position = new Vector3(offsetX, offsetY + -5, -50);
            // Velocity is always along +Z at 70 to 150 units per second; values from SetVelocity
            // are overwritten.
            cParticle.Velocity = new Vector3(0, 0, DPSFHelper.RandomNumberBetween(70, 150));
            cParticle.Size = size;
            // Lifetime is fixed at one second, replacing the range from SetProperties.
            cParticle.Lifetime = 1;

            // 90 degrees expressed in radians, about 1.5708.
            cParticle.Rotation = MathHelper.PiOver2;

            // Emitter position is added by hand because PositionIsAffectedByEmittersPosition is
            // off.
            cParticle.Position += Emitter.PositionData.Position;
		}

		
	}
}
