using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// A grey smoke trail left by a bullet; the particle engine moves the emitter with the bullet
    /// whose ID is BulletID.
    /// </summary>
    [Serializable]
    class SmokeParticleSystem : DefaultPointSpriteParticleSystem
    {
        private int bulletID = -1;
        /// <summary>
        /// ID of the bullet this smoke follows; set before AutoInitialize.
        /// </summary>
        public int BulletID
        {
            get { return bulletID; }
            set { bulletID = value; }
        }

        public SmokeParticleSystem(Game cGame) : base(cGame) { }

        /// <summary>
        /// Loads the texture, runs this system's preset and sets the emitter defaults its callers rely on.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            InitializeParticleSystem(cGraphicsDevice, cContentManager, 1000, "Particles\\smoke");
            LoadSmokeEvents();
            Emitter.ParticlesPerSecond = 50;
            Emitter.EmitParticlesAutomatically = true;
        }

        /// <summary>
        /// Puffs left where the emitter was, drifting slowly, growing and fading out.
        /// </summary>
        public void LoadSmokeEvents()
        {
            ParticleInitializationFunction = null;

            ParticleEvents.RemoveAllEvents();
            ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAndVelocityUsingAcceleration);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleSizeUsingLerp);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyToFadeOutUsingLerp, 100);

            InitialProperties.LifetimeMin = 1f;
            InitialProperties.LifetimeMax = 1.5f;
            InitialProperties.PositionMin = Vector3.Zero;
            InitialProperties.PositionMax = Vector3.Zero;
            InitialProperties.StartSizeMin = 0.5f;
            InitialProperties.StartSizeMax = 1f;
            InitialProperties.EndSizeMin = 2f;
            InitialProperties.EndSizeMax = 3f;
            InitialProperties.StartColorMin = Color.LightGray;
            InitialProperties.StartColorMax = Color.Gray;
            InitialProperties.EndColorMin = Color.Gray;
            InitialProperties.EndColorMax = Color.DimGray;
            InitialProperties.InterpolateBetweenMinAndMaxColors = true;
            InitialProperties.VelocityMin = new Vector3(-0.5f, -0.5f, -0.5f);
            InitialProperties.VelocityMax = new Vector3(0.5f, 0.5f, 0.5f);
            InitialProperties.AccelerationMin = Vector3.Zero;
            InitialProperties.AccelerationMax = Vector3.Zero;
            InitialProperties.VelocityIsAffectedByEmittersOrientation = false;
            // Each puff starts at the emitter and stays where it was left
            InitialProperties.PositionIsAffectedByEmittersPosition = true;
        }
    }
}
