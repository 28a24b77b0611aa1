using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Engine;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// A stream of flames from the emitter, shaped by SetFireProperties and SetFireVelocity.
    /// Some flames turn to smoke as they die, and with hasCollision a flame that reaches the
    /// player destroys it.
    /// </summary>
    [Serializable]
    class FireParticleSystem : DefaultPointSpriteParticleSystem
    {
        /// <summary>
        /// Set before AutoInitialize; when true, flames kill the player they touch.
        /// </summary>
        public bool hasCollision = false;
        /// <summary>
        /// Fraction (0 to 1) of the flames that end as grey smoke instead of red.
        /// </summary>
        private float amountOfSmokeToRelease = 0f;

        public FireParticleSystem(Game cGame) : base(cGame) { }

        /// <summary>
        /// Loads the texture, runs this system's preset and sets the emitter defaults its callers rely on.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            InitializeParticleSystem(cGraphicsDevice, cContentManager, 1000, "Particles\\fire");
            LoadFireEvents();
            Emitter.ParticlesPerSecond = 200;
            Emitter.EmitParticlesAutomatically = true;
        }

        protected override void SetRenderState(RenderState cRenderState)
        {
            base.SetRenderState(cRenderState);
            cRenderState.DestinationBlend = Blend.One;
        }

        /// <summary>
        /// Flames rising from the emitter, yellow to red, growing as they fade.
        /// </summary>
        public void LoadFireEvents()
        {
            ParticleInitializationFunction = InitializeParticle;

            ParticleEvents.RemoveAllEvents();
            ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAndVelocityUsingAcceleration);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleSizeUsingLerp);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            ParticleEvents.AddEveryTimeEvent(CheckCollision);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut, 100);

            Emitter.PositionData.Position = Vector3.Zero;

            InitialProperties.LifetimeMin = 0.5f;
            InitialProperties.LifetimeMax = 0.6f;
            InitialProperties.PositionMin = Vector3.Zero;
            InitialProperties.PositionMax = Vector3.Zero;
            InitialProperties.StartSizeMin = 2f;
            InitialProperties.StartSizeMax = 4f;
            InitialProperties.EndSizeMin = 4f;
            InitialProperties.EndSizeMax = 8f;
            InitialProperties.StartColorMin = Color.Yellow;
            InitialProperties.StartColorMax = Color.Orange;
            InitialProperties.EndColorMin = Color.Red;
            InitialProperties.EndColorMax = Color.DarkRed;
            InitialProperties.InterpolateBetweenMinAndMaxColors = true;
            InitialProperties.VelocityMin = new Vector3(-1, 2, -1);
            InitialProperties.VelocityMax = new Vector3(1, 4, 1);
            InitialProperties.AccelerationMin = Vector3.Zero;
            InitialProperties.AccelerationMax = Vector3.Zero;
            InitialProperties.VelocityIsAffectedByEmittersOrientation = false;
            // The emitter position is added once, when each flame is born
            InitialProperties.PositionIsAffectedByEmittersPosition = true;
        }

        public void SetFireVelocity(Vector3 min, Vector3 max)
        {
            InitialProperties.VelocityMin = min;
            InitialProperties.VelocityMax = max;
        }

        public void SetFireProperties(float lifeMin, float lifeMax, float startSizeMin, float startSizeMax, float endSizeMin, float endSizeMax)
        {
            SetFireProperties(lifeMin, lifeMax, startSizeMin, startSizeMax, endSizeMin, endSizeMax, Vector3.Zero, Vector3.Zero);
        }

        /// <summary>
        /// Lifetime, start and end size ranges, and the range of offsets from the emitter.
        /// </summary>
        public void SetFireProperties(float lifeMin, float lifeMax, float startSizeMin, float startSizeMax, float endSizeMin, float endSizeMax, Vector3 posMin, Vector3 posMax)
        {
            InitialProperties.LifetimeMin = lifeMin;
            InitialProperties.LifetimeMax = lifeMax;
            InitialProperties.StartSizeMin = startSizeMin;
            InitialProperties.StartSizeMax = startSizeMax;
            InitialProperties.EndSizeMin = endSizeMin;
            InitialProperties.EndSizeMax = endSizeMax;
            InitialProperties.PositionMin = posMin;
            InitialProperties.PositionMax = posMax;
        }

        public void SetAmountOfSmokeToRelease(float amount)
        {
            amountOfSmokeToRelease = amount;
        }

        public void InitializeParticle(DefaultPointSpriteParticle cParticle)
        {
            InitializeParticleUsingInitialProperties(cParticle);
            if (RandomNumber.NextDouble() < amountOfSmokeToRelease)
                cParticle.EndColor = Color.DimGray;
        }

        /// <summary>
        /// With hasCollision, a flame whose radius covers the player on the X/Z plane destroys it.
        /// </summary>
        public void CheckCollision(DefaultPointSpriteParticle cParticle, float timePassed)
        {
            if (!hasCollision)
                return;
            Vector3 playerPos = GameEngine.Instance.GetPlayer().shipWorldPos;
            Vector2 offset = new Vector2(cParticle.Position.X - playerPos.X, cParticle.Position.Z - playerPos.Z);
            if (offset.Length() < cParticle.Size * 0.5f)
                GameEngine.Instance.DestroyPlayer();
        }
    }
}
