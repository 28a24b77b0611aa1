/*
 * Holds the game's live particle effects in lists by kind, plus short-lived point lights, behind
 * one shared instance. Spawn methods such as Explosion, Shockwave, AddTrail and AddFire build and
 * set up a DPSF particle system and add it to its list. For effects the caller must steer later,
 * they return the system's ID, which goes to the matching Update, Kill or Disable method to move
 * the emitter or stop it. Each frame Update advances the systems and destroys those with no
 * particles left, and Draw renders them with the camera's view and projection. Most explosion
 * spawns scale their particle count with GameEngine.graphicsSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DPSF;
using DPSF.ParticleSystems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.Baddy.BulletManagement;

namespace RhythmDestruction_Windows.Source.Engine
{
    public sealed class ParticleEngine
    {
        /// <summary>
        /// Draw renders this only while it is non-null; Update never advances it.
        /// </summary>
        private DPSF.ParticleSystems.GasFallParticleSystem exhaustFumes = null;
        
        /// <summary>
        /// Each list holds the live systems of one kind. Update advances them and destroys those
        /// that run out of particles, except lazerBeams, which stay until DisableLazer removes
        /// them. Draw renders every list each frame.
        /// </summary>
        List<RandomParticleSystem> colorfulExplosions = new List<RandomParticleSystem>();
        List<ExplosionFlyingSparksParticleSystem> flyingSparks = new List<ExplosionFlyingSparksParticleSystem>();
        List<LazerBeamPS> lazerBeams = new List<LazerBeamPS>();
        List<LazerBeamSpherePS> lazerBeamsSpheres = new List<LazerBeamSpherePS>();
        List<ShockwavePS> shockwaves = new List<ShockwavePS>();
        List<PowerupShockwave> powerupShockwave = new List<PowerupShockwave>();
        List<ExplosionDebrisParticleSystem> debris = new List<ExplosionDebrisParticleSystem>();
        List<SmokeParticleSystem> smokePS = new List<SmokeParticleSystem>();
        List<TrailPS> particleTrails = new List<TrailPS>();
        List<HyperGetPS> hyperSectionExplosion = new List<HyperGetPS>();
        List<FireParticleSystem> firePS = new List<FireParticleSystem>();
        /// <summary>
        /// Point lights spawned by explosions. Update grows each one, then shrinks it, and removes
        /// it from Engine3D once its range drops below zero. Initialize and Shutdown leave this
        /// list as it is.
        /// </summary>
        List<PointLight> lights = new List<PointLight>();

        /// <summary>
        /// Built once by the static constructor; Instance returns this object. The constructor is
        /// public, so other instances with their own lists can also be made.
        /// </summary>
        private static readonly ParticleEngine particleInstance;

        static ParticleEngine() { particleInstance = new ParticleEngine(); }
        public static ParticleEngine Instance { get { return particleInstance; } }
        public ParticleEngine() { }

        ~ParticleEngine() { }

        public void Initialize(Game1 game)
        {
            // Spawns one explosion and one shockwave at a point far outside the play area, then
            // drops both by replacing every effect list below. X is far above 99999, so Explosion
            // adds no point light and lights is untouched. The Shockwave call still triggers the
            // bloom flash when bloom exists.
            Explosion(new Vector3(10000000000000f, 10000000000f, 10000000000f));
            Shockwave(new Vector3(10000000000000f, 10000000000f, 10000000000f), Color.White, Color.White);
            colorfulExplosions = new List<RandomParticleSystem>();
            flyingSparks = new List<ExplosionFlyingSparksParticleSystem>();
            lazerBeams = new List<LazerBeamPS>();
            lazerBeamsSpheres = new List<LazerBeamSpherePS>();
            shockwaves = new List<ShockwavePS>();
            debris = new List<ExplosionDebrisParticleSystem>();
            smokePS = new List<SmokeParticleSystem>();
            particleTrails = new List<TrailPS>();
            hyperSectionExplosion = new List<HyperGetPS>();
            firePS = new List<FireParticleSystem>();
            powerupShockwave = new List<PowerupShockwave>();
        }

        /// <summary>
        /// Replaces every effect list with an empty one without calling Destroy on the systems in
        /// them; lights and exhaustFumes are left as they are.
        /// </summary>
        public void Shutdown()
        {
            colorfulExplosions = new List<RandomParticleSystem>();
            flyingSparks = new List<ExplosionFlyingSparksParticleSystem>();
            lazerBeams = new List<LazerBeamPS>();
            lazerBeamsSpheres = new List<LazerBeamSpherePS>();
            shockwaves = new List<ShockwavePS>();
            debris = new List<ExplosionDebrisParticleSystem>();
            smokePS = new List<SmokeParticleSystem>();
            particleTrails = new List<TrailPS>();
            hyperSectionExplosion = new List<HyperGetPS>();
            firePS = new List<FireParticleSystem>();
            powerupShockwave = new List<PowerupShockwave>();
        }

        public Sprite specialParticle;
        public Sprite sphereParticle;

        public void LoadContent()
        {
            // LoadImage returns an index into MediaManager's ContentList, and the sprite is taken
            // from that entry.
            sphereParticle = MediaManager.Instance.ContentList[MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Particles\\sphere", 1, 1, 1, 1f)].spriteContainer;
            specialParticle = MediaManager.Instance.ContentList[MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Particles\\sphere2", 1, 1, 1, 1f)].spriteContainer;
        }
        public void Update(GameTime gameTime)
        {
            // While Falloff is exactly 1 the range grows by 1 per pass. At 25 Falloff becomes 0.9,
            // and from then on the range shrinks by 0.35 per pass. Starting from 0 that is 25
            // passes up and 72 passes down (25 - 72 * 0.35 = -0.2), after which the light is
            // removed from Engine3D and from the list.
            for (int i = 0; i < lights.Count;i++ )
            {
                PointLight light = lights[i];
                light.Range += light.Falloff == 1 ? 1f : -0.35f;

                if (light.Range >= 25)
                {
                    light.Falloff = 0.9f;
                }
                else if (light.Range < 0)
                {
                    Engine3D.Instance.RemoveLight(ref light);
                    // Decrementing i after RemoveAt makes the next pass visit the element that
                    // moved into slot i. Every removal loop below uses the same step.
                    lights.RemoveAt(i--);
                }
            }

            for (int i = 0; i < smokePS.Count; i++)
            {
                smokePS[i].Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                // Fallback spot far from the play area. It is used when no bullet carries this
                // system's BulletID, for example after the bullet is gone.
                Vector3 newPos = new Vector3(99999,9999,9999);
                // Each smoke system scans the whole bullet list every frame and stops at the first
                // bullet with a matching ID.
                foreach (Bullet bullet in BulletManager.Instance.bullets)
                {
                    if (bullet.ID == smokePS[i].BulletID)
                    {
                        newPos = bullet.Position;
                        break;
                    }
                }
                // The emitter follows its bullet each frame, so the position given to Smoke holds
                // only until the first Update.
                smokePS[i].Emitter.PositionData.Position = newPos;
                // A system is destroyed only once its last particle has died, so smoke whose
                // emitter was stopped by DisableSmoke still plays out.
                if (smokePS[i].ActiveParticles.Count <= 0)
                {
                    smokePS[i].Destroy();
                    smokePS.RemoveAt(i--);
                }
            }

            // Trails are only advanced here; their emitters are moved by UpdateTrail and stopped
            // by KillTrail from outside.
            for (int i = 0; i < particleTrails.Count; i++)
            {
                particleTrails[i].Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                if (particleTrails[i].ActiveParticles.Count <= 0)
                {
                    particleTrails[i].Destroy();
                    particleTrails.RemoveAt(i--);
                }
            }

            // Fire systems follow the same pattern, steered by UpdateFire and KillFire.
            for (int i = 0; i < firePS.Count; i++)
            {
                firePS[i].Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                if (firePS[i].ActiveParticles.Count <= 0)
                {
                    firePS[i].Destroy();
                    firePS.RemoveAt(i--);
                }
            }

            for (int i = 0; i < colorfulExplosions.Count; i++)
            {
                colorfulExplosions[i].Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                if (colorfulExplosions[i].ActiveParticles.Count <= 0)
                {
                    colorfulExplosions[i].Destroy();
                    colorfulExplosions.RemoveAt(i--);
                }

            }

            for (int i = 0; i < hyperSectionExplosion.Count; i++)
            {
                hyperSectionExplosion[i].Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                if (hyperSectionExplosion[i].ActiveParticles.Count <= 0)
                {
                    hyperSectionExplosion[i].Destroy();
                    hyperSectionExplosion.RemoveAt(i--);
                }
            }

            for (int i = 0; i < shockwaves.Count; i++)
            {
                shockwaves[i].Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                if (shockwaves[i].ActiveParticles.Count <= 0)
                {
                    shockwaves[i].Destroy();
                    shockwaves.RemoveAt(i--);
                }
            }

            for (int i = 0; i < powerupShockwave.Count; i++)
            {
                powerupShockwave[i].Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                if (powerupShockwave[i].ActiveParticles.Count <= 0)
                {
                    powerupShockwave[i].Destroy();
                    powerupShockwave.RemoveAt(i--);
                }
            }

            for (int i = 0; i < flyingSparks.Count; i++)
            {
                flyingSparks[i].Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                if (flyingSparks[i].ActiveParticles.Count <= 0)
                {
                    flyingSparks[i].Destroy();
                    flyingSparks.RemoveAt(i--);
                }
            }

            // Laser beams take no elapsed time and have no removal check. They live until
            // DisableLazer takes them out of the list.
            for (int i = 0; i < lazerBeams.Count; i++)
            {
                lazerBeams[i].Update();
            }

            for (int i = 0; i < lazerBeamsSpheres.Count; i++)
            {
                // The emission rate is the distance from the player's ship to the sphere's
                // destination times 30, truncated. A distance of 10.5 gives 315 particles per
                // second, and a destination on the ship gives 0.
                lazerBeamsSpheres[i].Emitter.ParticlesPerSecond = (int)(Vector3.Distance(GameEngine.Instance.GetPlayer().shipWorldPos, lazerBeamsSpheres[i].destinationPos) * 30);
                lazerBeamsSpheres[i].Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                if (lazerBeamsSpheres[i].ActiveParticles.Count <= 0)
                {
                    lazerBeamsSpheres[i].Destroy();
                    lazerBeamsSpheres.RemoveAt(i--);
                }
            }

            for (int i = 0; i < debris.Count; i++)
            {
                debris[i].Update((float)gameTime.ElapsedGameTime.TotalSeconds);
                // The camera position is stored after Update, so each debris update works with the
                // camera position from the previous frame.
                debris[i].CameraPosition = Engine3D.Instance.GetCamera().Position;
                if (debris[i].ActiveParticles.Count <= 0)
                {
                    debris[i].Destroy();
                    debris.RemoveAt(i--);
                }
            }
        }

        /// <summary>
        /// Starts the fade of the first powerup ring with this ID. The ring stays in its list until
        /// Update finds no active particles. An unknown ID does nothing.
        /// </summary>
        public void DisablePowerupRing(int id)
        {
            for (int i = 0; i < powerupShockwave.Count; i++)
            {
                if (powerupShockwave[i].ID == id)
                {
                    powerupShockwave[i].FadeOut();
                    break;
                }
            }
        }
        /// <summary>
        /// Removes the first beam with this ID at once, so it is neither updated nor drawn again.
        /// An unknown ID is ignored.
        /// </summary>
        public void DisableLazer(int id)
        {
            for (int i = 0; i < lazerBeams.Count; i++)
            {
                if (lazerBeams[i].ID == id)
                {
                    lazerBeams.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Only turns off automatic emission on the first smoke system with this ID. Update removes
        /// that system after its last particle dies.
        /// </summary>
        public void DisableSmoke(int id)
        {
            for (int i = 0; i < smokePS.Count; i++)
            {
                if (smokePS[i].ID == id)
                {
                    smokePS[i].Emitter.EmitParticlesAutomatically = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Draw order is fixed: laser beams, then each particle list, then exhaustFumes, then the
        /// player's own particles last. Each DPSF system gets an identity world matrix plus the
        /// current camera view and Engine3D projection just before it draws, so particles appear at
        /// their stored world positions.
        /// </summary>
        public void Draw(GameTime gameTime)
        { 
            for (int i = 0; i < lazerBeams.Count; i++)
            {
                lazerBeams[i].Draw();
            }

            for (int i = 0; i < shockwaves.Count; i++)
            {
                shockwaves[i].SetWorldViewProjectionMatrices(Matrix.Identity, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
                shockwaves[i].Draw();
            }

            for (int i = 0; i < powerupShockwave.Count; i++)
            {
                powerupShockwave[i].SetWorldViewProjectionMatrices(Matrix.Identity, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
                powerupShockwave[i].Draw();
            }

            for (int i = 0; i < firePS.Count; i++)
            {
                firePS[i].SetWorldViewProjectionMatrices(Matrix.Identity, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
                firePS[i].Draw();
            }

            for (int i = 0; i < hyperSectionExplosion.Count; i++)
            {
                hyperSectionExplosion[i].SetWorldViewProjectionMatrices(Matrix.Identity, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
                hyperSectionExplosion[i].Draw();
            }

            for (int i = 0; i < particleTrails.Count; i++)
            {
                particleTrails[i].SetWorldViewProjectionMatrices(Matrix.Identity, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
                particleTrails[i].Draw();
            }

            for (int i = 0; i < lazerBeamsSpheres.Count; i++)
            {
                lazerBeamsSpheres[i].SetWorldViewProjectionMatrices(Matrix.Identity, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
                lazerBeamsSpheres[i].Draw();
            }

            for (int i = 0; i < smokePS.Count; i++)
            {
                smokePS[i].SetWorldViewProjectionMatrices(Matrix.Identity, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
                smokePS[i].Draw();
            }

            for (int i = 0; i < flyingSparks.Count; i++)
            {
                flyingSparks[i].SetWorldViewProjectionMatrices(Matrix.Identity, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
                flyingSparks[i].Draw();
            }

            for (int i = 0; i < colorfulExplosions.Count; i++)
            {
                colorfulExplosions[i].SetWorldViewProjectionMatrices(Matrix.Identity, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
                colorfulExplosions[i].Draw();
            }

            for (int i = 0; i < debris.Count; i++)
            {
                debris[i].SetWorldViewProjectionMatrices(Matrix.Identity, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
                debris[i].Draw();
            }

            if (exhaustFumes != null)
            {
                exhaustFumes.SetWorldViewProjectionMatrices(Matrix.Identity, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
                exhaustFumes.Draw();
            }
            GameEngine.Instance.GetPlayer().DrawPlayerParticles();
        }

        /// <summary>
        /// Creates a beam that starts at the ship's position at the moment of the call and returns
        /// its ID. The caller sets the far end with UpdateLazerDestination and ends the beam with
        /// DisableLazer.
        /// </summary>
        public int LazerBeam(Vector3 position)
        {
            LazerBeamPS lazer = new LazerBeamPS();
            lazer.startingPosition = GameEngine.Instance.GetPlayer().shipWorldPos;
            lazerBeams.Add(lazer);
            return lazer.ID;
        }

        public void UpdateLazerDestination(Vector3 position, int lazerID)
        {
            // FindIndex returns -1 when no beam has this ID, so a stale ID changes nothing.
            int index = lazerBeams.FindIndex(b => b.ID == lazerID);
            if (index >= 0)
            {
                lazerBeams[index].destinationPos = position;
            }
        }

        /// <summary>
        /// Stops automatic emission on every trail with this ID, because the loop has no break.
        /// Particles already emitted play out, and Update then destroys the system.
        /// </summary>
        public void KillTrail(int id)
        {
            for (int i = 0; i < particleTrails.Count; i++)
            {
                if (particleTrails[i].ID == id)
                {
                    particleTrails[i].Emitter.EmitParticlesAutomatically = false;
                }
            }
        }

        /// <summary>
        /// Moves the emitter of each trail with this ID. Calling it every frame with the owner's
        /// position makes the trail follow that owner.
        /// </summary>
        public void UpdateTrail(int id, Vector3 position)
        {
            for (int i = 0; i < particleTrails.Count; i++)
            {
                if (particleTrails[i].ID == id)
                {
                    particleTrails[i].Emitter.PositionData.Position = position;
                }
            }
        }

        /// <summary>
        /// Returns the new trail's ID for UpdateTrail and KillTrail.
        /// </summary>
        public int AddTrail(Color color)
        {
            TrailPS trail = new TrailPS(Program.game);
            trail.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
            trail.SetParticleColor(color);
            // Gives the system one live particle at creation, parked far away, so its
            // ActiveParticles count starts above zero when Update checks it for removal.
            trail.AddParticle();
            trail.ActiveParticles.First.Value.Position = new Vector3(9999,0,99999);         
            particleTrails.Add(trail);
            return trail.ID;
        }

        /// <summary>
        /// Moves the emitter of every fire system with this ID; like UpdateTrail, it is meant to be
        /// called as the owner moves.
        /// </summary>
        public void UpdateFire(int id, Vector3 position)
        {
            for (int i = 0; i < firePS.Count; i++)
            {
                if (firePS[i].ID == id)
                {
                    firePS[i].Emitter.PositionData.Position = position;
                }
            }
        }

        /// <summary>
        /// Stops emission on every fire system with this ID; Update destroys each one after its
        /// last particle dies.
        /// </summary>
        public void KillFire(int id)
        {
            for (int i = 0; i < firePS.Count; i++)
            {
                if (firePS[i].ID == id)
                {
                   firePS[i].Emitter.EmitParticlesAutomatically = false;
                }
            }
        }


        /// <summary>
        /// Builds a fire system with the given lifetime and size ranges, seeded like AddTrail with
        /// one far-away particle, and returns its ID for UpdateFire and KillFire.
        /// </summary>
        public int AddFire(float lifeMin, float lifeMax, float startSizeMin, float startSizeMax, float endSizeMin, float endSizeMax)
        {
            FireParticleSystem trail = new FireParticleSystem(Program.game);
            trail.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
            trail.SetFireProperties(lifeMin, lifeMax, startSizeMin, startSizeMax, endSizeMin, endSizeMax);
            trail.AddParticle();
            trail.ActiveParticles.First.Value.Position = new Vector3(9999, 0, 99999);
            firePS.Add(trail);
            return trail.ID;
        }
        /// <summary>
        /// The shorter overloads fill in defaults down the chain: cyan colors, light on, no extra
        /// particles, and the size pairs (1, 2) and (4, 8).
        /// </summary>
        public void Explosion(Vector3 Position)
        {
            Explosion(Position, Color.Cyan, Color.Cyan);
        }

        public void Explosion(Vector3 Position, Color startColor, Color endColor)
        {
            Explosion(Position, startColor, endColor, true, 0, true);
        }

        public void Explosion(Vector3 Position, Color startColor, Color endColor, bool lightEnabled)
        {
            Explosion(Position, startColor, endColor, lightEnabled, 0, true);
        }

        public void Explosion(Vector3 Position, Color startColor, Color endColor, bool lightEnabled, int customParticleNum)
        {
            Explosion(Position, startColor, endColor, lightEnabled, customParticleNum, true);
        }

        public void Explosion(Vector3 Position, Color startColor, Color endColor, bool lightEnabled, int customParticleNum, bool spawnDebris)
        {
            Explosion(Position, startColor, endColor, lightEnabled, customParticleNum, true, new Vector2(1f, 2f), new Vector2(4f, 8f));
        }


        /// <summary>
        /// Small red burst of 15 particles that live 0.2 to 0.5 seconds, with velocities that reach
        /// up to 8 upward but only 0 downward.
        /// </summary>
        public void BossSmallExplosion(Vector3 position)
        {
            float lifeMin = 0.2f;
            float lifeMax = 0.5f;
            float sizeMin = 3f;
            float sizeMax = 7f;
            int count = 15;
            Color startColor = Color.Red;
            Color endColor = Color.Red;

            // Reuses the first colorful explosion if any exists, and builds and initializes a new
            // one only when the list is empty. Only that new one is added at the end.
            RandomParticleSystem colorfulExplosion = colorfulExplosions.Count > 0? colorfulExplosions[0]:new RandomParticleSystem(Program.game);
            if (colorfulExplosions.Count == 0)
            {
                colorfulExplosion.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
            }
            // On a reused system these settings replace the earlier ones, so any burst it emits
            // from now on uses the boss settings.
            colorfulExplosion.SetParticleProperties(sizeMin, sizeMin, sizeMax, sizeMax, new Vector3(-6, 0, -6), new Vector3(6, 8, 6));
            colorfulExplosion.InitialProperties.LifetimeMin = lifeMin;
            colorfulExplosion.InitialProperties.LifetimeMax = lifeMax;
            colorfulExplosion.Emitter.PositionData.Position = position;
            colorfulExplosion.Emitter.BurstParticles = count;
            colorfulExplosion.SetParticleColors(startColor, startColor, endColor, endColor);

            if (colorfulExplosions.Count == 0)
            {
                colorfulExplosions.Add(colorfulExplosion);
            }
        }

        /// <summary>
        /// count is customParticleNum plus a bonus per quality level. With 20 extra particles at
        /// MEDIUM it is 110, and at ULTRA 170. A quality value outside the four cases adds nothing.
        /// </summary>
        public void Explosion(Vector3 Position, Color startColor, Color endColor, bool lightEnabled, int customParticleNum, bool spawnDebris, Vector2 minSize, Vector2 maxSize)
        {
            int count = customParticleNum;
            switch (GameEngine.graphicsSettings)
            {
                case GameEngine.GRAPHICS_QUALITY.LOW:
                    count += 50;
                    break;
                case GameEngine.GRAPHICS_QUALITY.MEDIUM:
                    count += 90;
                    break;
                case GameEngine.GRAPHICS_QUALITY.HIGH:
                    count += 100;
                    break;
                case GameEngine.GRAPHICS_QUALITY.ULTRA:
                    count += 150;
                    break;
            }

            // Each call makes its own system. Update removes it once all particles of its burst
            // have died.
            RandomParticleSystem colorfulExplosion = new RandomParticleSystem(Program.game);
            colorfulExplosion.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
            colorfulExplosion.SetParticleProperties(minSize.X, minSize.Y, maxSize.X, maxSize.Y, new Vector3(-5, -5, -5), new Vector3(5, 5, 5));
            colorfulExplosion.Emitter.PositionData.Position = Position;
            colorfulExplosion.Emitter.BurstParticles = count;
            colorfulExplosion.SetParticleColors(startColor, startColor, endColor, endColor);
            colorfulExplosions.Add(colorfulExplosion);

            // Debris spawns only when the quality setting is at least HIGH.
            if (spawnDebris && GameEngine.graphicsSettings >= GameEngine.GRAPHICS_QUALITY.HIGH)
            {
                // SetSize is called before AutoInitialize, the same order ExplodeWithDebris uses.
                ExplosionDebrisParticleSystem explosionDebris = new ExplosionDebrisParticleSystem(Program.game);
                explosionDebris.SetSize(0.35f,0.65f);
                explosionDebris.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
                explosionDebris.ChangeExplosionColor(Color.Black);
                explosionDebris.Emitter.PositionData.Position = Position;
                explosionDebris.FallFast = false;
                explosionDebris.Explode();
                debris.Add(explosionDebris);
            }

            // Positions with X of 99999 or more, like the far point used by Initialize, get no
            // light. The light starts at range 0 with Falloff 1, so Update grows it to 25 and then
            // fades it out in the explosion's start color.
            if (Position.X < 99999 && lightEnabled)
            {
                var newLight = new PointLight(new Vector4(Position, 1)) { Range = 0, Falloff = 1, Color = startColor.ToVector4() };
                lights.Add(newLight);
                Engine3D.Instance.AddLight(ref newLight, false);
            }
        }

        /// <summary>
        /// One ring particle; the returned ID lets DisablePowerupRing fade it later.
        /// </summary>
        public int PowerupShockwave(Vector3 Position, Color startColor, Color endColor)
        {
            PowerupShockwave shockWave = new PowerupShockwave(Program.game);
            shockWave.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
            shockWave.Emitter.PositionData.Position = Position;
            shockWave.Emitter.BurstParticles = 1; //How many to add
            shockWave.SetParticleColors(startColor, startColor, endColor, endColor);
            powerupShockwave.Add(shockWave);
            return shockWave.ID;
        }

        /// <summary>
        /// Also flashes the bloom blur when bloom is set up. No ID is returned, so the ring ends
        /// only when Update finds its particles gone.
        /// </summary>
        public void Shockwave(Vector3 Position, Color startColor, Color endColor)
        {
            if (Program.game.bloom != null)
            {
                Program.game.bloom.FlashBlur();
            }
            ShockwavePS shockWave = new ShockwavePS(Program.game);
            shockWave.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
            shockWave.Emitter.PositionData.Position = Position;
            // The ring falls fast while an asteroid field is active.
            shockWave.FallFast = RhythmEngine.Instance.GetIsAsteroidFieldActive() ? true : false;
            shockWave.Emitter.BurstParticles = 1; //How many to add
            shockWave.SetParticleColors(startColor, startColor, endColor, endColor);
            shockwaves.Add(shockWave);
        }

        public void SparkExplosion(Vector3 Position)
        {
            // Reuses the first sparks system if one exists and runs AutoInitialize on it again.
            // Only a new system is added, so this method never puts more than one system into
            // flyingSparks.
            ExplosionFlyingSparksParticleSystem fSparks = flyingSparks.Count > 0 ? flyingSparks[0] : new ExplosionFlyingSparksParticleSystem(Program.game);
            fSparks.ExplosionVelocity = new Vector2(15, 40);
            fSparks.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
            fSparks.Emitter.PositionData.Position = Position;
            fSparks.Emitter.BurstParticles = 15;
            if (flyingSparks.Count == 0)
            {
                flyingSparks.Add(fSparks);
            }
        }

        /// <summary>
        /// A new system on every call with a burst of 70 particles, whatever the quality setting.
        /// </summary>
        public void HyperSectionParticleExplosion(Vector3 Position)
        {
            HyperGetPS hyperSection = new HyperGetPS(Program.game);
            hyperSection.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
            hyperSection.Emitter.PositionData.Position = Position;
            hyperSection.Emitter.BurstParticles = 70;
            hyperSectionExplosion.Add(hyperSection);
        }

        public void SmallSparkExplosion(Vector3 Position)
        {
        }

        /// <summary>
        /// newPos ends up equal to Position. count is 10 plus 40, 50, 60 or 70 by quality, giving
        /// 50 at LOW and 80 at ULTRA.
        /// </summary>
        public void ExplodeWithDebris(Vector3 Position, Color color)
        {
            Vector3 newPos = new Vector3();
            newPos.X = 0;
            newPos.Y = 0;
            newPos.Z = 0;
            newPos += Position;
            int count = 10;
            switch (GameEngine.graphicsSettings)
            {
                case GameEngine.GRAPHICS_QUALITY.LOW:
                    count += 40;
                    break;
                case GameEngine.GRAPHICS_QUALITY.MEDIUM:
                    count += 50;
                    break;
                case GameEngine.GRAPHICS_QUALITY.HIGH:
                    count += 60;
                    break;
                case GameEngine.GRAPHICS_QUALITY.ULTRA:
                    count += 70;
                    break;
            }

            // Same quality threshold as in Explosion. This debris is larger, 0.75 to 1.25 against
            // 0.35 to 0.65.
            if (GameEngine.graphicsSettings >= GameEngine.GRAPHICS_QUALITY.HIGH)
            {
                ExplosionDebrisParticleSystem explosionDebris = new ExplosionDebrisParticleSystem(Program.game);
                explosionDebris.SetSize(0.75f, 1.25f);
                explosionDebris.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
                explosionDebris.Emitter.PositionData.Position = newPos;
                explosionDebris.Explode();
                debris.Add(explosionDebris);
            }

            RandomParticleSystem colorfulExplosion = new RandomParticleSystem(Program.game);
            colorfulExplosion.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
            colorfulExplosion.Emitter.PositionData.Position = newPos;
            colorfulExplosion.Emitter.BurstParticles = count;
            float lifeMin = 2f;
            float lifeMax = 3f;
            float sizeMin = 6f;
            float sizeMax = 9f;
            colorfulExplosion.SetParticleProperties(lifeMin, lifeMax, sizeMin, sizeMax, new Vector3(-3, -3, -3), new Vector3(3, 3, 3));
            // The burst always runs from cyan to dark blue; the color argument only tints the
            // light below.
            colorfulExplosion.SetParticleColors(Color.Cyan, Color.Cyan, Color.DarkBlue, Color.DarkBlue);
            colorfulExplosions.Add(colorfulExplosion);

            // Same far-point rule as Explosion. There is no light switch here, so every nearer
            // position gets a light.
            if (newPos.X < 99999)
            {
                var newLight = new PointLight(new Vector4(newPos, 1)) { Range = 0, Falloff = 1f, Color = color.ToVector4() };
                lights.Add(newLight);
                Engine3D.Instance.AddLight(ref newLight);
            }
        }

        /// <summary>
        /// Both shorter overloads use particleAmount 1, and this one also turns the light on.
        /// </summary>
        public void WallExplosion(Vector3 Position)
        {
            WallExplosion(Position, true, 1);
        }
        public void WallExplosion(Vector3 Position, bool lightEnabled)
        {
            WallExplosion(Position, lightEnabled, 1);
        }
        /// <summary>
        /// count depends only on quality (50 to 80) and is scaled by particleAmount, then
        /// truncated. At HIGH with 0.5 the burst is 35; with 0.33 it is 23 (70 * 0.33 = 23.1). An
        /// amount of 0 gives a burst of 0.
        /// </summary>
        public void WallExplosion(Vector3 Position, bool lightEnabled, float particleAmount)
        {
            Vector3 newPos = new Vector3();
            newPos.X = 0;
            newPos.Y = 0;
            newPos.Z = 0;
            newPos += Position;
            int count = 0;
            switch (GameEngine.graphicsSettings)
            {
                case GameEngine.GRAPHICS_QUALITY.LOW:
                    count += 50;
                    break;
                case GameEngine.GRAPHICS_QUALITY.MEDIUM:
                    count += 60;
                    break;
                case GameEngine.GRAPHICS_QUALITY.HIGH:
                    count += 70;
                    break;
                case GameEngine.GRAPHICS_QUALITY.ULTRA:
                    count += 80;
                    break;
            }

            RandomParticleSystem colorfulExplosion = new RandomParticleSystem(Program.game);
            colorfulExplosion.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
            colorfulExplosion.Emitter.PositionData.Position = newPos;
            colorfulExplosion.Emitter.BurstParticles = (int)(count * particleAmount);
            float lifeMin = 2f;
            float lifeMax = 3f;
            float sizeMin = 6f;
            float sizeMax = 9f;
            colorfulExplosion.SetParticleProperties(lifeMin, lifeMax, sizeMin, sizeMax, new Vector3(-3, -3, -3), new Vector3(3, 3, 3));
            colorfulExplosion.SetParticleColors(Color.Cyan,Color.Cyan,Color.DarkBlue,Color.DarkBlue);
            colorfulExplosions.Add(colorfulExplosion);

            // Same far-point rule as Explosion; the light is always cyan, like the burst's start
            // color.
            if (newPos.X < 99999 && lightEnabled)
            {
                var newLight = new PointLight(new Vector4(newPos,1)){ Range = 0, Falloff = 1f, Color = Color.Cyan.ToVector4() };
                lights.Add(newLight);
                Engine3D.Instance.AddLight(ref newLight);
            }
        }
        /// <summary>
        /// Quality sets 25 to 50 particles. No sizes or colors are set, so the system keeps its own
        /// defaults, and no light is spawned.
        /// </summary>
        public void MiniExplosion(Vector3 Position)
        {
            Vector3 newPos = new Vector3();
            newPos.X = 0;
            newPos.Y = 0;
            newPos.Z = 0;
            newPos += Position;
            int count = 0;
            switch (GameEngine.graphicsSettings)
            {
                case GameEngine.GRAPHICS_QUALITY.LOW:
                    count += 25;
                    break;
                case GameEngine.GRAPHICS_QUALITY.MEDIUM:
                    count += 30;
                    break;
                case GameEngine.GRAPHICS_QUALITY.HIGH:
                    count += 40;
                    break;
                case GameEngine.GRAPHICS_QUALITY.ULTRA:
                    count += 50;
                    break;
            }

            RandomParticleSystem smallExplosion = new RandomParticleSystem(Program.game);
            smallExplosion.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
            smallExplosion.Emitter.PositionData.Position = newPos;
            // As in Shockwave, the particles fall fast while an asteroid field is active.
            smallExplosion.FallFast = RhythmEngine.Instance.GetIsAsteroidFieldActive() ? true : false;
            smallExplosion.Emitter.BurstParticles = count;
            colorfulExplosions.Add(smallExplosion);
        }

        /// <summary>
        /// bulletID ties the system to a bullet, and Update moves the emitter onto that bullet
        /// every frame. newPos equals Position, since its Z also starts at 0. The returned ID is
        /// for DisableSmoke.
        /// </summary>
        public int Smoke(Vector3 Position, float Width, float Height, int bulletID)
        {
            Vector3 newPos = new Vector3();
            newPos.X = 0;
            newPos.Y = 0;
            newPos += Position;

            SmokeParticleSystem DoodadEmitter = new SmokeParticleSystem(Program.game);
            // BulletID is set before AutoInitialize and is read each frame by the bullet lookup in
            // Update.
            DoodadEmitter.BulletID = bulletID;
            DoodadEmitter.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
            DoodadEmitter.Emitter.PositionData.Position = newPos;
            smokePS.Add(DoodadEmitter);
            return DoodadEmitter.ID;
        }

        public void Exaust(Vector2 Position, float Width, float Height)
        {
            Vector2 exaustpos = new Vector2();
            exaustpos.X = Width / 2;
            exaustpos.Y = Height / 2;
            exaustpos += Position;
           
        }

        public void FireDirectional(Vector2 Position, Vector2 Direction, float minLife, float maxLife)
        {
        }
    }
}
