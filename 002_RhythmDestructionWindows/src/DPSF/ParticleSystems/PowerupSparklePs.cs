/*
 * Emits sparkles from a single emitter point, 30 per second by default, and offers two presets.
 * LoadRandomEvents, run from AutoInitialize, registers per-update movement, colour, friction and
 * fade-out, and sets random lifetime, size, colour and sideways velocity. SetParticleColors and
 * SetParticleProperties then override parts of those ranges for later particles. FallFast adds a
 * fixed Z push in every movement update. LoadTubeEvents switches to the spiral preset with a fixed
 * emitter position and 1000 particles per second. Each preset removes all events first, so the
 * last one loaded wins.
 */
#region File Description

#region Using Statements
using System;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using DPSF;
using DPSF.ParticleInitializers;
using DPSF.ParticleUpdaters;
using DPSF.ParticleExtenders;
#endregion

#endregion


namespace DPSF.ParticleSystems
{
    [Serializable]
    class PowerupSparklePS : DefaultPointSpriteParticleSystem
    {
        public PowerupSparklePS(Game cGame) : base(cGame) { }

        /// <summary>
        /// Loads the texture, runs this system's preset and sets the emitter defaults its callers rely on.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            InitializeParticleSystem(cGraphicsDevice, cContentManager, 1000, "Particles\\particle");
            LoadRandomEvents();
            // These are set after the preset, which leaves the rate alone; LoadTubeEvents later
            // raises it to 1000.
            Emitter.ParticlesPerSecond = 30;
            Emitter.EmitParticlesAutomatically = true;
        }

        /// <summary>
        /// Read by UpdatePos on every particle update, so changing it affects particles already
        /// alive.
        /// </summary>
        private bool fallFast;
        public bool FallFast
        {
            get
            {
                return fallFast;
            }
            set
            {
                fallFast = value;
            }
        }

        protected override void SetRenderState(RenderState cRenderState)
        {
            base.SetRenderState(cRenderState);

            // The framebuffer colour keeps full weight and the sparkle is added on top, so
            // overlapping sparkles brighten.
            cRenderState.DestinationBlend = Blend.One;
        }

        public void LoadRandomEvents()
        {
            ParticleInitializationFunction = InitializeParticle;

            ParticleEvents.RemoveAllEvents();

            // UpdatePos replaces the plain acceleration update so that FallFast can be applied
            // after normal movement.
            ParticleEvents.AddEveryTimeEvent(UpdatePos);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            // FrictionMin and FrictionMax are both 0 here, so this leaves velocity unchanged
            // unless those values are raised.
            ParticleEvents.AddEveryTimeEvent(UpdateParticleVelocityUsingFriction);
            // The 100 is the event's execution order, which places the fade after the events
            // registered with the default order.
            ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyToFadeOutUsingLerp, 100);

            Emitter.PositionData.Position = new Vector3(0, 0, 0);

            InitialProperties.LifetimeMin = 0.5f;
            InitialProperties.LifetimeMax = 2f;

            InitialProperties.PositionMin = Vector3.Zero;
            InitialProperties.PositionMax = Vector3.Zero;

            InitialProperties.StartSizeMin = 0.2f;
            InitialProperties.StartSizeMax = 0.5f;

            InitialProperties.EndSizeMin = 1f;
            InitialProperties.EndSizeMax = 1.5f;

            InitialProperties.StartColorMin = Color.Black;
            InitialProperties.StartColorMax = Color.White;

            InitialProperties.EndColorMin = Color.Black;
            InitialProperties.EndColorMax = Color.White;

            InitialProperties.InterpolateBetweenMinAndMaxColors = false;

            // The Y components are 0, so sparkles spread only in the X-Z plane at up to 0.5 per
            // axis.
            InitialProperties.VelocityMin = new Vector3(-0.5f, 0, -0.5f);
            InitialProperties.VelocityMax = new Vector3(0.5f, 0, 0.5f);

            InitialProperties.AccelerationMin = Vector3.Zero;
            InitialProperties.AccelerationMax = Vector3.Zero;

            InitialProperties.FrictionMin = 0;
            InitialProperties.FrictionMax = 0;

