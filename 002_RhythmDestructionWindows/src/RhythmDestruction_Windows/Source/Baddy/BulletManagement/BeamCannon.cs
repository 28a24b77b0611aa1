/*
 * Drives a timed enemy weapon that charges, fires a flame or a beam along an aim angle, can sweep
 * that angle, and repeats on the music clock. Update reads the music position from RhythmEngine in
 * milliseconds and calls Init on the first frame past msToStartFire. It then cycles through
 * charge, fire and wait phases tracked by startChargeTimer, startFiring and firing. While firing,
 * a linear SimpleEase supplies the aim, and each frame that angle becomes fire velocities or beam
 * end points. Once turnOff latches, Update waits for the effect to fade and calls Shutdown.
 * BeamParticleSystem marches sprites along the beam in screen space and destroys the player on
 * contact.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using RhythmDestruction_Windows.Source.Map;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Rhythm;

namespace RhythmDestruction_Windows.Source.Baddy.BulletManagement
{
    /// <summary>
    /// Flame thrower or beam thing
    /// - should be able to rotate and aim
    /// </summary>
    public class BeamCannon : Wall
    {
        /// <summary>
        /// Flame emitter, created in Init only for BeamType.Fire and null otherwise.
        /// </summary>
        private DPSF.ParticleSystems.FireParticleSystem firePS;
        /// <summary>
        /// Screen-space beam, created in Init only for BeamType.Beam and null otherwise.
        /// </summary>
        private BeamParticleSystem beamPS;

        /// <summary>
        /// Charge particles, aimed through aimingAngle and moved to the muzzle every frame.
        /// </summary>
        private DPSF.ParticleSystems.ChargeParticleSystem chargePS;

        private DPSF.ParticleSystems.ChargingOrbPS chargeOrb;

        public enum BeamType
        {
            Fire,
            Beam
        }

        /// <summary>
        /// Music time in ms that must pass before Update calls Init and starts the first charge; at
        /// -1 this happens on the first on-screen, drawable frame.
        /// </summary>
        public float msToStartFire = -1;
        /// <summary>
        /// Burst length in ms; at -1 the stop check never passes, so a started burst never ends.
        /// </summary>
        public float msFireLengthTime = -1;
        /// <summary>
        /// Wait in ms after a burst before the next charge; -1 turns the cannon off after the first
        /// burst.
        /// </summary>
        public float msIntervalWaitTime = -1;
        /// <summary>
        /// Aim in degrees as configured; Init converts it and sets it to 0, and while firing it
        /// holds curAngleRad in degrees.
        /// </summary>
        public float angle = 0;
        public float beamLength = 1;
        public float beamWidth = 1;

        private float startingAngle = 0;
        /// <summary>
        /// Radian aim set in Init; sweep limits are measured from it, and a non-oscillating sweep
        /// jumps back to it.
        /// </summary>
        private float startingAngleRad;
        private float curAngleRad;

        /// <summary>
        /// Sweep timing, multiplied by 10000 for the ease duration; -1 turns sweeping off.
        /// </summary>
        public float angleChangeTimer = -1;
        /// <summary>
        /// Sweep step in degrees, converted in Init to angleChangeRad; its sign sets the first
        /// sweep direction.
        /// </summary>
        public float angleChangeSpeed = 0;
        /// <summary>
        /// Sweep limit in degrees from the starting aim; -1 makes the sweep unbounded.
        /// </summary>
        public float angleChangeTotalAmount = 0;
        private float angleChangeRad;
        /// <summary>
        /// At the sweep limit, true reverses direction and false returns the aim to its start.
        /// </summary>
        public bool oscillate = false;

        public BeamType beamType = BeamType.Fire;

        /// <summary>
        /// Linear ease that supplies curAngleRad while firing.
        /// </summary>
        public SimpleEase angleChange;

        private bool hasBeenInitted = false;

        /// <summary>
        /// Music ms when the current burst began.
        /// </summary>
        private int startFiring = 0;
        private bool firing = false;
        private float lastAngleChangeTime = 0;

        /// <summary>
        /// Latches: once true it stays true, because the setter only writes while the backing field
        /// is false.
        /// </summary>
        public bool turnOff
        {
            get { return _turnOff; }
            set
            {
                if (!_turnOff)
                {
                    _turnOff = value;
                }
            }
        }
        private bool _turnOff = false;

        /// <summary>
        /// Alpha of the charge warning, moved between 0 and 1 by Draw2D.
        /// </summary>
        private float beamChargeAlpha = 0;

        /// <summary>
        /// Amount of spread on the flame thrower
        /// - too big, it won't show
        /// </summary>
        public float spread = 0.15f;

        private bool showBeamCharge = false;

        /// <summary>
        /// Set by Shutdown; from then on Update returns at its first line.
        /// </summary>
        public bool destroyed = false;

        /// <summary>
        /// In ms. Init forces 2000 for beams; with the default 0, a flame fires on the frame after
        /// charging starts.
        /// </summary>
        public int chargeTimer = 0; // time to charge before fire

        /// <summary>
        /// Music ms when charging began; -1 whenever not charging, which the stop check depends on.
        /// </summary>
        private int startChargeTimer = -1;

        public float chargeIntensity = 0.0f;

        private bool fireOnce = false;

        /// <summary>
        /// Added to the aim in Init and also in Update's aim and drawing maths.
        /// </summary>
        public float angleOffset = 0;

        /// <summary>
        /// Update calls this the first time the music clock passes msToStartFire; it builds the
        /// effect for beamType plus the charge systems.
        /// </summary>
        public override void Init()
        {
            angleChange = new SimpleEase();
            angleChange.easeType = SimpleEase.EASE_TYPE.LINEAR;

            // fire vars
            float fireLength = beamLength * 0.1f;
            // Example: beamLength 40 and beamWidth 4 give fire length 4, width 0.8 and 550
            // particles per second.
            float fireWidthSize = beamWidth * 0.2f;

            float particlePerSec = 750.0f - (beamWidth * 50);
            // The rate drops 50 per unit of width and is floored at 100, which beamWidth 13
            // already reaches.
            particlePerSec = Math.Max(particlePerSec, 100);

            startingAngle = angle;
            // The input is negated and shifted by 90 degrees: angle 0 gives π/2 plus angleOffset,
            // angle 90 gives just angleOffset.
            startingAngleRad = curAngleRad = MathHelper.ToRadians(-angle + 90) + angleOffset;
            angleChangeRad = MathHelper.ToRadians(angleChangeSpeed); // even though it's getting rad, all the angles are still degs

            // angle is reset to 0 before the sweep begins.
            angle = 0;
            // Same start and end with zero duration pin the ease at the starting aim until a sweep
            // starts.
            angleChange.Start(startingAngleRad, startingAngleRad, 0);

            switch (beamType)
            {
                case BeamType.Fire:
                    firePS = new DPSF.ParticleSystems.FireParticleSystem(Program.game);
                    firePS.hasCollision = true;
                    firePS.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
                    firePS.SetFireProperties(
                          fireLength * 0.85f,    // Outer Radius
                          fireLength,             // Visible Distance
                          fireWidthSize,               // Inner Radius 
                          fireWidthSize * 2,       // Flame Speed X, min/max
                          fireWidthSize,               // Flame Speed Y, min/max
                          fireWidthSize * 2,       // Flame Speed Z, min/max
                          Vector3.Zero,     // Flame Gravity
                          Vector3.Zero         // Wind
                    );
                    firePS.SetAmountOfSmokeToRelease(0.35f);
                    firePS.Emitter.ParticlesPerSecond = particlePerSec;
                    break;
                case BeamType.Beam:
                    // Beams always charge for 2000 ms, replacing any configured chargeTimer.
                    chargeTimer = 2000;

                    beamPS = new BeamParticleSystem();
                    beamPS.length = fireLength;
                    beamPS.size = fireWidthSize;
                    break;
            }

            chargePS = new DPSF.ParticleSystems.ChargeParticleSystem(Program.game);
            chargePS.beamWidth = beamWidth;
            chargePS.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
            // Both charge systems start at the cannon's translation; Update moves chargePS every
            // frame after that.
            chargePS.Emitter.PositionData.Position = matrix.Translation;

            chargeOrb = new DPSF.ParticleSystems.ChargingOrbPS(Program.game);
            chargeOrb.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
            chargeOrb.Emitter.PositionData.Position = matrix.Translation;

            base.Init();
        }

        /// <summary>
        /// Destroys and nulls each system still present, so a second call skips them, then sets
        /// destroyed so Update stops.
        /// </summary>
        public void Shutdown()
        {
            if (chargePS != null)
            {
                chargePS.Destroy();
                chargePS = null;
            }

            if (chargeOrb != null)
            {
                chargeOrb.Destroy();
                chargeOrb = null;
            }
           
            if (firePS != null)
            {
                firePS.Destroy();
                firePS = null;
            }

            if (beamPS != null)
            {
                beamPS.Destroy();
                beamPS = null;
            }

            destroyed = true;
        }

        /// <summary>
        /// Does all the fire management
        /// </summary>
        public override void Update(bool onScreen)
        {
            if (destroyed)
                return;

            if (onScreen && draw)
            {
                // First pass: initialise and start charging at once, since startChargeTimer is set
                // to the current time.
                if (!hasBeenInitted && RhythmEngine.Instance.getMSecIn() > msToStartFire)
                {
                    hasBeenInitted = true;
                    Init();
                    startFiring = ((int)RhythmEngine.Instance.getMSecIn() - (int)msFireLengthTime - (int)msIntervalWaitTime);
                    startChargeTimer = (int)RhythmEngine.Instance.getMSecIn();
                }
                else if (hasBeenInitted && !turnOff)
                {
                    // turn off if it's been time
                    if (startChargeTimer == -1 && msFireLengthTime != -1 &&
                        (int)RhythmEngine.Instance.getMSecIn() - startFiring > msFireLengthTime)
                    {
                        // Ends a finite burst once it has run longer than msFireLengthTime.
                        // Example: fire 1000, wait 500 stops at 1000 ms and starts the next charge
                        // at 1500 ms.
                        firing = false;
                        
                        // start the charge timer
                        if (startChargeTimer == -1 && (int)RhythmEngine.Instance.getMSecIn() - startFiring >= msFireLengthTime + msIntervalWaitTime)
                        {
                            startChargeTimer = (int)RhythmEngine.Instance.getMSecIn();
                            // With msIntervalWaitTime -1 the wait limit is fire length minus 1,
                            // already passed, so the cannon latches off right after its first
                            // burst.
                            if (msIntervalWaitTime == -1)
                            {
                                firing = false;
                                turnOff = true;

                                if (beamPS != null)
                                    beamPS.isFiring = false;

                                if (firePS != null)
                                    firePS.Emitter.EmitParticlesAutomatically = false;
                            }
                        }

                        // Runs every frame of the wait, keeping emission off until charging
                        // resumes.
                        switch (beamType)
                        {
                            case BeamType.Fire:
                                firePS.Emitter.EmitParticlesAutomatically = false;
                                break;
                            case BeamType.Beam:
                                beamPS.isFiring = false;
                                break;
                        }
                    }

                    if (firing)
                    {
                        // it's firing, we need to update angle change if timer isn't -1
                        if (angleChangeTimer != -1 && angleChange.IsRunning)
                        {
                            // Example with oscillate, speed 5 and total 45: direction flips once
                            // the offset passes 40 degrees, and since the sign flips with
                            // angleChangeRad, the return pass turns at 40 degrees on the other
                            // side.
                            if (angleChangeTotalAmount != -1 &&
                                Math.Sign(angleChangeRad) * MathHelper.ToDegrees(curAngleRad - startingAngleRad) + Math.Abs(angleChangeSpeed) > angleChangeTotalAmount)
                            {
                                if (oscillate)
                                    angleChangeRad *= -1;
                                else
                                    curAngleRad = startingAngleRad;

                                angle = MathHelper.ToDegrees(curAngleRad);

                                // Restarting from the current aim with the same span and duration
                                // keeps the linear sweep rate unchanged after a turn.
                                float finalVal = curAngleRad + (angleChangeRad * 2000.0f);
                                angleChange.Start(curAngleRad, finalVal, angleChangeTimer * 10000.0f);
                            }
                        }

                        // normal update
                        angleChange.Update();

                        // The ease is advanced only while firing, so the aim holds still during
                        // charge and wait.
                        curAngleRad = angleChange.CurrentValue;
                        angle = MathHelper.ToDegrees(curAngleRad);
                    }

                    // Charge phase: after chargeTimer ms a burst starts; until then the warning
                    // and charge particles stay on.
                    if (!firing && startChargeTimer != -1)
                    {
                        if ((int)RhythmEngine.Instance.getMSecIn() - startChargeTimer >= chargeTimer)
                        {
                            showBeamCharge = false;
                            chargePS.Emitter.EmitParticlesAutomatically = false;
                            switch (beamType)
                            {
                                case BeamType.Fire:
                                    firePS.Emitter.EmitParticlesAutomatically = true;
                                    // Setting startChargeTimer back to -1 re-enables the stop
                                    // check, and startFiring times the new burst.
                                    startFiring = (int)RhythmEngine.Instance.getMSecIn();
                                    lastAngleChangeTime = startFiring + angleChangeTimer;
                                    startChargeTimer = -1;
                                    firing = true;

                                    // Each burst restarts the sweep from wherever the previous
                                    // burst left the aim.
                                    if (angleChangeTimer != -1)
                                    {
                                        float finalVal = curAngleRad + (angleChangeRad * 2000.0f); // fake val
                                        angleChange.Start(curAngleRad, finalVal, angleChangeTimer * 10000.0f); // 1 sec = 10 mil 
                                    }
                                    break;
                                case BeamType.Beam:
                                    // Same steps as the flame branch, but switches the beam on
                                    // instead of flame emission.
                                    beamPS.isFiring = true;
                                    startFiring = (int)RhythmEngine.Instance.getMSecIn();
                                    lastAngleChangeTime = startFiring + angleChangeTimer;
                                    startChargeTimer = -1;
                                    firing = true;

                                    if (angleChangeTimer != -1)
                                    {
                                        float finalVal = curAngleRad +(angleChangeRad * 2000.0f); // fake val
                                        angleChange.Start(curAngleRad, finalVal, angleChangeTimer * 10000.0f); // 1 sec = 10 mil 
                                    }
                                    break;
                            }
                        }
                        else if (!turnOff)
                        {
                            // Not yet charged: keep charge particles and the warning sprite on.
                            chargePS.Emitter.EmitParticlesAutomatically = true;
                            showBeamCharge = true;
                        }
                    }

                    // update target particle system
                    chargePS.aimingAngle = curAngleRad + angleOffset;

                    // vel1 and vel2 bound the flame velocities: spread radians either side of the
                    // aim, scaled by beamLength, the upper bound raised 0.25 on Y. Spread 0.15 is
                    // about 8.6 degrees each way.
                    Vector3 vel1 = new Vector3((float)Math.Cos(curAngleRad + angleOffset - spread) * beamLength, 0.0f, (float)Math.Sin(curAngleRad + angleOffset - spread) * beamLength);
                    Vector3 vel2 = new Vector3((float)Math.Cos(curAngleRad + angleOffset + spread) * beamLength,
                        0.25f, (float)Math.Sin(curAngleRad + angleOffset + spread) * beamLength); 
                    switch (beamType)
                    {
                        case BeamType.Fire:
                            firePS.SetFireVelocity(
                                 vel1,
                                 vel2
                            );
                            break;
                        case BeamType.Beam:
                            // The beam ends at 65 percent of beamLength along the aim.
                            Vector3 middleVel = new Vector3((float)Math.Cos(curAngleRad + angleOffset) * beamLength * 0.65f,
                                            0.0f,
                                            (float)Math.Sin(curAngleRad + angleOffset) * beamLength * 0.65f);
                            // Rotating Vector3.Zero leaves it at zero, so the beam starts at the
                            // cannon's translation.
                            beamPS.startingPosition = Vector3.Transform(Vector3.Zero, Matrix.CreateRotationY(-curAngleRad + angleOffset)) + matrix.Translation;
                            beamPS.destinationPos = beamPS.startingPosition + middleVel;
                            break;
                    }
                   
                }
            }

            // Runs whether or not the cannon is on screen, so particles keep updating and the
            // turn-off wait can finish.
            if (hasBeenInitted)
            {
                // After turnOff, waits until the beam has shrunk to zero or the flame has no live
                // particles, then shuts down and returns before base.Update.
                if (turnOff)
                {
                    if (beamPS != null)
                    {
                        beamPS.isFiring = false;
                        if (beamPS.curSize <= 0.0f)
                        {
                            Shutdown();
                            return;
                        }
                    }
                    if (firePS != null)
                    {
                        firePS.Emitter.EmitParticlesAutomatically = false;
                        if (firePS.ActiveParticles.Count == 0)
                        {
                            Shutdown();
                            return;
                        }
                    }
                }

                // draw the particles
                switch (beamType)
                {
                    case BeamType.Fire:
                        firePS.Emitter.PositionData.Position = Vector3.Transform(Vector3.Zero, Matrix.CreateTranslation(-0.8f, 0,0) * Matrix.CreateRotationY(-curAngleRad + angleOffset)) + matrix.Translation; // move back to edge of circle
                        firePS.Update((float)GameEngine.gameTime.ElapsedGameTime.TotalSeconds);
                        firePS.SetWorldViewProjectionMatrices(Matrix.Identity, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
                        // The shared SpriteBatch is ended for the 3D particle draw and reopened
                        // Deferred with NonPremultiplied blending for the sprites drawn after it.
                        Program.game.SpriteBatch.End();
                        firePS.Draw();
                        Program.game.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                        break;
                    case BeamType.Beam:
                        beamPS.Update();
                        beamPS.Draw();
                        break;
                }

                // DRAW 2D
                Draw2D();

                // Places the charge emitter 0.8 units back from the centre along the aim, inside
                // the cannon's world transform.
                chargePS.Emitter.PositionData.Position = Vector3.Transform(Vector3.Zero, Matrix.CreateTranslation(-0.8f, 0, 0) * Matrix.CreateRotationY(-curAngleRad + angleOffset) * matrix);
                chargePS.Update((float)GameEngine.gameTime.ElapsedGameTime.TotalSeconds);
                chargePS.SetWorldViewProjectionMatrices(Matrix.Identity, Engine3D.Instance.GetCamera().ViewMatrix, Engine3D.Instance.Projection);
                chargePS.Draw();
            }

            base.Update(onScreen);
        }

        /// <summary>
        /// Draws the charge warning
        /// </summary>
        public void Draw2D()
        {
            if (showBeamCharge)
            {
                // Alpha moves 0.05 per call scaled by GetSpeedOffset; at offset 1 a full fade
                // takes 20 calls.
                beamChargeAlpha += 0.05f * GameEngine.GetSpeedOffset();
                beamChargeAlpha = Math.Min(1, beamChargeAlpha);
            }
            else
            {
                beamChargeAlpha -= 0.05f * GameEngine.GetSpeedOffset();
                beamChargeAlpha = Math.Max(0, beamChargeAlpha);
            }

            if (beamChargeAlpha > 0)
            {
                // Projects the cannon's position to screen space; both warning sprites are drawn
                // there.
                Vector2 labelPos = Engine3D.Instance.Point3DToScreen2D(
                    Vector3.Transform(Vector3.Zero, Matrix.CreateRotationY(curAngleRad + angleOffset) * matrix));


                // The warning turns with the aim, and its Y scale follows alpha, so it opens out
                // as it fades in.
                MediaManager.Instance.ContentList[BulletManager.beamCharge].spriteContainer.Draw(Program.game.SpriteBatch,
                    labelPos,
                    new Color(Color.White, beamChargeAlpha),
                    curAngleRad + angleOffset,
                    new Vector2(256, 256),
                    new Vector2(1, beamChargeAlpha));

                // draw on additive
                Program.game.SpriteBatch.End();
                Program.game.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
                // The ring turns 0.1 degree per music ms, a full turn every 3600 ms, and its scale
                // pulses between 1.0 and 1.2 about every 628 ms.
                MediaManager.Instance.ContentList[BulletManager.chargeCircle].spriteContainer.Draw(Program.game.SpriteBatch,
                   labelPos,
                   new Color(Color.White, beamChargeAlpha),
                   MathHelper.ToRadians((float)RhythmEngine.Instance.getMSecIn() * 0.1f % 360),
                   new Vector2(64, 64),
                   1.1f + ((float)Math.Sin(RhythmEngine.Instance.getMSecIn() * 0.01f) * 0.1f));

                // Back to the Deferred, NonPremultiplied batch the caller expects.
                Program.game.SpriteBatch.End();
                Program.game.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            }
        }
    }

   /// <summary>
   /// Draws a beam as a chain of screen-space sprites between two world points, grows or shrinks
   /// its width with isFiring, and destroys the player on contact.
   /// </summary>
   internal class BeamParticleSystem
    {
        /// <summary>
        /// Taken from a static counter, so each instance created gets a different number.
        /// </summary>
        public int ID = 0;

        static private int UNIQUE_ID = 0;

        public Vector3 destinationPos;
        public Vector3 startingPosition;

        /// <summary>
        /// 300 screen positions reused each frame; only the first numToDraw hold current points.
        /// </summary>
        public List<Vector2> positions = new List<Vector2>();
        private List<float> rots = new List<float>();
        private int numToDraw = 0;
        public Vector3 lastPos;

        public float length = 1;
        public float size = 1;
        /// <summary>
        /// Width scale growing toward size while firing and shrinking to 0 otherwise; BeamCannon
        /// waits for it to reach 0 before Shutdown.
        /// </summary>
        public float curSize = 0;

        /// <summary>
        /// Animation Vars
        /// </summary>
        public bool isFiring = false;

        public BeamParticleSystem()
        {
            ID = UNIQUE_ID++;

            // A fixed 300 points at 0.25 units apart caps the drawn beam at 75 units.
            for (int i = 0; i < 300; i++)
                positions.Add(Vector2.Zero);

            // generate rotations
            for (int i = 0; i < 300; i++)
                rots.Add(MathHelper.ToRadians(Helper.Helper.RandomBetween(0, 359)));
        }

        /// <summary>
        /// With both lists empty, later Update and Draw calls loop over nothing.
        /// </summary>
        public void Destroy()
        {
            positions.Clear();
            rots.Clear();
        }


        public void Update()
        {
            lastPos = startingPosition;
            numToDraw = 0;

            if (isFiring)
            {
                if (curSize < size)
                {
                    // Grows 0.05 per call scaled by speed, so it can pass size by up to one step.
                    curSize += (GameEngine.GetSpeedOffset() * 0.05f);
                }
            }
            else
            {
                // Can drop below zero for one call before being clamped; BeamCannon's <= 0 test
                // covers that.
                if (curSize > 0)
                    curSize -= (GameEngine.GetSpeedOffset() * 0.05f);
                else
                    curSize = 0;
            }

            if (curSize > 0)
            {
                numToDraw = positions.Count;
                for (int i = 0; i < positions.Count; i++)
                {
                    // Stops within 0.3 of the end. Example: an end 13 units away gives 51 points.
                    if (Vector3.Distance(lastPos, destinationPos) < 0.3f)
                    {
                        numToDraw = i;
                        break;
                    }

                    Vector3 diff = destinationPos - lastPos;
                    // The distance check above keeps diff at least 0.3 long, so Normalize never
                    // gets a zero vector.
                    diff.Normalize();
                    Vector3 point3D = lastPos + (diff * 0.25f);
                    positions[i] = Engine3D.Instance.Point3DToScreen2D(point3D);

                    lastPos = point3D;
                }

                // check for collision
                Vector2 playerPos = Engine3D.Instance.Point3DToScreen2D(GameEngine.Instance.GetPlayer().shipWorldPos);
                // Tests every fifth point, in screen pixels, against a radius of 15 times curSize;
                // curSize 0.4 gives 6 pixels.
                for (int i = 0; i < numToDraw; i += 5)
                {
                    if (Vector2.Distance(playerPos, positions[i]) < 15.0f * curSize)
                    {
                        GameEngine.Instance.DestroyPlayer();
                        break;
                    }
                }
            }
        }

        public void Draw()
        {
            // set it to additive
            Program.game.SpriteBatch.End();
            Program.game.SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.Additive);

            for (int i = 0; i < numToDraw; i++)
            {
                ParticleEngine.Instance.specialParticle.Draw(Program.game.SpriteBatch,
                    positions[i],
                    Color.LightBlue,
                    rots[i],
                    new Vector2(32, 32),
                    curSize);

                // Random re-rolls of a point's rotation make the beam flicker.
                if (Helper.Helper.RandomBetween(0, 10) > 8)
                    rots[i] = MathHelper.ToRadians(Helper.Helper.RandomBetween(0, 359));
            }

            // Restores the Deferred, NonPremultiplied batch for later sprite drawing.
            Program.game.SpriteBatch.End();
            Program.game.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
        }
    }
}
