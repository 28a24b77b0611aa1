/*
 * Lays short-lived light-blue particles one after another along a straight line from the player
 * toward destinationPos. AutoInitialize creates the system and calls LoadRandomEvents, which sets
 * InitializeParticle as the initializer and fixes every initial property; no per-update events are
 * registered, so each particle simply lives 0.1 seconds. Each new particle is placed 0.65 units
 * beyond the previous one, tracked in lastPos. The line restarts at the player once it comes
 * within 0.5 units of the destination. destinationPos is read for every particle, so it should be
 * set before emission.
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
using RhythmDestruction_Windows.Source.Engine;
#endregion

#endregion


namespace DPSF.ParticleSystems
{
    [Serializable]
    class LazerBeamSpherePS : DefaultPointSpriteParticleSystem
    {
        public int ID = 0;
        private int UNIQUE_ID = 0;

        /// <summary>
        /// destinationPos is the end of the line; lastPos holds where the previous particle was
        /// placed and carries over between InitializeParticle calls.
        /// </summary>
        public Vector3 destinationPos, lastPos;

        public LazerBeamSpherePS(Game cGame) : base(cGame) { ID = UNIQUE_ID++; }

        /// <summary>
        /// Loads the texture and runs this system's preset.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            InitializeParticleSystem(cGraphicsDevice, cContentManager, 1000, "Particles\\particle");
            LoadRandomEvents();
        }

        protected override void SetRenderState(RenderState cRenderState)
        {
            base.SetRenderState(cRenderState);
            // Keeps the framebuffer colour at full weight and adds the particle on top, so
            // overlapping particles brighten.
            cRenderState.DestinationBlend = Blend.One;
        }

        
        public void LoadRandomEvents()
        {
            // Initial properties are still applied, but InitializeParticle replaces the position
            // they produce.
            ParticleInitializationFunction = InitializeParticle;

            ParticleEvents.RemoveAllEvents();
            Emitter.PositionData.Position = GameEngine.Instance.GetPlayer().GetWorldPosition();

            InitialProperties.LifetimeMin = 0.1f;
            InitialProperties.LifetimeMax = 0.1f;

            InitialProperties.PositionMin = Vector3.Zero;
            InitialProperties.PositionMax = Vector3.Zero;

            InitialProperties.StartSizeMin = 2;
            InitialProperties.StartSizeMax = 2;

            InitialProperties.EndSizeMin = 2;
            InitialProperties.EndSizeMax = 2;

            InitialProperties.StartColorMin = Color.LightBlue;
            InitialProperties.StartColorMax = Color.LightBlue;

            InitialProperties.EndColorMin = Color.LightBlue;
            InitialProperties.EndColorMax = Color.LightBlue;

            InitialProperties.InterpolateBetweenMinAndMaxColors = false;

            InitialProperties.VelocityMin = new Vector3(-1, -1, -1);
            InitialProperties.VelocityMax = new Vector3(1, 1, 1);

            InitialProperties.AccelerationMin = Vector3.Zero;
            InitialProperties.AccelerationMax = Vector3.Zero;

            InitialProperties.VelocityIsAffectedByEmittersOrientation = false;
            InitialProperties.PositionIsAffectedByEmittersPosition = true;
        }

        public void InitializeParticle(DefaultPointSpriteParticle cParticle)
        {
            // A zero lastPos counts as not yet started. Example: player at (1,0,0), destination
            // (1,0,3): particles land at z 0.65, 1.3, 1.95 and 2.6. At 2.6 the distance is 0.4, so
            // the next call restarts at the player and places a particle at z 0.65 instead of
            // overshooting to 3.25.
            if(lastPos == Vector3.Zero || Vector3.Distance(lastPos, destinationPos) < 0.5f)
            {
                lastPos = GameEngine.Instance.GetPlayer().GetWorldPosition();
            }
            Vector3 toVector = destinationPos - lastPos;
            toVector.Normalize();
            // The normalized direction is scaled to 0.65, which is the fixed spacing between
            // consecutive particles.
            toVector *= 0.65f;
            Vector3 position = lastPos + toVector;
            // Must run before the position assignment, because it writes its own position from
            // InitialProperties.
            InitializeParticleUsingInitialProperties(cParticle);
            cParticle.Position = position;
            lastPos = position;
        }
        
        /// <summary>
        /// Applies the initial properties only, with no placement along the line.
        /// </summary>
        public void InitializeParticleSpiral(DefaultPointSpriteParticle cParticle)
        {
            InitializeParticleUsingInitialProperties(cParticle);
        }
    }
}
