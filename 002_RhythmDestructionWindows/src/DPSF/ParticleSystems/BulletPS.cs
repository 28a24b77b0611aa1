using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DPSF;
using DPSF.ParticleSystems;
using RhythmDestruction_Windows.Source.Engine;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Default Point Sprite Particle System
    /// 
    /// - Contains ready-to-use code for a point spite particle system.
    /// - Remember to load and set the default texture to use to render the particles.
    /// </summary>
    [Serializable()]
    class BulletPS : DefaultPointSpriteParticleSystem
    {
        /// <summary>
        /// Not read by any update event in this class.
        /// </summary>
        private bool fallFast;
        public bool FallFast
        {
            get { return this.fallFast; }
            set { this.fallFast = value; }
        }

        public BulletPS(Microsoft.Xna.Framework.Game cGame)
            : base(cGame)
        {
        }

        /// <summary>
        /// Loads the texture and runs this system's preset.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            InitializeParticleSystem(cGraphicsDevice, cContentManager, 1000, "Particles\\particle");
            LoadRandomEvents();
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
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            // Friction is 0 by default, so this does nothing until SetParticleProperties or the
            // caller changes friction.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleVelocityUsingFriction);
            // The 100 is an execution order; with a higher value than the unordered events, the
            // fade runs after color lerp has set the particle color, so the fade is not
            // overwritten.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyToFadeOutUsingLerp, 100);


            // (3) Set your Emitter Properties to your liking.
            this.Emitter.PositionData.Position = new Vector3(0, 0, 0);    // Show the particle's at the center of the screen
            // (You can set any of the Emitter properties you want here.)


            // (3) Set the initial properties to what you want your particles to look like when they are emitted.
            this.InitialProperties.LifetimeMin = 0.1f;
            // A 0.1 second life makes a short spark; the lerps and fade run over only that span.
            this.InitialProperties.LifetimeMax = 0.1f;

            this.InitialProperties.PositionMin = Vector3.Zero;
            this.InitialProperties.PositionMax = Vector3.Zero;

            this.InitialProperties.StartSizeMin = 2f;
            this.InitialProperties.StartSizeMax = 2f;
            this.InitialProperties.EndSizeMin = 2f;
            this.InitialProperties.EndSizeMax = 2f;

            // Start color is drawn between this gray and white, and end color is red.
            this.InitialProperties.StartColorMin = new Color(100,100,100);
            this.InitialProperties.StartColorMax = Color.White;
            this.InitialProperties.EndColorMin = Color.Red;
            this.InitialProperties.EndColorMax = Color.Red;

            // With this false, each color is chosen between min and max and not blended as a
            // whole, so the start gray and white are not mixed.
            this.InitialProperties.InterpolateBetweenMinAndMaxColors = false;

            this.InitialProperties.VelocityMin = Vector3.Zero;
            this.InitialProperties.VelocityMax = Vector3.Zero;

            this.InitialProperties.AccelerationMin = Vector3.Zero;
            this.InitialProperties.AccelerationMax = Vector3.Zero;

            this.InitialProperties.FrictionMin = 0.0f;
            this.InitialProperties.FrictionMax = 0.0f;

            this.InitialProperties.VelocityIsAffectedByEmittersOrientation = false;
            this.InitialProperties.PositionIsAffectedByEmittersPosition = false;
        }

        /// <summary>
        /// Replaces the LoadRandomEvents colors; affects only particles emitted after the call.
        /// </summary>
        public void SetParticleColors(Color startC0, Color startC1, Color endC0, Color endC1)
        {
            this.InitialProperties.StartColorMin = startC0;
            this.InitialProperties.StartColorMax = startC1;
            this.InitialProperties.EndColorMin = endC0;
            this.InitialProperties.EndColorMax = endC1;
        }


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
        /// Moves particles by velocity only; acceleration is zero unless a caller changes it.
        /// </summary>
        public void UpdatePos(DefaultPointSpriteParticle cParticle, float timePassed)
        {
            this.UpdateParticlePositionAndVelocityUsingAcceleration(cParticle, timePassed);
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

        /// <summary>
        /// For use in spiral type particle systems.
        /// </summary>
        /// <param name="cParticle">The newly emitted particle that all of you code should initialize.</param>
        public void InitializeParticleSpiral(DefaultPointSpriteParticle cParticle)
        {
            // (1) ALWAYS call "InitializeParticleUsingInitialProperties()" which initializes all of the particle's common properties.
            this.InitializeParticleUsingInitialProperties(cParticle);
        }


        /// <summary>
        /// Replaces both the init function and every event, so calling it after LoadRandomEvents
        /// discards the spark setup entirely.
        /// </summary>
        public void LoadRandomSpiralEvents()
        {
            // (1) Set up the Particle Initialization Function which is run for every particle when it is emitted.
            this.ParticleInitializationFunction = this.InitializeParticleSpiral;   // (NOTE: The InitializeParticleSpiral method is defined above.)


            // (2) Set up all of your particle system's events that run for each particle each frame.
            this.ParticleEvents.RemoveAllEvents();    // Clears out the currently set events (if there are any)

            // The spiral setup does not reset friction or the orientation flags, so values set
            // earlier are kept.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAndVelocityUsingAcceleration);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleSizeUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            // Order 100 puts the fade after color lerp in each frame, so it is not overwritten.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut, 100);


            // (3) Set your Emitter Properties to your liking.
            this.Emitter.PositionData.Position = new Vector3(0, 50, 0);
            // (You can set any of the Emitter properties you want here.)


            // (3) Set the initial properties to what you want your particles to look like when they are emitted.
            this.InitialProperties.LifetimeMin = 2f;
            this.InitialProperties.LifetimeMax = 2f;

            this.InitialProperties.PositionMin = Vector3.Zero;
            this.InitialProperties.PositionMax = Vector3.Zero;

            this.InitialProperties.StartSizeMin = 20f;
            this.InitialProperties.StartSizeMax = 20f;
            this.InitialProperties.EndSizeMin = 20f;
            this.InitialProperties.EndSizeMax = 20f;

            this.InitialProperties.StartColorMin = Color.Red;
            // Colors drawn from red to dark red at start, then black to white at end, over a fixed
            // 2 second life.
            this.InitialProperties.StartColorMax = Color.DarkRed;
            this.InitialProperties.EndColorMin = Color.Black;
            this.InitialProperties.EndColorMax = Color.White;

            // Every particle leaves at 50 units per second along X, so a 2 second life covers 100
            // units.
            this.InitialProperties.VelocityMin = new Vector3(50, 0, 0);
            this.InitialProperties.VelocityMax = new Vector3(50, 0, 0);

            this.InitialProperties.AccelerationMin = Vector3.Zero;
            this.InitialProperties.AccelerationMax = Vector3.Zero;
        }

        public void LoadTubeEvents()
        {
            // Must come first: it resets the emitter position, which is then overridden below.
            this.LoadRandomSpiralEvents();
            this.Emitter.PositionData.Position = new Vector3(50, 100, -200);
            // At 1000 particles per second with a 2 second life, about 2000 particles are alive at
            // once.
            this.Emitter.ParticlesPerSecond = 1000;
        }

        

    }

    
}
