/*
 * Draws a single white textured quad that stays on the emitter position and turns about the Y axis
 * by aimingAngle. AutoInitialize allocates the system and then calls InitProperties, which sets
 * InitializeParticle as the spawn function and registers UpdatePos as the only per-frame event.
 * UpdatePos rewrites each particle's position and orientation on every update. To steer the orb, a
 * caller moves Emitter.PositionData.Position and changes aimingAngle, and every live particle
 * follows on the next update.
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
    class ChargingOrbPS : DefaultTexturedQuadParticleSystem
    {
        /// <summary>
        /// When true, SetRenderState sets the destination blend to One, so the quad's colour is
        /// added to what is already drawn instead of covering it.
        /// </summary>
        public Boolean mbUseAdditiveBlending = false;
        /// <summary>
        /// Rotation about the Y axis in radians, because UpdatePos passes it to
        /// Matrix.CreateRotationY. It is negated there, so a value of π/2 turns each quad by −π/2.
        /// </summary>
        public float aimingAngle = 0f;
        public float beamWidth = 0f;

        public ChargingOrbPS(Game cGame) : base(cGame) { }

        /// <summary>
        /// Loads the texture and runs this system's preset.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            // DPSF allocates room for 1000 particles and loads the quad texture from this asset
            // path. InitProperties then sets the events and spawn ranges on the allocated system.
            InitializeParticleSystem(cGraphicsDevice, cContentManager, 1000, "Particles\\chargingOrb");
            InitProperties();
        }

        protected override void SetEffectParameters()
        {
            base.SetEffectParameters();
            // This line runs after the base call, so its 0 replaces any xColorBlendAmount the base
            // set.
            this.Effect.Parameters["xColorBlendAmount"].SetValue(0f);

        }

        protected override void SetRenderState(RenderState cRenderState)
        {
            // The base state is applied first, and the additive branch then changes only the
            // destination blend.
            base.SetRenderState(cRenderState);

            // Render using additive blending when requested
            if (mbUseAdditiveBlending)
            {
                cRenderState.DestinationBlend = Blend.One;
            }
        }

        // This function loads/creates this effect's particle events and initial properties
        public void InitProperties()
        {
            // First load this example's initialization function
            this.ParticleInitializationFunction = InitializeParticle;


            // Remove all events                                                                                                                      
            this.ParticleEvents.RemoveAllEvents();

            // This is the only event registered, so no size, colour or fade interpolation runs on
            // these particles.
            this.ParticleEvents.AddEveryTimeEvent(UpdatePos);

            // Set the starting position
            this.Emitter.PositionData.Position = new Vector3(0, 0, 0);
            // Set the initialization properties
            this.InitialProperties.LifetimeMin = 30;
            // Min and max are equal, so every particle lives exactly 30 seconds.
            this.InitialProperties.LifetimeMax = 30;
            this.InitialProperties.PositionMin = Vector3.Zero;
            this.InitialProperties.PositionMax = Vector3.Zero;
            // InitializeParticle sets Size to 20 after these ranges are applied, and no event here
            // changes it later, so the particles are drawn at 20 and not 100.
            this.InitialProperties.StartSizeMin = 100;
            this.InitialProperties.StartSizeMax = 100;
            this.InitialProperties.EndSizeMin = 100;
            this.InitialProperties.EndSizeMax = 100;
            this.InitialProperties.StartColorMin = Color.White;
            this.InitialProperties.StartColorMax = Color.White;
            this.InitialProperties.EndColorMin = Color.White;
            this.InitialProperties.EndColorMax = Color.White;
            this.InitialProperties.InterpolateBetweenMinAndMaxColors = false;
            this.InitialProperties.VelocityMin = new Vector3(0, 0, 0);
            this.InitialProperties.VelocityMax = new Vector3(0, 0, 0);
            this.InitialProperties.AccelerationMin = Vector3.Zero;
            this.InitialProperties.AccelerationMax = Vector3.Zero;
            // The emitter position is copied into the particle explicitly both at spawn and on
            // every update, so this flag has no visible effect here.
            this.InitialProperties.PositionIsAffectedByEmittersPosition = false;
            this.InitialProperties.VelocityIsAffectedByEmittersOrientation = false;
        }


        public void UpdatePos(DefaultTexturedQuadParticle cParticle, float timePassed)
        {
            cParticle.Position = this.Emitter.PositionData.Position;
            // The orientation is rebuilt from aimingAngle on every update, so a changed angle
            // takes effect on the next frame and does not accumulate.
            cParticle.Orientation = Quaternion.CreateFromRotationMatrix(Matrix.CreateRotationY(-aimingAngle));
            cParticle.Normal = Vector3.Up;
            
            
        }

        // This function initializes a particle using each property's min and max range.
        public void InitializeParticle(DefaultTexturedQuadParticle cParticle)
        {
            // Initialize each particle using the emitter's initial properties.
            this.InitializeParticleUsingInitialProperties(cParticle);
            // The values below override what InitializeParticleUsingInitialProperties just set, so
            // the call order matters.
            cParticle.Position = this.Emitter.PositionData.Position;
            cParticle.Normal = Vector3.Up;
            cParticle.Size = 20;
            cParticle.Color = new Color(Color.White, 1f);
        }
        
        protected void ReduceSizeBasedOnLifetime(DefaultPointSpriteParticle cParticle, float fElapsedTimeInSeconds)
        {
        }
    }
}
