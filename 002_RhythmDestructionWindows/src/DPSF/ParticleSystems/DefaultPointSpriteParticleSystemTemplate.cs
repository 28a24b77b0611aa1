using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Engine;

namespace DPSF.ParticleSystems
{   
    /*
     * This is a template class for testing a new derived particle system.
     * 
     * Note that this particle system doesn't actually exist.
     * This is just a copy of the DefaultPointSpriteParticleSystem.cs file.
     * 
     * This class syntax is exactly the same as the one you create 
     * to derived your own particle systems off the DPSF.
     * 
     * You can test out new particle system ideas instantly 
     * since it doesn't require you to register with the content pipeline.
     * 
     */
    class DefaultPointSpriteParticleSystemTemplate : DefaultPointSpriteParticleSystem
    {
        /// <summary>
        /// Only forwards to the base. The settings in LoadParticleSystem take effect only when
        /// something calls it.
        /// </summary>
        public DefaultPointSpriteParticleSystemTemplate(Game cGame) : base(cGame)
        { }

        /// <summary>
        /// This function is used to load all of the settings you wish when you create a new instance of this particle system.
        /// Here is a list of functions used to load settings for a new particle system:
        /// LoadParticleSystem, ClearParticleSystem, InitializeSystemToDefaultValues
        /// </summary>
        public void LoadParticleSystem()
        {
            //Setup the function that will be used to initalize all of the particle properties.
            //Note that all of the values set in the initialization function will take priority over the default initial properties below.
            this.ParticleInitializationFunction = InitializeParticleProperties;

            //Specify the initialization properties of the particle system, further used to create a new particle with default values.
            this.InitialProperties.LifetimeMin = 2;
            // Min and max are equal, so every particle gets a fixed 2 second lifetime rather than
            // a random one.
            this.InitialProperties.LifetimeMax = 2;
            this.InitialProperties.PositionMin = new Vector3(0, 0, 0);
            this.InitialProperties.PositionMax = new Vector3(0, 0, 0);
            // Same range that InitializeParticleProperties uses. Y runs 50 to 100, so before the
            // emitter orientation is applied, particles always leave upward.
            this.InitialProperties.VelocityMin = new Vector3(-50, 50, -50);
            this.InitialProperties.VelocityMax = new Vector3(50, 100, 50);
            this.InitialProperties.RotationMin = 0;
            // Start rotation falls between 0 and half a turn. The rotational velocity of ±π lets a
            // particle turn at most half a turn per second either way.
            this.InitialProperties.RotationMax = (float)Math.PI;
            this.InitialProperties.RotationalVelocityMin = (float)-Math.PI;
            this.InitialProperties.RotationalVelocityMax = (float)Math.PI;
            this.InitialProperties.StartSizeMin = 1;
            this.InitialProperties.StartSizeMax = 5;
            this.InitialProperties.EndSizeMin = 2;
            this.InitialProperties.EndSizeMax = 4;
            this.InitialProperties.StartColorMin = Color.Black;
            this.InitialProperties.StartColorMax = Color.White;
            this.InitialProperties.EndColorMin = Color.Black;
            this.InitialProperties.EndColorMax = Color.White;

            //Particle Events
            //Note that particle events will not run unless they are added manually.
            this.ParticleEvents.RemoveAllEvents();
            //Fast Particle Update Event functions to use
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionUsingVelocity);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationUsingRotationalVelocity);
            //Slower Particle Update Event functions to use
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleSizeUsingLerp);
            // InitializeParticleProperties sets start and end to the same value for both size and
            // color. With equal endpoints these lerps keep size and color fixed over the
            // particle's life.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyToFadeOutUsingLerp, 100);

            //Particle System Events 
            //Note that particle events will not run unless they are added manually.
            this.ParticleSystemEvents.RemoveAllEvents();

            //Repeat the particle system events every second.
            this.ParticleSystemEvents.LifetimeData.EndOfLifeOption = CParticleSystemEvents.EParticleSystemEndOfLifeOptions.Repeat;
            // With a 1 second repeating lifetime, the timed events below fire once per second.
            // Emission is on from 0.0 to 0.5 s of each cycle.
            this.ParticleSystemEvents.LifetimeData.Lifetime = 1.0f;

            //Enable the automatic emission of particles, and disable it later (this only works if "AutomaticallyEmitParticles = true;" in the constructor).
            this.ParticleSystemEvents.AddTimedEvent(0.0f, UpdateParticleSystemEmitParticlesAutomaticallyOn);
            // Example: 100 particles per second for half a second gives about 50 particles per
            // burst. Each particle lives 2 s, so about two bursts (around 100 particles) overlap
            // on screen.
            this.ParticleSystemEvents.AddTimedEvent(0.5f, UpdateParticleSystemEmitParticlesAutomaticallyOff);

            //The emission rate is only used when "AutomaticallyEmitParticles = true;" in the constructors.
            this.Emitter.ParticlesPerSecond = 100;
            // InitializeParticleProperties puts new particles at the player position instead.
            // Moving the emitter does not move where particles appear; only its orientation
            // affects them.
            this.Emitter.PositionData.Position = new Vector3(0, 0, 0);
        }

        /// <summary>
        /// This function is used for setting (or overwriting) the various default particle properties.
        /// This function can be used to overwrite the default initialization of how a particle is setup.
        /// </summary>
        /// <param name="cParticle">A particle object.</param>
        public void InitializeParticleProperties(DefaultPointSpriteParticle cParticle)
        {
            //Example of setting a simple default value that will run when the particle is initially created.
            cParticle.Lifetime = 2;

            // Vector3 is a struct, so the position is copied at spawn time. Particles do not
            // follow the player after they are created.
            cParticle.Position = GameEngine.Instance.GetPlayer().m_Position; //position info

            //Example of setting the velocity (direction and speed of the particle).
            Vector3 cMinVelocity = new Vector3(-50, 50, -50);
            Vector3 cMaxVelocity = new Vector3(50, 100, 50);
            // The emitter orientation rotates this velocity on the next line. Rotating the emitter
            // therefore changes the direction of the whole spray.
            cParticle.Velocity = DPSFHelper.RandomVectorBetweenTwoVectors(cMinVelocity, cMaxVelocity);
            //Note that we transform the velocity by the emitter's orientation matrix after generating the particle's velocity this allows the emitter to emit in different directions with the same basic initialization properties.
            cParticle.Velocity = Vector3.Transform(cParticle.Velocity, Emitter.OrientationData.Orientation);

            //Another example of setting the size of the particle.
            //The size value (used to draw the particle) that is set to the same value.
            //This size value will begin to transition from the start to end size over the lifetime of the particle.
            cParticle.EndSize = cParticle.StartSize = cParticle.Size = RandomNumber.Next(10, 50);

            //Another example of setting the color of the particle.
            //The color value (used to draw the particle) that is set to the same value.
            //This color value will begin to transition from the start to end color over the lifetime of the particle.
            cParticle.EndColor = cParticle.StartColor = cParticle.Color = DPSFHelper.RandomColor();
        }

        /// <summary>
        /// This function is used as a template to write your own update particle events.
        /// </summary>
        /// <param name="cParticle">The current particle.</param>
        /// <param name="fElapsedTimeInSeconds">The elapsed time since the previous update.</param>
        public void UpdateParticleFunctionExample(DefaultPointSpriteParticle cParticle, float fElapsedTimeInSeconds)
        {
        }

        /// <summary>
        /// This function is used as a template to write your own update particle system events.
        /// </summary>
        /// <param name="fElapsedTimeInSeconds">The elapsed time since the previous update.</param>
        public void UpdateParticleSystemFunctionExample(float fElapsedTimeInSeconds)
        {
        }
    }
}
