using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// A burst of many-coloured sparks. It emits only the bursts its callers set; each spark
    /// grows from its start to its end size and fades out.
    /// </summary>
    [Serializable]
    class RandomParticleSystem : DefaultPointSpriteParticleSystem
    {
        private bool fallFast = false;
        /// <summary>
        /// When set, every spark is pushed 0.15 along Z on each update, as the other systems do.
        /// </summary>
        public bool FallFast
        {
            get { return fallFast; }
            set { fallFast = value; }
        }

        public RandomParticleSystem(Game cGame) : base(cGame) { }

        /// <summary>
        /// Loads the texture, runs this system's preset and sets the emitter defaults its callers rely on.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            InitializeParticleSystem(cGraphicsDevice, cContentManager, 1000, "Particles\\particle");
            LoadRandomEvents();
            Emitter.EmitParticlesAutomatically = false;
        }

        protected override void SetRenderState(RenderState cRenderState)
        {
            base.SetRenderState(cRenderState);
            // Additive, so overlapping sparks brighten
            cRenderState.DestinationBlend = Blend.One;
        }

        /// <summary>
        /// Sparks of random hues flying out in every direction at up to 5 units per second.
        /// </summary>
        public void LoadRandomEvents()
        {
            ParticleInitializationFunction = InitializeParticle;

            ParticleEvents.RemoveAllEvents();
            ParticleEvents.AddEveryTimeEvent(UpdatePos);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleSizeUsingLerp);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyToFadeOutUsingLerp, 100);

            Emitter.PositionData.Position = Vector3.Zero;

            InitialProperties.LifetimeMin = 0.75f;
            InitialProperties.LifetimeMax = 1.5f;
            InitialProperties.PositionMin = Vector3.Zero;
            InitialProperties.PositionMax = Vector3.Zero;
            InitialProperties.StartSizeMin = 1f;
            InitialProperties.StartSizeMax = 2f;
            InitialProperties.EndSizeMin = 4f;
            InitialProperties.EndSizeMax = 8f;
            // Each channel is drawn by itself, giving random hues
            InitialProperties.StartColorMin = Color.Black;
            InitialProperties.StartColorMax = Color.White;
            InitialProperties.EndColorMin = Color.Black;
            InitialProperties.EndColorMax = Color.White;
            InitialProperties.InterpolateBetweenMinAndMaxColors = false;
            InitialProperties.VelocityMin = new Vector3(-5, -5, -5);
            InitialProperties.VelocityMax = new Vector3(5, 5, 5);
            InitialProperties.AccelerationMin = Vector3.Zero;
            InitialProperties.AccelerationMax = Vector3.Zero;
            InitialProperties.FrictionMin = 0f;
            InitialProperties.FrictionMax = 0f;
            InitialProperties.VelocityIsAffectedByEmittersOrientation = false;
            InitialProperties.PositionIsAffectedByEmittersPosition = false;
        }

        public void SetParticleProperties(float minStartSize, float maxStartSize, float minEndSize, float maxEndSize, Vector3 velMin, Vector3 velMax)
        {
            InitialProperties.StartSizeMin = minStartSize;
            InitialProperties.StartSizeMax = maxStartSize;
            InitialProperties.EndSizeMin = minEndSize;
            InitialProperties.EndSizeMax = maxEndSize;
            InitialProperties.VelocityMin = velMin;
            InitialProperties.VelocityMax = velMax;
        }

        public void SetParticleColors(Color startColorMin, Color startColorMax, Color endColorMin, Color endColorMax)
        {
            InitialProperties.StartColorMin = startColorMin;
            InitialProperties.StartColorMax = startColorMax;
            InitialProperties.EndColorMin = endColorMin;
            InitialProperties.EndColorMax = endColorMax;
        }

        public void UpdatePos(DefaultPointSpriteParticle cParticle, float timePassed)
        {
            UpdateParticlePositionAndVelocityUsingAcceleration(cParticle, timePassed);
            if (FallFast)
                cParticle.Position.Z += 0.15f;
        }

        public void InitializeParticle(DefaultPointSpriteParticle cParticle)
        {
            InitializeParticleUsingInitialProperties(cParticle);
            cParticle.Position = Emitter.PositionData.Position;
        }
    }
}
