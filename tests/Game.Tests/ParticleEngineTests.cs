using System;
using System.Collections;
using System.Reflection;
using DPSF;
using Microsoft.Xna.Framework;
using RhythmDestruction_Windows;
using RhythmDestruction_Windows.Source.Engine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The game's particle systems as ParticleEngine creates them (each through its AutoInitialize) and drives them:
    /// Update advances every live system and retires those left with no particle. The engine keeps its systems in
    /// private lists, read here to see which are live. Positions are far out, where the engine adds no light.
    /// </summary>
    [Collection("Game")]
    public class ParticleEngineTests : IDisposable
    {
        private static readonly Vector3 Far = new Vector3(100000, 0, 0);

        public ParticleEngineTests(GameFixture fixture)
        {
            fixture.Frames(1);
            ParticleEngine.Instance.Shutdown();
        }

        public void Dispose()
        {
            ParticleEngine.Instance.Shutdown();
        }

        private static IList Systems(string list)
        {
            return (IList)Private.Get(ParticleEngine.Instance, list);
        }

        private static int Particles(string list)
        {
            object system = Systems(list)[0];
            return (int)system.GetType().GetProperty("NumberOfActiveParticles").GetValue(system);
        }

        private static void Run(float seconds)
        {
            for (float t = 0; t < seconds; t += 1 / 30f)
                ParticleEngine.Instance.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 30.0)));
        }

        [Fact]
        public void TrailsSmokeAndFireEmitUntilStoppedThenAreRetired()
        {
            int trail = ParticleEngine.Instance.AddTrail(Color.Red);
            int smoke = ParticleEngine.Instance.Smoke(Far, 1, 1, -1);
            int fire = ParticleEngine.Instance.AddFire(0.5f, 0.6f, 1, 2, 3, 4);
            string[] lists = { "particleTrails", "smokePS", "firePS" };

            Run(0.5f);
            int[] early = Array.ConvertAll(lists, Particles);
            Run(0.3f);
            for (int i = 0; i < lists.Length; i++)
                Assert.True(Particles(lists[i]) > early[i] && early[i] > 5, lists[i] + " emits continuously");

            ParticleEngine.Instance.KillTrail(trail);
            ParticleEngine.Instance.DisableSmoke(smoke);
            ParticleEngine.Instance.KillFire(fire);
            Run(2f);
            foreach (string list in lists)
                Assert.Empty(Systems(list));
        }

        [Fact]
        public void BurstsEmitOnceAndAreRetiredWhenEmpty()
        {
            GameEngine.GRAPHICS_QUALITY quality = GameEngine.graphicsSettings;
            GameEngine.graphicsSettings = GameEngine.GRAPHICS_QUALITY.ULTRA;
            ParticleEngine.Instance.Shockwave(Far, Color.White, Color.White);
            ParticleEngine.Instance.PowerupShockwave(Far, Color.White, Color.White);
            ParticleEngine.Instance.Explosion(Far);
            ParticleEngine.Instance.HyperSectionParticleExplosion(Far);
            ParticleEngine.Instance.SparkExplosion(Far);
            GameEngine.graphicsSettings = quality;
            string[] lists = { "shockwaves", "powerupShockwave", "colorfulExplosions", "debris", "hyperSectionExplosion", "flyingSparks" };
            // The explosion: 150 on ULTRA quality, with 10 pieces of debris.
            int[] bursts = { 1, 1, 150, 10, 70, 15 };

            Run(1 / 30f);
            Assert.Equal(bursts, Array.ConvertAll(lists, Particles));
            Run(0.3f);
            Assert.Equal(bursts, Array.ConvertAll(lists, Particles));   // nothing emitted after the burst

            Run(9f);
            foreach (string list in lists)
                Assert.Empty(Systems(list));
        }
    
        /// <summary>
        /// The systems that bullets, rocket walls, powerups and beam cannons own, set up as those callers set them up
        /// (the internal classes are made by name): each emits continuously from its AutoInitialize on, at the rate
        /// its caller gives or, where the caller gives none, at its own.
        /// </summary>
        [Theory]
        [InlineData("BulletPS", 200f)]          // Bullet.AddParticles on ULTRA
        [InlineData("RocketTrailPS", 350f)]     // Wall, rocket
        [InlineData("PowerupCorePS", 0f)]       // TokenPowerup, PointsPowerup: no rate
        [InlineData("PowerupSparklePS", 0f)]
        [InlineData("ChargeParticleSystem", 0f)] // BeamCannon switches emission on, no rate
        public void OwnedSystemsEmitAtARate(string name, float rate)
        {
            Type type = typeof(Program).Assembly.GetType("DPSF.ParticleSystems." + name);
            DefaultPointSpriteParticleSystem system = (DefaultPointSpriteParticleSystem)Activator.CreateInstance(type, Program.game);
            system.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
            if (rate > 0)
                system.Emitter.ParticlesPerSecond = rate;
            system.Emitter.EmitParticlesAutomatically |= name == "ChargeParticleSystem";
            system.Emitter.PositionData.Position = Far;

            system.Update(1 / 30f);
            int first = system.NumberOfActiveParticles;
            for (int i = 0; i < 90; i++)
                system.Update(1 / 30f);
            // Three seconds on: still emitting, and more than one frame's worth alive.
            Assert.True(system.NumberOfActiveParticles > Math.Max(first, 1), name + ": " + first + " then " + system.NumberOfActiveParticles);
            system.Destroy();
        }
    }
}
