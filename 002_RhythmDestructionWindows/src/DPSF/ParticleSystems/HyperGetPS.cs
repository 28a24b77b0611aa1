/*
 * Provides an additive point-sprite effect with two presets. AutoInitialize allocates 1000
 * particles, loads the "random" preset and turns off automatic emission, so particles appear only
 * when something asks the emitter for them. In the random preset, particles start at the emitter
 * and spread sideways while moving toward −Z. Friction slows them, they fade out, and each update
 * also pushes them along +Z by an amount scaled by GameEngine.GetSpeedOffset(). SetParticleColors
 * and SetParticleProperties overwrite the spawn ranges and affect only particles created
 * afterwards. LoadRandomSpiralEvents and LoadTubeEvents replace the events and the spawn function
 * with a constant-velocity preset that interpolates size and colour.
 */
using System;
using DPSF;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Engine;

namespace DPSF.ParticleSystems
{
    [Serializable()]
    class HyperGetPS : DefaultPointSpriteParticleSystem
    {
        public HyperGetPS(Game cGame) : base(cGame) { }

        /// <summary>
        /// Loads the texture, runs this system's preset and sets the emitter defaults its callers rely on.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            InitializeParticleSystem(cGraphicsDevice, cContentManager, 1000, "Particles\\particle");
            LoadRandomEvents();
            // This line runs after LoadRandomEvents, which does not touch this flag, so the preset
            // itself never starts emission.
            Emitter.EmitParticlesAutomatically = false;
        }

        protected override void SetRenderState(RenderState cRenderState)
        {
            base.SetRenderState(cRenderState);
            // Blending is always additive in this system, so overlapping sprites brighten one
            // another.
            cRenderState.DestinationBlend = Blend.One;
        }

        // This function loads/creates this effect's "random" particle events
        public void LoadRandomEvents()
        {
            // First load this example's initialization function
            this.ParticleInitializationFunction = InitializeParticle;

            // Remove all events                                                                                                                      
            this.ParticleEvents.RemoveAllEvents();

            // Events run in the order they were added unless given an order. UpdatePos moves the
            // particle first, and friction then damps the velocity used on the next update.
            this.ParticleEvents.AddEveryTimeEvent(UpdatePos);

            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleVelocityUsingFriction);

            // The 100 is the event's execution order, which places the fade after the movement
            // events. Transparency is interpolated toward fully transparent over each particle's
            // lifetime.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyToFadeOutUsingLerp, 100);

            // Set the starting position
            this.Emitter.PositionData.Position = new Vector3(0, 0, 0);

