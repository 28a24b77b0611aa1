/*
 * Scripts two boss fights as timed state machines keyed to the millisecond value from
 * RhythmEngine.Instance.getMSecIn(). Both methods read and advance the same state field, and each
 * state waits for a time threshold before it starts new position or rotation eases, fires beam
 * cannons or redirects bullets. Movement is driven by replacing the shared easePos and easeRot
 * values and, in a few states, by nudging bossRef.matrix directly. Each state advances at most one
 * step per call, so a large jump in the clock is worked through over several calls rather than
 * skipping states. Near the end of each fight, the destroyed flag picks between an exit move and
 * an explosion that hides the boss.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Map;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.Player;
using RhythmDestruction_Windows.Source.Baddy.BulletManagement;

namespace RhythmDestruction_Windows.Source.Baddy
{
    #region BossManager class
    public partial class BossManager
    {
        /// <summary>
        /// Advances the first boss script by at most one state per call. Every case checks the
        /// current time against a fixed threshold, so the method must be called every update for
        /// the timings to hold. Once state passes the last case, the switch matches nothing and the
        /// boss is left as the final ease put it.
        /// </summary>
        private void UpdateSupremacyBoss()
        {
            // Case order and thresholds rise together, so the states run in sequence. For example,
            // state 2 cannot begin its move before state 1 has seen a time past 114500.
            switch (state)
            {
                case 0:
                    {
                        // The flag is cleared before the notes are touched, so notes 29 to 32 are
                        // hidden and placed only once, on the first call. Each is placed 7 units
                        // along +Z from the boss translation at that moment.
                        if (setupBallPositions)
                        {
                            setupBallPositions = false;

                            RhythmEngine.Instance.SongNotes.getNotes(29).hiddenNote = true;
                            RhythmEngine.Instance.SongNotes.getNotes(29).Position = bossRef.matrix.Translation + new Vector3(0, 0, 7);
                            RhythmEngine.Instance.SongNotes.getNotes(30).hiddenNote = true;
                            RhythmEngine.Instance.SongNotes.getNotes(30).Position = bossRef.matrix.Translation + new Vector3(0, 0, 7);
                            RhythmEngine.Instance.SongNotes.getNotes(31).hiddenNote = true;
                            RhythmEngine.Instance.SongNotes.getNotes(31).Position = bossRef.matrix.Translation + new Vector3(0, 0, 7);
                            RhythmEngine.Instance.SongNotes.getNotes(32).hiddenNote = true;
                            RhythmEngine.Instance.SongNotes.getNotes(32).Position = bossRef.matrix.Translation + new Vector3(0, 0, 7);
                        }

                        // Past 109905 the ball rotation grows by 0.02 times the speed offset on
                        // every call. With an offset of 1, that is 0.02 per update. The
                        // ballExploded assignment only flips the flag the first time.
                        if (RhythmEngine.Instance.getMSecIn() > 109905)
                        {
                            if (!ballExploded)
                            {
                                ballExploded = true;
                            }
                            ballRotater += (0.02f * GameEngine.GetSpeedOffset());
                        }

                        // At 112000 both extra model lists are emptied in the same step. The boss
                        // then eases toward X = -9 while keeping its current Z, so only its
                        // sideways position changes.
                        if (RhythmEngine.Instance.getMSecIn() > 112000)
                        {
                            extraModels.Clear();
                            extraModelsMat.Clear();
                            easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(-9, 0, bossRef.matrix.Translation.Z), 2500, 2500, 2500, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                        break;
                    }
                case 1:
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 114500)
                        {
                            // Each sideways move starts from the current translation, not the
                            // previous target. The trip from -9 to 9 therefore begins wherever the
                            // earlier ease has left the boss.
                            easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(9, 0, bossRef.matrix.Translation.Z), 5000, 5000, 5000, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                        break;
                    }
                case 2:
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 119500)
                        {
                            easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(-9, 0, bossRef.matrix.Translation.Z), 3500, 3500, 3500, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                        break;
                    }
                case 3:
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 123000)
                        {
                            // Configures a single straight beam whose firing start equals this
                            // state's threshold, 123000. That makes it begin firing on the same
                            // clock the state machine reads.
                            BeamCannon t = new BeamCannon();
                            t.chargeTimer = 1800;
                            t.msToStartFire = 123000;
                            t.msFireLengthTime = 1600;
                            t.msIntervalWaitTime = -1;
                            // The boss yaw is in radians and is negated before conversion to
                            // degrees. A yaw of 0 gives an angle of 0, and a yaw of 90 degrees
                            // (about 1.571 rad) gives -90.
                            t.angle = MathHelper.ToDegrees(-bossRef.rot.Y);
                            t.beamLength = 50;
                            t.beamWidth = 8;
                            // The three angle-change fields are -1, oscillate is false and spread
                            // is 0. This beam is therefore set up exactly like the one in state 9
                            // apart from its timing.
                            t.angleChangeTimer = -1;
                            t.angleChangeSpeed = -1;
                            t.angleChangeTotalAmount = -1;
                            t.oscillate = false;
                            t.beamType = BeamCannon.BeamType.Beam;
                            t.spread = 0;
                            AddBeamCannon(t, -1);
                            // The beam position offset is applied right after the cannon is added.
                            // The same offset is used by the second beam in state 9.
                            SetBeamPos(new Vector3(0, 0.15f, 0.5f));

                            // While the beam is set up, the boss starts turning its yaw toward 80
                            // degrees. State 4 later eases it back to 0 from wherever that turn
                            // has reached.
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0, MathHelper.ToRadians(80), 0), 1300, 1300, 1300, SimpleEase.EASE_TYPE.SINE);

                            state++;
                        }
                        break;
                    }
                case 4:
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 124800)
                        {
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0, MathHelper.ToRadians(0), 0), 2500, 2500, 2500, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                        break;
                    }
                case 5:
                    {
                        // This state does nothing but wait. It holds the script until 126500 so
                        // the side-to-side shake in state 6 cannot begin early.
                        if (RhythmEngine.Instance.getMSecIn() > 126500)
                        {
                            state++;
                        }
                        break;
                    }
                case 6:
                    {
                        // Between 127500 and 128500 the boss is shaken along X by sin(fluff) times
                        // 0.09 on each call. With fluff at 0.5 the step is about 0.479 × 0.09 ≈
                        // 0.043. fluff is never reset here, so later shakes continue from where
                        // this one stopped.
                        if (RhythmEngine.Instance.getMSecIn() > 127500)
                        {
                            bossRef.matrix.Translation += new Vector3((float)System.Math.Sin(fluff) * 0.09f, 0, 0);
                            // fluff rises by 0.5 times the speed offset per call. At an offset of
                            // 1, one full sine cycle (about 6.28) takes roughly 13 calls.
                            fluff += 0.5f * GameEngine.GetSpeedOffset();
                        }
                        if (RhythmEngine.Instance.getMSecIn() > 128500)
                        {
                            // The target is taken from the shaken position. The Z target is 21
                            // beyond the current Z, while X is set to -9.
                            easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(-9, 0, bossRef.matrix.Translation.Z + 21), 1000, 1000, 1000, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                        break;
                    }
                case 7:
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 129500)
                        {
                            // Z targets in states 7 and 8 are relative, -6 and then +6. Together
                            // with state 6's +21, they add up to a net 21 from where state 6
                            // began.
                            easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(-9, 0, bossRef.matrix.Translation.Z - 6), 1500, 1500, 1500, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                        break;
                    }
                case 8:
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 131000)
                        {
                            // Position and yaw eases start together with equal timing values. The
                            // boss slides to X = -12 while it turns to 90 degrees.
                            easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(-12, 0, bossRef.matrix.Translation.Z + 6), 800, 800, 800, SimpleEase.EASE_TYPE.SINE);
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0, MathHelper.ToRadians(90), 0), 800, 800, 800, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                        break;
                    }
                case 9:
                    {
                        // This threshold equals state 8's, so the second beam is set up on the
                        // call right after state 8 starts its turn. The beam angle is taken from
                        // bossRef.rot.Y as it stands at that call.
                        if (RhythmEngine.Instance.getMSecIn() > 131000)
                        {
                            BeamCannon t = new BeamCannon();
                            t.chargeTimer = 1800;
                            // The firing start is 131000 and the firing length is 2000, compared
                            // with 1600 for the first beam.
                            t.msToStartFire = 131000;
                            t.msFireLengthTime = 2000;
                            t.msIntervalWaitTime = -1;
                            t.angle = MathHelper.ToDegrees(-bossRef.rot.Y);
                            t.beamLength = 50;
                            t.beamWidth = 8;
                            t.angleChangeTimer = -1;
                            t.angleChangeSpeed = -1;
                            t.angleChangeTotalAmount = -1;
                            t.oscillate = false;
                            t.beamType = BeamCannon.BeamType.Beam;
                            t.spread = 0;
                            AddBeamCannon(t, -1);
                            SetBeamPos(new Vector3(0, 0.15f, 0.5f));
                            state++;
                        }
                        break;
                    }
                case 10:
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 133000)
                        {
                            // Returns X to -9 while rotating toward 160 degrees. State 11 then
                            // finishes the turn to 180 degrees with a shorter 800 timing.
                            easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(-9, 0, bossRef.matrix.Translation.Z), 2000, 2000, 2000, SimpleEase.EASE_TYPE.SINE);
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0, MathHelper.ToRadians(160), 0), 2000, 2000, 2000, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                        break;
                    }
                case 11:
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 135500)
                        {
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0, MathHelper.ToRadians(180), 0), 800, 800, 800, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                        break;
                    }
                case 12:
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 137000)
                        {
                            // This is the same X shake as state 6, reusing the fluff value left
                            // from that state. It runs from 137000 until the 138300 move is
                            // started.
                            bossRef.matrix.Translation += new Vector3((float)System.Math.Sin(fluff) * 0.09f, 0, 0);
                            fluff += 0.5f * GameEngine.GetSpeedOffset();
                        }
                        if (RhythmEngine.Instance.getMSecIn() > 138300)
                        {
                            // Moves 18 back along Z from the shaken position, toward X = -9.
                            easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(-9, 0, bossRef.matrix.Translation.Z - 18), 1500, 1500, 1500, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                        break;
                    }
                case 13:
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 139800)
                        {
                            // The destroyed flag chooses the ending. If the boss is still alive,
                            // it turns back to zero rotation and goes on to its exit in state 14.
                            // If it is destroyed, the death effects play once and the state moves
                            // on.
                            if (!destroyed)
                            {
                                easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(), 1000, 1000, 1000, SimpleEase.EASE_TYPE.SINE);
                                state++;
                            }
                            else
                            {
                                ShowBonusPoints();
                                // Transforming the zero vector by the boss matrix gives the
                                // matrix's translation, so the shockwave is centred on the boss
                                // like the explosion after it.
                                ParticleEngine.Instance.Shockwave(Vector3.Transform(Vector3.Zero, bossRef.matrix), Color.LightBlue, Color.LightBlue);
                                ParticleEngine.Instance.Explosion(bossRef.matrix.Translation, Color.LightBlue, Color.LightBlue, true, 500);
                                // The loop runs for i = 1 and i = 3 only. Each pass spawns a ring
                                // of explosions on the X and Z axes and diagonals at that
                                // distance, giving an inner and an outer ring.
                                for (int i = 1; i <= 3; i += 2)
                                {
                                    ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(i, 0, 0), Color.LightBlue, Color.LightBlue);
                                    ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(-i, 0, 0), Color.LightBlue, Color.LightBlue);
                                    ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(0, 0, -i), Color.LightBlue, Color.LightBlue);
                                    ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(0, 0, i), Color.LightBlue, Color.LightBlue);
                                    ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(i, 0, 0), Color.LightBlue, Color.LightBlue);
                                    ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(i, 0, -i), Color.LightBlue, Color.LightBlue);
                                    ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(-i, 0, -i), Color.LightBlue, Color.LightBlue);
                                    ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(i, 0, i), Color.LightBlue, Color.LightBlue);
                                    ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(-i, 0, i), Color.LightBlue, Color.LightBlue);
                                }

                                // The boss is hidden rather than removed. In state 14 the
                                // destroyed branch does nothing, so a destroyed boss stays idle
                                // and invisible there.
                                bossRef.draw = false;
                                state++;
                            }
                        }
                        break;
                    }
                case 14:
                    {
                        // Only a surviving boss reaches the shake and exit below. It shakes after
                        // 141000, then at 142000 eases 30 along Z toward X = -9 and moves to a
                        // state no case handles.
                        if (!destroyed)
                        {
                            if (RhythmEngine.Instance.getMSecIn() > 141000)
                            {
                                bossRef.matrix.Translation += new Vector3((float)System.Math.Sin(fluff) * 0.09f, 0, 0);
                                fluff += 0.5f * GameEngine.GetSpeedOffset();
                            }
                            if (RhythmEngine.Instance.getMSecIn() > 142000)
                            {
                                easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(-9, 0, bossRef.matrix.Translation.Z + 30), 1000, 1000, 1000, SimpleEase.EASE_TYPE.SINE);
                                state++;
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Advances the second boss script in the same threshold-per-state manner as the first,
        /// using the shared state and ease fields. After state 10 runs, no case matches and the
        /// method does nothing further.
        /// </summary>
        private void UpdateDynamoBoss()
        {
            switch (state)
            {
                case 0:
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 176000)
                        {
                            // Moves the boss 7 along +Z while keeping X at 0.
                            easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(0, 0, bossRef.matrix.Translation.Z + 7), 2000, 2000, 2000, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                        break;
                    }
                case 1:
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 178000)
                        {
                            // A short QUADRIC_IN turn to 30 degrees leads into state 2's linear
                            // turn to 360 degrees. The 360-degree turn starts from wherever the
                            // 30-degree turn stands at 179000.
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0, MathHelper.ToRadians(30), 0), 1000, 1000, 1000, SimpleEase.EASE_TYPE.QUADRIC_IN);
                            state++;
                        }
                        break;
                    }
                case 2:
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 179000)
                        {
                            // Linear easing over 6000 gives an even spin to a full turn of 2π
                            // radians.
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0, MathHelper.ToRadians(360), 0), 6000, 6000, 6000, SimpleEase.EASE_TYPE.LINEAR);
                            state++;
                        }
                        break;
                    }
                case 3:
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 183000)
                        {
                            easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(0, 0, bossRef.matrix.Translation.Z - 7), 1500, 1500, 1500, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                        break;
                    }
                case 4:
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 185000)
                        {
                            // Rotation is zeroed before the tilt ease is built. The 50-degree X
                            // tilt therefore starts from zero instead of from the Y yaw of nearly
                            // 2π left by the spin.
                            bossRef.rot = Vector3.Zero;
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(MathHelper.ToRadians(50),0,0), 1000, 1000, 1000, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                        break;
                    }
                case 5:
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 187600)
                        {
                            // Every bullet whose sprite is the green orb is redirected at once.
                            // Other bullets are left untouched.
                            for (int i = 0; i < BulletManager.Instance.bullets.Count; i++)
                            {
                                if (BulletManager.Instance.bullets[i].SpriteIdx == Bullet.greenOrb)
                                {
                                    BulletManager.Instance.bullets[i].ScreenCoords = true;
                                    // The bullet is dropped to Y = 0 before the distance and
                                    // direction are computed. The aim therefore lies flat in the
                                    // XZ plane, as long as the player position also has Y at 0.
                                    BulletManager.Instance.bullets[i].Position = new Vector3(BulletManager.Instance.bullets[i].Position.X, 0, BulletManager.Instance.bullets[i].Position.Z);
                                    Vector3 posi = GameEngine.Instance.GetPlayersPosition();
                                    float distance = Vector3.Distance(posi, BulletManager.Instance.bullets[i].Position);
                                    // The aim point is pulled back from the player along the
                                    // player's vector by 15% of the bullet's distance. For a
                                    // bullet 20 units away, the aim point is 3 units back along
                                    // that vector, so farther bullets aim further off.
                                    posi -= GameEngine.Instance.GetPlayer().GetVector() * distance * (0.15f);
                                    Vector3 PlayerVector = GameEngine.Instance.GetPlayersVector(0);
                                    Vector3 v = posi - BulletManager.Instance.bullets[i].Position;
                                    // Normalising leaves a unit direction. The bullet's travel
                                    // speed then comes only from Speed, which is multiplied by
                                    // 2.75 on top of whatever it was.
                                    v.Normalize();
                                    BulletManager.Instance.bullets[i].Speed *= 2.75f;
                                    BulletManager.Instance.bullets[i].Vector = v;
                                }
                            }
                            state++;
                        }
                        break;
                    }
                case 6:
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 190000)
                        {
                            // Rotation and position eases start together with equal timing, so the
                            // boss untilts while it moves 7 along +Z.
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(), 1500, 1500, 1500, SimpleEase.EASE_TYPE.SINE);
                            easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(0, 0, bossRef.matrix.Translation.Z + 7), 1500, 1500, 1500, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                        break;
                    }
                case 7:
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 191500)
                        {
                            // A linear spin to -360 degrees over 8000 turns the boss a full circle
                            // in the opposite direction from state 2.
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0, MathHelper.ToRadians(-360), 0), 8000, 8000, 8000, SimpleEase.EASE_TYPE.LINEAR);
                            state++;
                        }
                        break;
                    }
                case 8:
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 201000)
                        {
                            // All beam cannons are removed before the tilt and the second bullet
                            // redirect.
                            beamCannons.Clear();
                            // Rotation is reset before the tilt, as in state 4, so the 50-degree X
                            // ease starts from zero rather than from the near -2π yaw left by the
                            // reverse spin.
                            bossRef.rot = Vector3.Zero;
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(MathHelper.ToRadians(50), 0, 0), 1000, 1000, 1000, SimpleEase.EASE_TYPE.SINE);
                            // Moves 9 back along Z, two more than the 7 it moved forward in state
                            // 6.
                            easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(0, 0, bossRef.matrix.Translation.Z - 9), 1000, 1000, 1000, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                        break;
                    }
                case 9:
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 204100)
                        {
                            // This repeats state 5's redirect for any green orbs present at
                            // 204100. Each of those bullets is flattened, aimed ahead of or behind
                            // the player and sped up by a further factor of 2.75.
                            for (int i = 0; i < BulletManager.Instance.bullets.Count; i++)
                            {
                                if (BulletManager.Instance.bullets[i].SpriteIdx == Bullet.greenOrb)
                                {
                                    BulletManager.Instance.bullets[i].ScreenCoords = true;
                                    BulletManager.Instance.bullets[i].Position = new Vector3(BulletManager.Instance.bullets[i].Position.X, 0, BulletManager.Instance.bullets[i].Position.Z);
                                    Vector3 posi = GameEngine.Instance.GetPlayersPosition();
                                    float distance = Vector3.Distance(posi, BulletManager.Instance.bullets[i].Position);
                                    posi -= GameEngine.Instance.GetPlayer().GetVector() * distance * (0.15f);
                                    Vector3 PlayerVector = GameEngine.Instance.GetPlayersVector(0);
                                    Vector3 v = posi - BulletManager.Instance.bullets[i].Position;
                                    v.Normalize();
                                    BulletManager.Instance.bullets[i].Speed *= 2.75f;
                                    BulletManager.Instance.bullets[i].Vector = v;
                                }
                            }
                            state++;
                        }
                        break;
                    }
                case 10:
                    {
                        // The destroyed flag chooses the ending as in the first boss. A surviving
                        // boss untilts and accelerates 50 units along +Z with QUADRIC_IN over
                        // 3000. A destroyed boss explodes and is hidden.
                        if (RhythmEngine.Instance.getMSecIn() > 206000)
                        {
                            if (!destroyed)
                            {
                                easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(), 1000, 1000, 1000, SimpleEase.EASE_TYPE.SINE);
                                // The target here is the current translation plus 50 on Z. Unlike
                                // most targets in this file, X is kept rather than set.
                                easePos = CreateNewVectorEase(bossRef.matrix.Translation, bossRef.matrix.Translation + new Vector3(0,0,50), 3000, 3000, 3000, SimpleEase.EASE_TYPE.QUADRIC_IN);
                                state++;
                            }
                            else
                            {
                                ShowBonusPoints();
                                ParticleEngine.Instance.Shockwave(Vector3.Transform(Vector3.Zero, bossRef.matrix), Color.LightBlue, Color.LightBlue);
                                ParticleEngine.Instance.Explosion(bossRef.matrix.Translation, Color.LightBlue, Color.LightBlue, true, 500);
                                // This loop runs once, with i = 1, so it spawns a single ring of
                                // explosions at distance 1 around the boss.
                                for (int i = 1; i <= 1; i += 5)
                                {
                                    ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(i, 0, 0), Color.LightBlue, Color.LightBlue);
                                    ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(-i, 0, 0), Color.LightBlue, Color.LightBlue);
                                    ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(0, 0, -i), Color.LightBlue, Color.LightBlue);
                                    ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(0, 0, i), Color.LightBlue, Color.LightBlue);
                                    ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(i, 0, 0), Color.LightBlue, Color.LightBlue);
                                    ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(i, 0, -i), Color.LightBlue, Color.LightBlue);
                                    ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(-i, 0, -i), Color.LightBlue, Color.LightBlue);
                                    ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(i, 0, i), Color.LightBlue, Color.LightBlue);
                                    ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(-i, 0, i), Color.LightBlue, Color.LightBlue);
                                }

                                // The boss is hidden and state becomes 11. No case handles state
                                // 11, so nothing in this method runs afterward.
                                bossRef.draw = false;
                                state++;
                            }
                        }
                        break;
                    }
            }
        }
    }
    #endregion
}
