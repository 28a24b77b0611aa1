using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Helper;

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// Emits only when Explode sets a burst; each particle shows one of nine debris pieces cut from
    /// the texture.
    /// </summary>
    [Serializable]
    class ExplosionDebrisParticleSystem : DefaultTexturedQuadTextureCoordinatesParticleSystem
    {
        /// <summary>
        /// Range of the random factor applied to ExplosionParticleSize when sizing each particle's
        /// width.
        /// </summary>
        public float minSize = 0.25f;
        public float maxSize = 0.65f;

        /// <summary>
        /// Pixel rectangles of the nine debris pieces; they must lie inside the texture set on this
        /// system.
        /// </summary>
        Rectangle _debris1TextureCoordinates = new Rectangle(256, 256, 39, 44);
        Rectangle _debris2TextureCoordinates = new Rectangle(300, 261, 35, 33);
        Rectangle _debris3TextureCoordinates = new Rectangle(344, 263, 38, 30);
        Rectangle _debris4TextureCoordinates = new Rectangle(259, 302, 37, 35);
        Rectangle _debris5TextureCoordinates = new Rectangle(298, 299, 42, 41);
        Rectangle _debris6TextureCoordinates = new Rectangle(342, 306, 40, 32);
        Rectangle _debris7TextureCoordinates = new Rectangle(257, 345, 39, 36);
        Rectangle _debris8TextureCoordinates = new Rectangle(299, 349, 41, 25);
        Rectangle _debris9TextureCoordinates = new Rectangle(343, 342, 36, 40);


        public ExplosionDebrisParticleSystem(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Loads the texture and runs this system's preset.
        /// </summary>
        public override void AutoInitialize(GraphicsDevice cGraphicsDevice, Microsoft.Xna.Framework.Content.ContentManager cContentManager, SpriteBatch cSpriteBatch)
        {
            InitializeParticleSystem(cGraphicsDevice, cContentManager, 1000, "Particles\\explosionDebris");
            LoadEvents();
        }

        Color _explosionColor;



        // Current color of the system.
        public Color ExplosionColor
        {
            get { return _explosionColor; }
            set
            {
                _explosionColor = value;
            }
        }

        float _explosionParticleSize;

        // Size of the individual particles that make up the explosion.
        public float ExplosionParticleSize
        {
            get { return _explosionParticleSize; }
            set
            {
                _explosionParticleSize = value;
            }
        }

        int _explosionIntensity;

        // Intensity of the explosion.  I.e. - The number of particles that each explosion emits.  If this is changed after the particle system has been loaded, then it won't change any existing explosions.
        public int ExplosionIntensity
        {
            get { return _explosionIntensity; }
            set
            {
                _explosionIntensity = value;
            }
        }

        bool _fallFast;
        public bool FallFast
        {
            get { return _fallFast; }
            set { _fallFast = value; }
        }

        // This function is part of the Particle System foundation, and it is used to change how the graphics device renders particles.  This function is only called once in the Initialize() function.
        protected override void SetRenderState(RenderState renderState)
        {
            base.SetRenderState(renderState);

            // Culling is off so that the rotating quads stay visible from both sides;
            // ResetRenderState restores counter-clockwise culling afterwards.
            renderState.CullMode = CullMode.None;
        }

        public void SetSize(float min, float max)
        {
            minSize = min;
            maxSize = max;
        }

        // This function is part of the Particle System foundation, and it is used to change how the graphics device renders particles.  This function is only called once in the Initialize() function.
        protected override void ResetRenderState(RenderState renderState)
        {
            base.ResetRenderState(renderState);

            renderState.CullMode = CullMode.CullCounterClockwiseFace;
        }

        /// <summary>
        /// Events are cleared before being added, so calling this again doesn't duplicate them. It
        /// also resets colour, size and intensity to defaults, overwriting earlier settings.
        /// </summary>
        public void LoadEvents()
        {
            // Set the Particle Initialization Function.
            ParticleInitializationFunction = InitializeParticleExplosion;

            // Add all of the Particle Events.
            ParticleEvents.RemoveAllEvents();
            ParticleEvents.AddEveryTimeEvent(UpdatePos);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleRotationAndRotationalVelocityUsingRotationalAcceleration);
            // Execution order 100 runs this after the other events, which use the default order.
            ParticleEvents.AddEveryTimeEvent(UpdateParticleTransparencyWithQuickFadeInAndQuickFadeOut, 100);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleColorUsingLerp);
            ParticleEvents.AddEveryTimeEvent(UpdateParticleToFaceTheCamera);

            // Setup the Particle System and Emitter Data
            Emitter.PositionData.Position = new Vector3(0, 50, 0);
            Emitter.ParticlesPerSecond = 10000;
            // With automatic emission off, particles appear only through BurstParticles set in
            // Explode.
            Emitter.EmitParticlesAutomatically = false;
            ExplosionColor = new Color((byte)155, (byte)70, (byte)0);

            // Setup the explosion defaults
            ExplosionParticleSize = 0.5f;
            ExplosionIntensity = 10;
        }

        public void UpdatePos(DefaultTextureQuadTextureCoordinatesParticle cParticle, float timePassed)
        {
            UpdateParticlePositionAndVelocityUsingAcceleration(cParticle, timePassed);
            // Adds a fixed 0.15 per update, not scaled by timePassed, so the drift depends on how
            // often updates run; 60 updates move a particle 9 units.
            if (FallFast)
                cParticle.Position.Z += 0.15f;
        }

        public void SetupToAutoExplodeEveryInterval(float intervalInSeconds)
        {
            // Setup the Particle System to explode at the specified interval.
            ParticleSystemEvents.RemoveAllEventsInGroup(1);
            ParticleSystemEvents.LifetimeData.EndOfLifeOption = ParticleSystemLifetimeData.EndOfLifeOptions.Repeat;
            ParticleSystemEvents.LifetimeData.Lifetime = intervalInSeconds;
            // The timed event goes in group 1, the group cleared above, so calling this again
            // replaces the old timer instead of adding a second one.
            ParticleSystemEvents.AddTimedEvent(0.0f, UpdateParticleSystemToExplode, 0, 1);
        }


        // Called during ParticleSystem.InitializeParticle() to initialize any data for the particle.
        // Add an explosion effect to the particle at its position
        public void InitializeParticleExplosion(DefaultTextureQuadTextureCoordinatesParticle particle)
        {

            particle.Lifetime = RandomNumber.Between(1.2f, 1.7f);
            particle.Color = particle.StartColor = ExplosionColor;
            // Start and end colours match, so the colour lerp keeps the particle at ExplosionColor
            // for its whole life.
            particle.EndColor = ExplosionColor;
            particle.Position = Emitter.PositionData.Position;
            particle.RotationalVelocity = new Vector3(0, 0, RandomNumber.Between(-MathHelper.PiOver2, MathHelper.PiOver2));

            particle.EndSize = ExplosionParticleSize;
            particle.Velocity = DPSFHelper.RandomNormalizedVector();

            int spread;
            Vector3 target;
            // Some of the debris is aimed at a random point within 10 units of the camera on each
            // axis, so it flies toward the viewer; the rest keep a random direction.
            if(RandomNumber.Between(0,5) == 0)
            {
                spread = 10;
                target = new Vector3(CameraPosition.X + RandomNumber.Next(-spread, spread), CameraPosition.Y + RandomNumber.Next(-spread, spread), CameraPosition.Z + RandomNumber.Next(-spread, spread));
                particle.Velocity = target - particle.Position;
                particle.Velocity.Normalize();
            }
            
            // Both paths leave a unit vector here, so this factor alone sets the speed.
            particle.Velocity *= RandomNumber.Next(2, 8);

            // Defaults to the first piece, so a value outside the cases still gets a valid region.
            Rectangle debris_area = _debris1TextureCoordinates;

            switch (RandomNumber.Next(0, 9))
            {
                case 0:
                    debris_area = _debris1TextureCoordinates;
                    break;
                case 1:
                    debris_area = _debris2TextureCoordinates;
                    break;
                case 2:
                    debris_area = _debris3TextureCoordinates;
                    break;
                case 3:
                    debris_area = _debris4TextureCoordinates;
                    break;
                case 4:
                    debris_area = _debris5TextureCoordinates;
                    break;
                case 5:
                    debris_area = _debris6TextureCoordinates;
                    break;
                case 6:
                    debris_area = _debris7TextureCoordinates;
                    break;
                case 7:
                    debris_area = _debris8TextureCoordinates;
                    break;
                case 8:
                    debris_area = _debris9TextureCoordinates;
                    break;
            }

            particle.SetTextureCoordinates(debris_area, Texture.Width, Texture.Height);

            // Width and height start at the piece's pixel size so that ScaleToWidth keeps its
            // aspect ratio. Piece 1 (39 x 44) at size 0.5 and factor 0.4 ends 0.2 wide and about
            // 0.226 tall.
            particle.Width = debris_area.Width;
            particle.Height = debris_area.Height;
            particle.ScaleToWidth( ExplosionParticleSize * RandomNumber.Between(minSize, maxSize));

        }

        // The function which updates the when the ParticleSystem explodes.
        protected void UpdateParticleSystemToExplode(float elapsedTimeInSeconds)
        {
            Explode();
        }

        // Causes the particle system to emit a bunch of explosions right now.
        public void Explode()
        {
            // Particle count per explosion; 10 after LoadEvents.
            Emitter.BurstParticles = ExplosionIntensity;
        }

        // Changes the explosion color to a random color.
        public void ChangeExplosionColor()
        {
            ExplosionColor = DPSFHelper.RandomColor();
        }

        // Changes the explosion color to the specified color.
        public void ChangeExplosionColor(Color color)
        {
            ExplosionColor = color;
        }
    }
}
