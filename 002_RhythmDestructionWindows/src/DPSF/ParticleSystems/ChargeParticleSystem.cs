using System;
using DPSF;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF.ParticleSystems {
    [System.Serializable]
    class ChargeParticleSystem : DefaultPointSpriteParticleSystem {
        // Whether to use additive blending or not.
        public bool mbUseAdditiveBlending = true;
        /// <summary>
        /// Centre of the spread that sparks appear in.
        /// </summary>
        public float aimingAngle = 0.0f;
        /// <summary>
        /// Widens the outer radius that sparks start from.
        /// </summary>
        public float beamWidth = 1.0f;
        
        // Constructor
        public ChargeParticleSystem(Game cGame)
            : base(cGame) {
        }

        /// <summary>
        /// Loads the texture, runs this system's preset and sets the emitter defaults its callers rely on.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            InitializeParticleSystem(cGraphicsDevice, cContentManager, 1000, "Particles\\particle");
            LoadFireRingEvents();
            Emitter.ParticlesPerSecond = 200;
        }

        protected override void SetEffectParameters() {
            // Allow the inherited class to set any effect parameters it has
            base.SetEffectParameters();
        }

        /// <summary>
        /// This function sets the render state before this particle system is rendered on the screen.
        /// </summary>
        /// <param name="cRenderState">The current RenderState object.</param>
        protected override void SetRenderState(RenderState cRenderState) {
            // Allow the inherited class to set any render states it has
            base.SetRenderState(cRenderState);
            
            // Check to see if to use additive blending
            if (mbUseAdditiveBlending) {
                // Enable Additive Blending
                cRenderState.DestinationBlend = Blend.One;
            }
        }

        /// <summary>
        /// This function loads up a preset for a fire ring effect.
        /// </summary>
        public void LoadFireRingEvents() {
            // Since we are overriding our initialization, set the initialize function in the delegate here
            this.ParticleInitializationFunction = InitializeParticle;

            // Remove all events registered with the events as we are going to add all our own
            this.ParticleEvents.RemoveAllEvents();
            
            // Add the default U&R Events
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAndVelocityUsingAcceleration);

            // Add quick-fade events
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);

            // Set the position of the emitter
            this.Emitter.PositionData.Position = new Vector3(0, 0, 0);

            // Set the initial properties that all particles will start with
            InitialProperties.PositionMin = Vector3.Zero;
            InitialProperties.PositionMax = Vector3.Zero;

            InitialProperties.StartSizeMin = 0.5f;
            InitialProperties.StartSizeMax = 1.5f;
            InitialProperties.EndSizeMin = 0;
            InitialProperties.EndSizeMax = 0;

            InitialProperties.StartColorMin = Color.Cyan;
            InitialProperties.StartColorMax = Color.Blue;
            InitialProperties.EndColorMin = Color.LightBlue;
            InitialProperties.EndColorMax = Color.Cyan;
            InitialProperties.InterpolateBetweenMinAndMaxColors = false;

            InitialProperties.VelocityMin = new Vector3(-1, 0.25f, -1);
            InitialProperties.VelocityMax = new Vector3(1, 1.0f, 1);
            InitialProperties.AccelerationMin = Vector3.Zero;
            InitialProperties.AccelerationMax = Vector3.Zero;

            // Emitter position is added by hand in InitializeParticle instead.
            InitialProperties.PositionIsAffectedByEmittersPosition = false;
            InitialProperties.VelocityIsAffectedByEmittersOrientation = false;
        }
        
        public void SetFireVelocity(Vector3 min, Vector3 max ) {
            InitialProperties.VelocityMin = min;
            InitialProperties.VelocityMax = max;
        }

        public void SetFireProperties(float lifeMin, float lifeMax, float startSizeMin, float startSizeMax, float endSizeMin, float endSizeMax) {
            // Default start area spans X from 0 to 5.
            SetFireProperties(lifeMin, lifeMax, startSizeMin, startSizeMax, endSizeMin, endSizeMax, new Vector3(0, 0, 0), new Vector3(5, 0, 0));
        }

        public void SetFirePosMinMax(Vector3 min, Vector3 max) {
            InitialProperties.PositionMin = min;
            InitialProperties.PositionMax = max;
        }


        public void SetFireProperties(float lifeMin, float lifeMax, float startSizeMin, float startSizeMax, float endSizeMin, float endSizeMax, Vector3 posMin, Vector3 posMax) {
            InitialProperties.LifetimeMin = lifeMin;
            InitialProperties.LifetimeMax = lifeMax;
            InitialProperties.StartSizeMin = startSizeMin;
            InitialProperties.StartSizeMax = startSizeMax;
            InitialProperties.EndSizeMin = endSizeMin;
            InitialProperties.EndSizeMax = endSizeMax;
            InitialProperties.PositionMin = posMin;
            InitialProperties.PositionMax = posMax;
        }

        /// <summary>
        /// This function is the one set to be the InitializeParticle function in the Particle System's delegate.  It initializes a paritcle to
        /// be a part of the fire ring.
        /// </summary>
        /// <param name="cParticle">The particle to initialize.</param>
        public void InitializeParticle(DefaultPointSpriteParticle cParticle) {
            // This must run first, because the lines below overwrite its position, velocity and
            // lifetime.
            this.InitializeParticleUsingInitialProperties(cParticle);
            Vector2 offset;
            // Outer radius is 1.5 to 2.0 + beamWidth; with beamWidth 1 a spark starts 1.5 to 3.0
            // units out.
            float radius = DPSFHelper.RandomNumberBetween(1.5f,2.0f + beamWidth);
            // The angle is drawn within one unit either side of aimingAngle, and the circle point
            // lies in the X/Z plane at that radius.
            offset = DPSFHelper.PointOnCircle(DPSFHelper.RandomNumberBetween(this.aimingAngle - 1.0f, this.aimingAngle + 1.0f)) * radius;
            cParticle.Position = new Vector3(offset.X, 0, offset.Y);
            // Velocity is twice the offset, pointing back at the emitter; with the preset's zero
            // acceleration a spark would reach it in 0.5 seconds.
            cParticle.Velocity = -cParticle.Position * 2f;
            // Lifetime grows with distance: at radius 2 it is 0.2 seconds, covering 0.8 of the 2
            // units before it dies.
            cParticle.Lifetime = radius * 0.1f;
            
            // Adding Pi turns the sprite to face away from its direction of travel.
            cParticle.Rotation = (float)Math.Atan2(cParticle.Velocity.Z, cParticle.Velocity.X) + MathHelper.Pi;
            
            // Have the fire move with the emitter
            cParticle.Position += this.Emitter.PositionData.Position;
        }

        protected void ReduceSizeBasedOnLifetime(DefaultPointSpriteParticle cParticle, float fElapsedTimeInSeconds) {
            // Size shrinks linearly to zero, so halfway through its life a spark is half its start
            // size.
            cParticle.Size = (1 - (cParticle.NormalizedElapsedTime))/1 * cParticle.StartSize;
        }
    }
}
