using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DPSF;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Default Trail Particle System
    /// 
    /// - Contains ready-to-use code for a trail particle system.
    /// - Remember to load and set the default texture to use to render the particles.
    /// </summary>
    [Serializable()]
    public class TrailPS : DefaultPointSpriteParticleSystem
    {
        /// <summary>
        /// Read every frame by UpdatePos; false by default, so particles keep their emitted
        /// position until a caller sets it.
        /// </summary>
        private bool fallFast;
        public bool FallFast
        {
            get { return this.fallFast; }
            set { this.fallFast = value; }
        }

        public TrailPS(Microsoft.Xna.Framework.Game cGame)
            : base(cGame)
        {
        }

        /// <summary>
        /// Loads the texture, runs this system's preset and sets the emitter defaults its callers rely on.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            InitializeParticleSystem(cGraphicsDevice, cContentManager, 1000, "Particles\\particle");
            LoadRandomEvents();
            Emitter.ParticlesPerSecond = 100;
            Emitter.EmitParticlesAutomatically = true;
        }


        /// <summary>
        /// Overriding the base SetRenderState() in DefaultBasePointSpriteParticleSystem
        /// because we want the destination blend to be Blend.One, which gives additive blending.
        /// </summary>
        /// <param name="cRenderState"></param>
        protected override void SetRenderState(RenderState cRenderState)
        {
            base.SetRenderState(cRenderState);   // Call base

            // Default RenderState for Point Sprites should be the following - can be overriden if desired.

            cRenderState.DestinationBlend = Microsoft.Xna.Framework.Graphics.Blend.One; // Additive
        }


        /// <summary>
        /// Creating a simple and reusable particle system with simple random events.
        /// 
        /// - Sets up the particle system to use the function below to initialize newly emitted particles.
        /// - Sets up particle system's events that run for each particle every frame.
        /// - Sets Particle System's settings.
        /// - Sets the Initial Properties of the particles.
        /// </summary>
        public void LoadRandomEvents()
        {
            // (1) Set up the Particle Initialization Function which is run for every particle when it is emitted.
            this.ParticleInitializationFunction = this.InitializeParticle;   // (NOTE: The InitializeParticle method is defined below.)


            // (2) Set up all of your particle system's events that run for each particle each frame.
            this.ParticleEvents.RemoveAllEvents();    // Clears out the currently set events (if there are any)
            
            this.ParticleEvents.AddEveryTimeEvent(UpdatePos);
            // Fade in, then out, over each particle's own lifetime of 0.75 to 1.25 seconds.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut);


            // (3) Set your Emitter Properties to your liking.
            this.Emitter.PositionData.Position = new Vector3(0, 0, 0);    // Show the particle's at the center of the screen
            // (You can set any of the Emitter properties you want here.)


            // (3) Set the initial properties to what you want your particles to look like when they are emitted.
            this.InitialProperties.LifetimeMin = 0.75f;
            this.InitialProperties.LifetimeMax = 1.25f;

            this.InitialProperties.PositionMin = Vector3.Zero;
            this.InitialProperties.PositionMax = Vector3.Zero;

            this.InitialProperties.StartSizeMin = 1.1f;
            this.InitialProperties.StartSizeMax = 1.1f;
            this.InitialProperties.EndSizeMin = 1.1f;
            this.InitialProperties.EndSizeMax = 1.1f;

            this.InitialProperties.StartColorMin = Color.White;
            this.InitialProperties.StartColorMax = Color.White;
            this.InitialProperties.EndColorMin = Color.White;
            this.InitialProperties.EndColorMax = Color.White;

            // Min and max colors are equal, so interpolation would give the same result either
            // way.
            this.InitialProperties.InterpolateBetweenMinAndMaxColors = false;

            this.InitialProperties.VelocityMin = Vector3.Zero;
            this.InitialProperties.VelocityMax = Vector3.Zero;

            this.InitialProperties.AccelerationMin = Vector3.Zero;
            this.InitialProperties.AccelerationMax = Vector3.Zero;

            // Friction is set, but no friction event is registered here, so it has no effect
            // unless a caller adds one.
            this.InitialProperties.FrictionMin = 3.0f;
            this.InitialProperties.FrictionMax = 4.0f;

            this.InitialProperties.VelocityIsAffectedByEmittersOrientation = false;
            // With this false, the emitter position is copied in by InitializeParticle instead.
            this.InitialProperties.PositionIsAffectedByEmittersPosition = false;
        }

        /// <summary>
        /// Fixes start and end to one color, so the trail does not shift hue; affects only
        /// particles emitted after the call.
        /// </summary>
        public void SetParticleColor(Color color)
        {
            this.InitialProperties.StartColorMin = color;
            this.InitialProperties.StartColorMax = color;
            this.InitialProperties.EndColorMin = color;
            this.InitialProperties.EndColorMax = color;
        }

        /// <summary>
        /// Velocity is taken between velMin and velMax, but no event here moves particles by
        /// velocity, so only FallFast changes position.
        /// </summary>
        public void SetParticleProperties(
            float minStartSize, float maxStartSize, float minEndSize, float maxEndSize,
            Vector3 velMin, Vector3 velMax
            )
        {
            this.InitialProperties.StartSizeMin = minStartSize;
            this.InitialProperties.StartSizeMax = maxStartSize;
            this.InitialProperties.EndSizeMin = minEndSize;
            this.InitialProperties.EndSizeMax = maxEndSize;

            this.InitialProperties.VelocityMin = velMin;
            this.InitialProperties.VelocityMax = velMax;
        }



        /// <summary>
        /// Registered ahead of the transparency event, so the Z shift is applied before the fade
        /// each frame.
        /// </summary>
        public void UpdatePos(DefaultPointSpriteParticle cParticle, float timePassed)
        {
            if (FallFast)
            {
                // Fixed step per frame, not scaled by timePassed, so the drop speed follows the
                // frame rate: at 60 frames per second a particle moves 12 units along Z each
                // second.
                cParticle.Position.Z += 0.2f;
            }
        }

        /// <summary>
        /// This method is used to initialize newly emitted particles.  
        /// It is set up by using the ParticleInitializationFunction variable.
        /// 
        /// NOTE: When initializing a particle, ALWAYS make sure to start by calling "this.InitializeParticleUsingInitialProperties(cParticle)"
        /// because this method will initialize all of the particle's common settings for you, such as position, velocity, etc.
        /// </summary>
        /// <param name="cParticle">The newly emitted particle that all of you code should initialize.</param>
        public void InitializeParticle(DefaultPointSpriteParticle cParticle)
        {
            // (1) ALWAYS call "InitializeParticleUsingInitialProperties()" which initializes all of the particle's common properties.
            this.InitializeParticleUsingInitialProperties(cParticle);

            // (1.5) Set initial position to emitter's position
            cParticle.Position = this.Emitter.PositionData.Position;
        }       

    }    
}