            InitialProperties.VelocityIsAffectedByEmittersOrientation = false;
            // Particles still start at the emitter, because InitializeParticle copies the emitter
            // position directly.
            InitialProperties.PositionIsAffectedByEmittersPosition = false;
        }

        /// <summary>
        /// Changes only particles created afterwards. Calling LoadRandomEvents again restores its
        /// colours.
        /// </summary>
        public void SetParticleColors(Color startC0, Color startC1, Color endC0, Color endC1)
        {
            InitialProperties.StartColorMin = startC0;
            InitialProperties.StartColorMax = startC1;
            InitialProperties.EndColorMin = endC0;
            InitialProperties.EndColorMax = endC1;
        }

        /// <summary>
        /// Overrides the size and velocity ranges set by LoadRandomEvents, for particles created
        /// afterwards.
        /// </summary>
        public void SetParticleProperties(float minStartSize, float maxStartSize, float minEndSize, float maxEndSize, Vector3 velMin, Vector3 velMax)
        {
            InitialProperties.StartSizeMin = minStartSize;
            InitialProperties.StartSizeMax = maxStartSize;
            InitialProperties.EndSizeMin = minEndSize;
            InitialProperties.EndSizeMax = maxEndSize;
            InitialProperties.VelocityMin = velMin;
            InitialProperties.VelocityMax = velMax;
        }

        /// <summary>
        /// The FallFast push is a fixed 0.15 per call and is not scaled by timePassed.
        /// </summary>
        public void UpdatePos(DefaultPointSpriteParticle cParticle, float timePassed)
        {
            UpdateParticlePositionAndVelocityUsingAcceleration(cParticle, timePassed);
            if(FallFast)
                cParticle.Position.Z += 0.15f;
        }
        public void InitializeParticle(DefaultPointSpriteParticle cParticle)
        {
            InitializeParticleUsingInitialProperties(cParticle);
            // Overwrites the position from initial properties so every sparkle starts exactly at
            // the emitter's current position.
            cParticle.Position = Emitter.PositionData.Position;
        }
        #region Tube

        public void InitializeParticleSpiral(DefaultPointSpriteParticle cParticle)
        {
            InitializeParticleUsingInitialProperties(cParticle);
        }

        /// <summary>
        /// Replaces the sparkle preset with fixed-size (20) particles that live 2 seconds, move at
        /// 50 along X, fade from red tones toward random end colours, and fade in quickly then out
        /// slowly. No friction or FallFast update is registered.
        /// </summary>
        public void LoadRandomSpiralEvents()
        {
            ParticleInitializationFunction = InitializeParticleSpiral;

            ParticleEvents.RemoveAllEvents();

            ParticleEvents.AddEveryTimeEvent(UpdateParticlePositionAndVelocityUsingAcceleration);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleSizeUsingLerp);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndSlowFadeOut, 100);

            Emitter.PositionData.Position = new Vector3(0, 50, 0);

            InitialProperties.LifetimeMin = 2;
            InitialProperties.LifetimeMax = 2;

            InitialProperties.PositionMin = Vector3.Zero;
            InitialProperties.PositionMax = Vector3.Zero;

            InitialProperties.StartSizeMin = 20;
            InitialProperties.StartSizeMax = 20;

            InitialProperties.EndSizeMin = 20;
            InitialProperties.EndSizeMax = 20;

            InitialProperties.StartColorMin = Color.Red;
            InitialProperties.StartColorMax = Color.DarkRed;

            InitialProperties.EndColorMin = Color.Black;
            InitialProperties.EndColorMax = Color.White;

            InitialProperties.VelocityMin = new Vector3(50, 0, 0);
            InitialProperties.VelocityMax = new Vector3(50, 0, 0);

            InitialProperties.AccelerationMin = Vector3.Zero;
            InitialProperties.AccelerationMax = Vector3.Zero;
        }

        public void LoadTubeEvents()
        {
            // Must run first, because the spiral preset sets the emitter to (0,50,0), which the
            // next line then overrides.
            LoadRandomSpiralEvents();
            Emitter.PositionData.Position = new Vector3(50, 100, -200);
            Emitter.ParticlesPerSecond = 1000;
        }
        #endregion
    }


}
