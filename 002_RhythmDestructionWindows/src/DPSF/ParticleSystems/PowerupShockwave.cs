using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DPSF;
using DPSF.ParticleSystems;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Engine;

namespace DPSF.ParticleSystems
{
    [Serializable()]
    class PowerupShockwave : DefaultTexturedQuadParticleSystem
    {

        // Member Variables
        SimpleEase ease = new SimpleEase();
        /// <summary>
        /// Set once by FadeOut and never cleared, so an early fade cannot be cancelled on this
        /// instance.
        /// </summary>
        bool fadeOutEarly = false;
        /// <summary>
        /// Shared by every particle, and lowered once per particle per frame while fading, so with
        /// several live particles the fade runs that many times faster.
        /// </summary>
        float alpha = 1.0f;
        /// <summary>
        /// -1 means the spin phase has not begun; holds the Environment.TickCount at its first
        /// frame.
        /// </summary>
        int rotStartTime = -1;

        /// <summary>
        /// Creates a new TexturedQuadParticleSystem instance.
        /// </summary>
        public PowerupShockwave(Microsoft.Xna.Framework.Game cGame)
            : base(cGame)
        {
            
        }

        /// <summary>
        /// Loads the texture, runs this system's preset and sets the emitter defaults its callers rely on.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            InitializeParticleSystem(cGraphicsDevice, cContentManager, 1000, "Particles\\shockwaveRing");
            LoadRandomEvents();
            Emitter.EmitParticlesAutomatically = false;
        }

        /// <summary>
        /// Overriding the base SetRenderState() in DefaultTexturedQuadParticleSystem
        /// because we want the destination blend to be Blend.One, which gives additive blending.
        /// </summary>
        /// <param name="cRenderState"></param>
        protected override void SetRenderState(RenderState cRenderState)
        {
            base.SetRenderState(cRenderState);   // Call base

            cRenderState.DestinationBlend = Microsoft.Xna.Framework.Graphics.Blend.One; // Additive
        }


        /// <summary>
        /// Creating a simple and reusable particle system with simple random events.
        /// 
        /// - Sets up the particle system to use the function below to initialize newly emitted particles.
        /// - Sets up particle system's events that run for each particle every frame.
        /// - Sets the Initial Properties of the particles.
        /// </summary>
        public void LoadRandomEvents()
        {
            // (1) Set up the Particle Initialization Function which is run for every particle when it is emitted.
            this.ParticleInitializationFunction = this.InitializeParticle;   // (NOTE: The InitializeParticle method is defined below.)


            // (2) Set up all of your particle system's events that run for each particle each frame.
            this.ParticleEvents.RemoveAllEvents();    // Clears out the currently set events (if there are any)

            this.ParticleEvents.AddEveryTimeEvent(UpdatePos);


            // (3) Set your Emitter Properties to your liking.
            this.Emitter.PositionData.Position = new Vector3(0, 0, 0);    // Show the particle's at the center of the screen
            // (You can set any of the Emitter properties you want here.)


            // (3) Set the initial properties to what you want your particles to look like when they are emitted.
            this.InitialProperties.LifetimeMin = 8;
            // Eight seconds is only an upper bound; the particle usually vanishes earlier, when
            // the ease shrinks its size to zero.
            this.InitialProperties.LifetimeMax = 8;
        }

        public void SetParticleColors(Color startColorMin, Color startColorMax,
                                          Color endColorMin, Color endColorMax)
        {
            this.InitialProperties.StartColorMin = startColorMin;
            this.InitialProperties.StartColorMax = startColorMax;
            this.InitialProperties.EndColorMin = endColorMin;
            this.InitialProperties.EndColorMax = endColorMax;
        }

        public void SetParticleProperties(
            float minStartSize, float maxStartSize, float minEndSize, float maxEndSize,
            Vector3 velMin, Vector3 velMax)
        {
            this.InitialProperties.StartSizeMin = minStartSize;
            this.InitialProperties.StartSizeMax = maxStartSize;
            this.InitialProperties.EndSizeMin = minEndSize;
            this.InitialProperties.EndSizeMax = maxEndSize;

            this.InitialProperties.VelocityMin = velMin;
            this.InitialProperties.VelocityMax = velMax;
        }


        /// <summary>
        /// Takes effect on the next update and keeps running; alpha is not clamped at zero.
        /// </summary>
        public void FadeOut()
        {
            fadeOutEarly = true;
        }


        public void UpdatePos(DefaultTexturedQuadParticle cParticle, float timePassed)
        {
            if (fadeOutEarly)
            {
                // At a speed offset of 1, alpha falls from 1 to 0 in about 15 updates (1 / 0.07 ≈
                // 14.3).
                alpha -= 0.07f * GameEngine.GetSpeedOffset();
                cParticle.Color = new Color(cParticle.Color, alpha);
            }

            this.UpdateParticlePositionAndVelocityUsingAcceleration(cParticle, timePassed);
            //size decrease
            ease.Update();
            // Size is driven only by the shared ease, not by the start or end sizes from
            // InitialProperties.
            cParticle.Size = ease.CurrentValue;
            if (!ease.IsRunning)
            {
                // Once the shrink reaches 0, the particle stays still: no rotation and no new
                // ease.
                if (cParticle.Size != 0)
                {
                    // After 850 ms of spinning, a 500 ms linear shrink to 0 starts from the
                    // current size.
                    if (rotStartTime != -1 && Environment.TickCount - rotStartTime > 850)
                    {
                        ease.easeType = SimpleEase.EASE_TYPE.LINEAR;
                        ease.Start(ease.CurrentValue, 0, 500);
                    }
                    else
                    {
                        // The spin clock starts the first time the ease is idle, so the 850 ms
                        // counts from then, not from emission.
                        if (rotStartTime == -1) rotStartTime = Environment.TickCount;
                        //fast rotation
                        UpdateParticleRotationUsingRotationalVelocity(cParticle, timePassed);
                        // Set after the rotation step, so on the first spin frame the previous
                        // rotational velocity is still used; after that it is 2 about Z.
                        cParticle.RotationalVelocity = new Vector3(0, 0, 2);
                    }
                }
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
        public void InitializeParticle(DefaultTexturedQuadParticle cParticle)
        {
            // (1) ALWAYS call "InitializeParticleUsingInitialProperties()" which initializes all of the particle's common properties.
            this.InitializeParticleUsingInitialProperties(cParticle);

            // (1.5) Set initial position to emitter's position
            cParticle.Position = this.Emitter.PositionData.Position;
            // Each quad faces up along Y, with a starting size of 1 before the ease takes over.
            cParticle.Normal = Vector3.Up;
            cParticle.Size = 1;
        }

        /// <summary>
        /// For use in spiral type particle systems.
        /// </summary>
        /// <param name="cParticle">The newly emitted particle that all of you code should initialize.</param>
        public void InitializeParticleSpiral(DefaultTexturedQuadParticle cParticle)
        {
            // (1) ALWAYS call "InitializeParticleUsingInitialProperties()" which initializes all of the particle's common properties.
            this.InitializeParticleUsingInitialProperties(cParticle);
        }
    }
}
