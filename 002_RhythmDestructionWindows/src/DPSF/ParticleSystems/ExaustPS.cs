using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// The ExaustPS contains particle events for an exhaust effect and a spiral effect.
    /// </summary>
    [Serializable]
    class ExaustPS : DefaultPointSpriteParticleSystem
    {

        public ExaustPS(Game cGame) : base(cGame) { }

        /// <summary>
        /// Loads the texture and runs this system's preset.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            InitializeParticleSystem(cGraphicsDevice, cContentManager, 1000, "Particles\\particle");
            LoadRandomEvents();
        }

        /// <summary>
        /// Overrides the render state to use additive blending for the destination.
        /// </summary>
        /// <param name="cRenderState">The current render state</param>
        protected override void SetRenderState(RenderState cRenderState)
        {
            base.SetRenderState(cRenderState);

            // Destination blend of One adds each particle onto what is already drawn, so
            // overlapping particles brighten toward white.
            cRenderState.DestinationBlend = Blend.One;
        }

        /// <summary>
        /// Sample particle events that use many of the existing functions
        /// already in the DPSF classes.
        /// </summary>
        public void LoadRandomEvents()
        {
            // Setup the particle initialization function.
            ParticleInitializationFunction = InitializeParticle;

            // Release of all the active events.
            ParticleEvents.RemoveAllEvents();

            // Setup the Every-Time Particle events:

            // #1.
            // Updates the particle's velocity based on its acceleration (which the
            // initialize function above has init the particle to have zero acceleration
            // and thus keeping the velocity always the same).
            ParticleEvents.AddEveryTimeEvent(UpdatePos);

            // #2.
            // A pre-built event function that will linearly interpolate the particle's color
            // between the start and end colors based on its normalized current age.
            ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);

            // #3.
            // A pre-built event function that will apply friction to the particle's velocity
            // based on the staring/ending velocities and normalized current age.
            ParticleEvents.AddEveryTimeEvent(UpdateParticleVelocityUsingFriction);

            // #4.
            // A pre-built event function that will slowly fade out the transparency of
            // the particle over its lifetime.
            ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyToFadeOutUsingLerp, 100);

            // Setup the InitialProperties:

            // Min. and Max. Lifetime (in seconds):
            Emitter.PositionData.Position = new Vector3(0, 0, 0);
            // A 0.1 second life keeps the exhaust short, so the trail length is set mostly by
            // speed and emission rate.
            InitialProperties.LifetimeMin = 0.1f;
            InitialProperties.LifetimeMax = 0.1f;

            // Min. and Max. Position Offsets: (particle's position offsets from the emitter's position)
            InitialProperties.PositionMin = new Vector3(0, 0, 0);
            // Zero offsets make every particle start exactly on the emitter.
            InitialProperties.PositionMax = new Vector3(0.0f, 0.0f, 0.0f);

            // Min. and Max. Starting and Ending Sizes:
            InitialProperties.StartSizeMin = 2f;
            // Start and end sizes are given, but no size-lerp event is registered in this setup,
            // so particles keep their initial size.
            InitialProperties.StartSizeMax = 2f;
            InitialProperties.EndSizeMin = 0.1f;
            InitialProperties.EndSizeMax = 0.1f;


            // Min. and Max. Starting and Ending Colors:
            InitialProperties.StartColorMin = Color.Cyan;
            // All four colours are the same, so the colour lerp event keeps the particle cyan.
            InitialProperties.StartColorMax = Color.Cyan;
            InitialProperties.EndColorMin = Color.Cyan;
            InitialProperties.EndColorMax = Color.Cyan;
            InitialProperties.InterpolateBetweenMinAndMaxColors = false;

            // Min. and Max. Velocitys:
            InitialProperties.VelocityMin = new Vector3(-2f, 0.0f, .1f);
            // X spreads both ways from -2 to 2 while Z runs 0.1 to 3, fanning the exhaust out
            // along positive Z.
            InitialProperties.VelocityMax = new Vector3(2, 0.0f, 3);

            // Min. and Max. Accelerations:
            InitialProperties.AccelerationMin = Vector3.Zero;
            // Zero acceleration keeps velocity constant under UpdatePos.
            InitialProperties.AccelerationMax = Vector3.Zero;

            // Min. and Max. Frictions:
            InitialProperties.FrictionMin = 0f;
            // Zero friction keeps the friction event from slowing the particle.
            InitialProperties.FrictionMax = 0f;

            // Flags turning on and off if the Particle Emitter's Orientation Matrix affects the 
            // the initial Velocity or Position:
            InitialProperties.VelocityIsAffectedByEmittersOrientation = false;
            // Orientation and position of the emitter are ignored here; InitializeParticle places
            // particles at the emitter itself.
            InitialProperties.PositionIsAffectedByEmittersPosition = false;

        }

        /// <summary>
        /// Sets the minimum and maximum particle velocities to use during initialization;
        /// at least until another function changes the values.
        /// </summary>
        /// <param name="min">The minimum velocity the particle will start with</param>
        /// <param name="max">The maximum velocity the particle will start with</param>
        public void SetParticleVelocity(Vector3 min, Vector3 max)
        {
            // Only affects particles created after the call; live particles keep their velocity.
            InitialProperties.VelocityMin = min;
            InitialProperties.VelocityMax = max;
        }

        /// <summary>
        /// Sets the start and end particle colors to use during initialization;
        /// at least until another function changes the values.
        /// </summary>
        /// <param name="startC0">The minimum color the particle will start at</param>
        /// <param name="startC1">The maximum color the particle will start at</param>
        /// <param name="endC0">The minimum color the particle will be at end of its life</param>
        /// <param name="endC1">The maximum color the particle will be at end of its life</param>
        public void SetParticleColors(Color startC0, Color startC1, Color endC0, Color endC1)
        {
            // Min and max pairs set the random range for each new particle's start and end colour.
            InitialProperties.StartColorMin = startC0;
            InitialProperties.StartColorMax = startC1;

            InitialProperties.EndColorMin = endC0;
            InitialProperties.EndColorMax = endC1;
        }

        /// <summary>
        /// Sets size, velocity and lifetime ranges in one call; each min should not exceed its max.
        /// </summary>
        public void SetParticleProperties(float minStartSize, float maxStartSize,
            float minEndSize, float maxEndSize, Vector3 velMin, Vector3 velMax, float lifeTimeMin, float lifeTimeMax)
        {
            InitialProperties.StartSizeMin = minStartSize;
            InitialProperties.StartSizeMax = maxStartSize;
            InitialProperties.EndSizeMin = minEndSize;
            InitialProperties.EndSizeMax = maxEndSize;
            InitialProperties.VelocityMin = velMin;
            InitialProperties.VelocityMax = velMax;

            InitialProperties.LifetimeMin = lifeTimeMin;
            InitialProperties.LifetimeMax = lifeTimeMax;
        }


        public void UpdatePos(DefaultPointSpriteParticle cParticle, float timePassed)
        {
            // Wrapper so the exhaust setup registers an event method of this class.
            base.UpdateParticlePositionAndVelocityUsingAcceleration(cParticle, timePassed);
        }

        /// <summary>
        /// Sets the initial starting values for each particle that gets added to the active particles list
        /// besides initializing the values to what is in the InitialProperties as well as randomizing based
        /// on Min and Max values in the InitialProperties.
        /// </summary>
        /// <param name="cParticle">The current particle to initialize</param>
        public void InitializeParticle(DefaultPointSpriteParticle cParticle)
        {
            // Initialize the particle based on the Initial Proprties.
            base.InitializeParticleUsingInitialProperties(cParticle);

            // Initialize the Position to be at the Emitter's starting Position.
           cParticle.Position = Emitter.PositionData.Position;
        }

        /// <summary>
        /// Initializes each particle that gets added to the active particles list to what is in the
        /// InitialProperties, randomizing based on Min and Max values in the InitialProperties.
        /// </summary>
        /// <param name="cParticle">The current particle to initialize</param>
        public void InitializeParticleSpiral(DefaultPointSpriteParticle cParticle)
        {
            // Initialize the particle based on the Initial Proprties.
            base.InitializeParticleUsingInitialProperties(cParticle);
        }

        /// <summary>
        /// Sample particle events that use many of the existing functions
        /// already in the DPSF classes.
        /// </summary>
        public void LoadRandomSpiralEvents()
        {
            // Setup the particle initialization function.
            ParticleInitializationFunction = InitializeParticleSpiral;

            // Release of all the active events.
            ParticleEvents.RemoveAllEvents();

            // Setup the Every-Time Particle events:

            // #1.
            // Updates the particle's velocity based on its acceleration (which the
            // initialize function above has init the particle to have zero acceleration
            // and thus keeping the velocity always the same).
            ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAndVelocityUsingAcceleration);

            // #2.
            // A pre-built event function that will linearly interpolate the particle's size
            // based on its initial Min./Max. Start/End Sizes based on its normalized current age.
            ParticleEvents.AddEveryTimeEvent(UpdateParticleSizeUsingLerp);

            // #3.
            // A pre-built event function that will linearly interpolate the particle's color
            // between the start and end colors based on its normalized current age.
            ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);

            // #4.
            // A pre-built event function that will fade the transparency of
            // the particle with a very quick fade-in in the first 10% of its life then
            // will slow fade out in the remaining 90% of its life.
            ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut, 100);

            // Setup the InitialProperties:

            // Min. and Max. Lifetime (in seconds):
            Emitter.PositionData.Position = new Vector3(0, 50, 0);
            // Every spiral particle lives exactly 2 seconds.
            InitialProperties.LifetimeMin = 2.0f;
            InitialProperties.LifetimeMax = 2.0f;

            // Min. and Max. Position Offsets: (particle's position offsets from the emitter's position)
            InitialProperties.PositionMin = Vector3.Zero;
            InitialProperties.PositionMax = Vector3.Zero;

            // Min. and Max. Starting and Ending Sizes:
            InitialProperties.StartSizeMin = 20f;
            InitialProperties.StartSizeMax = 20f;
            InitialProperties.EndSizeMin = 20f;
            InitialProperties.EndSizeMax = 20f;

            // Min. and Max. Starting and Ending Colors:
            InitialProperties.StartColorMin = Color.Red;
            // Start colour ranges between red and dark red; end colour ranges from black to white.
            InitialProperties.StartColorMax = Color.DarkRed;
            InitialProperties.EndColorMin = Color.Black;
            InitialProperties.EndColorMax = Color.White;

            // Min. and Max. Velocitys:
            InitialProperties.VelocityMin = new Vector3(50.0f, 0.0f, 0);
            // A constant 50 units per second along X with no acceleration moves each particle 100
            // units over its 2 second life.
            InitialProperties.VelocityMax = new Vector3(50, 0.0f, 0);

            // Min. and Max. Accelerations:
            InitialProperties.AccelerationMin = Vector3.Zero;
            InitialProperties.AccelerationMax = Vector3.Zero;
        }


            /// <summary>
            /// Sample particle events that use many of the existing functions
            /// already in the DPSF classes.
            /// </summary>
            public void LoadTubeEvents()
        {
            // Reuses the spiral setup, then overrides the emitter position and rate, so these two
            // lines must stay after the call.
            LoadRandomSpiralEvents();
            Emitter.PositionData.Position = new Vector3(50, 100, -200);
            // At 1000 per second with 2 second lives, about 2000 particles are alive at once.
            Emitter.ParticlesPerSecond = 1000;
        }

    }
}
