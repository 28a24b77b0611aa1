/*
 * Runs a point-sprite particle effect for a powerup core, built on the DPSF particle system base
 * class. AutoInitialize loads the texture, applies the default preset from LoadRandomEvents and
 * turns on automatic emission at 50 particles per second. Callers can then reshape the effect with
 * SetSingle, SetParticleColors, SetParticleProperties and SetTexture. Each preset method swaps the
 * per-particle initialization function and the every-frame event list, so the last preset loaded
 * decides how particles spawn and move. UpdatePos is the default preset's movement event, and the
 * FallFast flag it reads can add a constant drift along Z. Additive blending is applied when the
 * render state is set.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using RhythmDestruction_Windows.Source.Graphics;

#endregion
namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Powerup particle system; the presets below change the InitialProperties of the base class,
    /// so their values apply only to particles emitted after the change.
    /// </summary>
    [Serializable]
    class PowerupCorePS : DefaultPointSpriteParticleSystem
    {
        /// <summary>
        /// Backing field for FallFast. When it is true, UpdatePos moves each particle 0.15 further
        /// along Z on every update.
        /// </summary>
        private bool mbFallFast = false;

        //*********************************************************************
        //*********************************************************************
        public bool mbUseAdditiveBlending = true;

        #region Constructor & Virtual Functions
        //=====================================================================
        //=====================================================================
        public PowerupCorePS(Game cGame) : base(cGame)
        {
        }

        /// <summary>
        /// Loads the texture, runs this system's preset and sets the emitter defaults its callers rely on.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            // Sets up the system with the particle texture and a count of 1000 before the preset
            // and emitter settings below are applied to it.
            InitializeParticleSystem(cGraphicsDevice, cContentManager, 1000, "Particles\\particle");
            LoadRandomEvents();
            // The default effect is a steady stream. SetSingle later switches this to a single
            // burst instead.
            Emitter.ParticlesPerSecond = 50;
            Emitter.EmitParticlesAutomatically = true;
        }

        /// <summary>
        /// Read by UpdatePos on every particle update, so a change takes effect on live particles
        /// at once.
        /// </summary>
        public bool FallFast
        {
            get { return (mbFallFast); }
            set { 
                mbFallFast = value; }
        }


        //=====================================================================
        //=====================================================================
        protected override void SetRenderState(RenderState cRenderState)
        {
            //  First call the Base Particle System's function
            base.SetRenderState(cRenderState);

            //  If Additive Blending
            if (mbUseAdditiveBlending)
            {
                // With a destination factor of One, the existing pixel colour is added in full to
                // the particle's colour, so overlapping particles brighten instead of covering
                // each other.
                cRenderState.DestinationBlend = Blend.One;
            }
        }
        #endregion

        /// <summary>
        /// texID must be a valid index into MediaManager's content list, and that entry must hold a
        /// sprite. The texture is replaced for the whole system.
        /// </summary>
        public void SetTexture(int texID)
        {
            Texture = MediaManager.Instance.ContentList[texID].spriteContainer.GetTexture();
        }

        /// <summary>
        /// Reconfigures the system to emit one white particle of size 2.5 that lives 5000, compared
        /// with 0.1 to 0.75 in the default preset. The initialization function is left as it is, so
        /// the particle still starts at the emitter position.
        /// </summary>
        public void SetSingle()
        {
            //  Setup Particle Group's properties 
            InitialProperties.LifetimeMin = 5000;
            InitialProperties.LifetimeMax = 5000;
            InitialProperties.StartSizeMin = 2.5f;
            InitialProperties.StartSizeMax = 2.5f;
            InitialProperties.EndSizeMin = 2.5f;
            InitialProperties.EndSizeMax = 2.5f;
            SetParticleColors(Color.White, Color.White, Color.White, Color.White);
            // With every event removed, particles are no longer moved, recoloured or faded.
            // UpdatePos is also gone, so FallFast has no effect after this call.
            ParticleEvents.RemoveAllEvents();
            Emitter.EmitParticlesAutomatically = false;
            // Automatic emission is off, so particles appear only through bursts, and a burst here
            // emits a single particle.
            Emitter.BurstParticles = 1;
        }

        /// <summary>
        /// Default preset, called from AutoInitialize. It does not touch the emitter's emission
        /// settings, so calling it after SetSingle leaves automatic emission off.
        /// </summary>
        public void LoadRandomEvents()
        {
            // InitializeParticle overwrites each particle's position with the emitter position, so
            // PositionMin and PositionMax below have no effect under this preset.
            ParticleInitializationFunction = InitializeParticle;

            ParticleEvents.RemoveAllEvents();
            
            //*************************************************************
            // Create Events and Event Rule
            ParticleEvents.AddEveryTimeEvent(UpdatePos);
            // The colour is lerped from the random start colour to the end colour over each
            // particle's lifetime.
            ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            // Friction is 0 by default, so this event only matters after the friction range has
            // been raised.
            ParticleEvents.AddEveryTimeEvent(UpdateParticleVelocityUsingFriction);
            // The 100 is the execution order. It makes the fade run after the events registered
            // with the default order, so the fade sets the final transparency each frame.
            ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyToFadeOutUsingLerp, 100);
            Emitter.PositionData.Position = new Vector3(0, 0, 0);

            // Short lives of 0.1 to 0.75 keep the core a small, flickering cluster.
            InitialProperties.LifetimeMin = 0.1f;
            InitialProperties.LifetimeMax = 0.75f;
            InitialProperties.PositionMin = Vector3.Zero;
            InitialProperties.PositionMax = Vector3.Zero;
            InitialProperties.StartSizeMin = 0.75f;
            InitialProperties.StartSizeMax = 1f;
            InitialProperties.EndSizeMin = 0.75f;
            InitialProperties.EndSizeMax = 1f;
            //------------------------------
            InitialProperties.StartColorMin = Color.Black;
            // Start colours fall anywhere between black and white, and every particle ends white.
            InitialProperties.StartColorMax = Color.White;
            InitialProperties.EndColorMin = Color.White;
            InitialProperties.EndColorMax = Color.White;
            //----------------------------
            InitialProperties.InterpolateBetweenMinAndMaxColors = false;
            // With zero velocity and zero acceleration, particles stay where they spawned unless
            // SetParticleProperties gives them a velocity or FallFast is on.
            InitialProperties.VelocityMin = Vector3.Zero;
            InitialProperties.VelocityMax = Vector3.Zero;
            InitialProperties.AccelerationMin = Vector3.Zero;
            InitialProperties.AccelerationMax = Vector3.Zero;
            InitialProperties.FrictionMin = 0f;
            InitialProperties.FrictionMax = 0f;
            InitialProperties.VelocityIsAffectedByEmittersOrientation = false;
            InitialProperties.PositionIsAffectedByEmittersPosition = false;


        }

        /// <summary>
        /// Sets the min and max range for the start colour and for the end colour. Each new
        /// particle draws its own colours from these ranges.
        /// </summary>
        public void SetParticleColors(
            Color startC0,
            Color startC1,
            Color endC0,
            Color endC1)
        {   // Start
            InitialProperties.StartColorMin = startC0;
            InitialProperties.StartColorMax = startC1;
            // End
            InitialProperties.EndColorMin = endC0;
            InitialProperties.EndColorMax = endC1;
        }

        /// <summary>
        /// Sets the size and velocity ranges for newly emitted particles. LoadRandomEvents
        /// registers no size event, so under that preset particles keep their start size.
        /// </summary>
        public void SetParticleProperties(
            float minStartSize,
            float maxStartSize,
            float minEndSize,
            float maxEndSize,
            Vector3 velMin,
            Vector3 velMax)
        {
            InitialProperties.StartSizeMin = minStartSize;
            InitialProperties.StartSizeMax = maxStartSize;
            InitialProperties.EndSizeMin = minEndSize;
            InitialProperties.EndSizeMax = maxEndSize;
            // Velocity is applied through UpdateParticlePositionAndVelocityUsingAcceleration,
            // which UpdatePos calls.
            InitialProperties.VelocityMin = velMin;
            InitialProperties.VelocityMax = velMax;
        }

        //*********************************************************************
        //*********************************************************************
        public void UpdatePos(DefaultPointSpriteParticle cParticle, float timePassed)
        {
            // Applies the normal velocity and acceleration step before the optional fall.
            UpdateParticlePositionAndVelocityUsingAcceleration(cParticle, timePassed);

            if (FallFast)
            {
                // This offset is not scaled by timePassed, so the speed depends on the update
                // rate. For example, at 60 updates a second it adds 9 units a second.
                cParticle.Position.Z += 0.15f;
            }

        }

        //*********************************************************************
        //*********************************************************************
        public void InitializeParticle(DefaultPointSpriteParticle cParticle)
        {   // This function will just initialize the particle randomly as defined by the InitialProperties.

            // Initialize the particle using the Initial Properties class
            this.InitializeParticleUsingInitialProperties(cParticle);

            // Now set the starting position
            cParticle.Position = Emitter.PositionData.Position;
        }

        #region DPSF Sample - Spiral
        //*********************************************************************
        //*********************************************************************
        public void InitializeParticleSpiral(DefaultPointSpriteParticle cParticle)
        {   // This function will just initialize the particle randomly as defined by the InitialProperties.

            // Initialize the particle using the Initial Properties class
            this.InitializeParticleUsingInitialProperties(cParticle);
        }

        //*********************************************************************
        //*********************************************************************
        public void LoadRandomSpiralEvents()
        {
            // InitializeParticleSpiral does not copy the emitter position. Spawn points therefore
            // come from InitialProperties, including PositionIsAffectedByEmittersPosition as last
            // set, which is false after LoadRandomEvents.
            ParticleInitializationFunction = InitializeParticleSpiral;

            ParticleEvents.RemoveAllEvents();

            //*************************************************************
            // Create Events and Event Rule
            ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAndVelocityUsingAcceleration);
            // Start and end sizes are both 20 below, so this event keeps the size constant.
            ParticleEvents.AddEveryTimeEvent(UpdateParticleSizeUsingLerp);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            // Runs last because of its order value of 100, and controls transparency over the
            // lifetime.
            ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut, 100);

            //   Set the Emitter's Position
            Emitter.PositionData.Position = new Vector3(0, 50, 0);

            //*************************************************************
            // Setup the Initial Emitter Properties
            InitialProperties.LifetimeMin = 2.0f;
            // Every particle lives 2.
            InitialProperties.LifetimeMax = 2.0f;
            InitialProperties.PositionMin = Vector3.Zero;
            InitialProperties.PositionMax = Vector3.Zero;
            InitialProperties.StartSizeMin = 20;
            InitialProperties.StartSizeMax = 20;
            InitialProperties.EndSizeMin = 20;
            InitialProperties.EndSizeMax = 20;
            // Particles start between red and dark red and lerp toward a colour between black and
            // white.
            InitialProperties.StartColorMin = Color.Red;
            InitialProperties.StartColorMax = Color.DarkRed;
            InitialProperties.EndColorMin = Color.Black;
            InitialProperties.EndColorMax = Color.White;
            // Particles move at a fixed 50 along X with no acceleration. Over a lifetime of 2 that
            // is 50 × 2 = 100 units in a straight line.
            InitialProperties.VelocityMin = new Vector3(50, 0, 0);
            InitialProperties.VelocityMax = new Vector3(50, 0, 0);
            InitialProperties.AccelerationMin = Vector3.Zero;
            InitialProperties.AccelerationMax = Vector3.Zero;
        }
        #endregion

        #region DPSF Sample - Tube
        //*********************************************************************
        //*********************************************************************
        public void LoadTubeEvents()
        {
            // First call the Spiral event to setup the starting properties
            LoadRandomSpiralEvents();

            //   Now Modify to make it a tube
            Emitter.PositionData.Position = new Vector3(50, 100, -200);
            // Builds on the spiral settings with a moved emitter and 1000 particles a second.
            Emitter.ParticlesPerSecond = 1000;
        }
        #endregion
    }
}