            // Set the initialization properties
            this.InitialProperties.LifetimeMin = 1;
            // Each particle lives a random 1 to 3 seconds.
            this.InitialProperties.LifetimeMax = 3;
            this.InitialProperties.PositionMin = Vector3.Zero;
            this.InitialProperties.PositionMax = Vector3.Zero;
            this.InitialProperties.StartSizeMin = 0.5f;
            this.InitialProperties.StartSizeMax = 0.5f;
            this.InitialProperties.EndSizeMin = 2;
            this.InitialProperties.EndSizeMax = 3;
            // Only start colours are set here. The end colours keep whatever values they had
            // before, unless SetParticleColors replaces them.
            this.InitialProperties.StartColorMin = Color.Red;
            this.InitialProperties.StartColorMax = Color.Blue;
            // Y is zero in both bounds, so particles stay in their starting plane. X spreads them
            // from −7 to 7, and Z from −8 to −3 always sends them toward −Z at first.
            this.InitialProperties.VelocityMin = new Vector3(-7, 0, -8);
            this.InitialProperties.VelocityMax = new Vector3(7, 0, -3);
            this.InitialProperties.AccelerationMin = Vector3.Zero;
            this.InitialProperties.AccelerationMax = Vector3.Zero;
            // Friction of 3 to 4 per particle steadily slows the initial spread.
            this.InitialProperties.FrictionMin = 3;
            this.InitialProperties.FrictionMax = 4;
            this.InitialProperties.VelocityIsAffectedByEmittersOrientation = false;
            this.InitialProperties.PositionIsAffectedByEmittersPosition = false;
        }

        public void SetParticleColors(Color startColorMin, Color startColorMax,
                                      Color endColorMin, Color endColorMax)
        {
            // These changes do not affect particles already alive. They take effect at the next
            // InitializeParticleUsingInitialProperties call.
            this.InitialProperties.StartColorMin = startColorMin;
            this.InitialProperties.StartColorMax = startColorMax;
            this.InitialProperties.EndColorMin = endColorMin;
            this.InitialProperties.EndColorMax = endColorMax;
        }

        public void SetParticleProperties(float minStartSize, float maxStartSize,
                                          float minEndSize, float maxEndSize,
                                          Vector3 velMin, Vector3 velMax)
        {
            // This overwrites the size and velocity ranges of the current preset. Calling
            // LoadRandomEvents or LoadRandomSpiralEvents later resets them.
            this.InitialProperties.StartSizeMin = minStartSize;
            this.InitialProperties.StartSizeMax = maxStartSize;
            this.InitialProperties.EndSizeMin = minEndSize;
            this.InitialProperties.EndSizeMax = maxEndSize;
            this.InitialProperties.VelocityMin = velMin;
            this.InitialProperties.VelocityMax = velMax;
        }

        public void UpdatePos(DefaultPointSpriteParticle cParticle, float timePassed)
        {
            UpdateParticlePositionAndVelocityUsingAcceleration(cParticle, timePassed);
            // The push is a fixed amount per update and is not multiplied by timePassed. With a
            // speed offset of 2, each call adds 0.2 to Z, so faster play drags particles further
            // along +Z.
            cParticle.Position.Z += .1f * GameEngine.GetSpeedOffset();
        }

        // This function initializes a particle using each property's min and max range.
        public void InitializeParticle(DefaultPointSpriteParticle cParticle)
        {
            // Initialize each particle using the emitter's initial properties.
            this.InitializeParticleUsingInitialProperties(cParticle);
            // PositionMin and PositionMax are zero and PositionIsAffectedByEmittersPosition is
            // false, so this copy is what places each new particle at the emitter.
            cParticle.Position = this.Emitter.PositionData.Position;
            
        }

        
        // This function initializes a particle using each property's min and max range.
        public void InitializeParticleSpiral(DefaultPointSpriteParticle cParticle)
        {
            // Initialize each particle using the emitter's initial properties.
            this.InitializeParticleUsingInitialProperties(cParticle);
        }

        /// <summary>
        /// This replaces the spawn function and every event from the random preset, so the
        /// friction, the speed-offset push and the fade-out no longer run.
        /// </summary>
        public void LoadRandomSpiralEvents()
        {
            // First load this example's initialization function
            this.ParticleInitializationFunction = InitializeParticleSpiral;

            // Remove all events                                                                                                                      
            this.ParticleEvents.RemoveAllEvents();

            // Particles move around using their acceleration and velocity
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAndVelocityUsingAcceleration);

            // Size and colour are interpolated from their start values to their end values over
            // each particle's lifetime.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleSizeUsingLerp);

            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);

            // The fade event runs at execution order 100, after movement and the other
            // interpolations.
            this.ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut, 100);

            // Set the starting position
            this.Emitter.PositionData.Position = new Vector3(0, 50, 0);

            // Set the initialization properties
            this.InitialProperties.LifetimeMin = 2;
            // A lifetime of 2 seconds at a velocity of 50 on X moves each particle exactly 100
            // units before it dies, since acceleration is zero.
            this.InitialProperties.LifetimeMax = 2;
            this.InitialProperties.PositionMin = Vector3.Zero;
            this.InitialProperties.PositionMax = Vector3.Zero;
            this.InitialProperties.StartSizeMin = 20;
            this.InitialProperties.StartSizeMax = 20;
            this.InitialProperties.EndSizeMin = 20;
            this.InitialProperties.EndSizeMax = 20;
            // Start colours fall between red and dark red, and end colours between black and
            // white.
            this.InitialProperties.StartColorMin = Color.Red;
            this.InitialProperties.StartColorMax = Color.DarkRed;
            this.InitialProperties.EndColorMin = Color.Black;
            this.InitialProperties.EndColorMax = Color.White;
            this.InitialProperties.VelocityMin = new Vector3(50, 0, 0);
            this.InitialProperties.VelocityMax = new Vector3(50, 0, 0);
            this.InitialProperties.AccelerationMin = Vector3.Zero;
            this.InitialProperties.AccelerationMax = Vector3.Zero;
        }

        public void LoadTubeEvents()
        {
            // The spiral preset is loaded first because it sets its own emitter position. The two
            // lines that follow must come after it, or that position would overwrite them.
            LoadRandomSpiralEvents();
            this.Emitter.PositionData.Position = new Vector3(50, 100, -200);
            // This sets the emitter's rate to 1000 particles per second for the tube effect.
            this.Emitter.ParticlesPerSecond = 1000;
        }
    }
}
