/*
 * Two boss behaviours for the partial BossManager, each a step function that advances the shared
 * `state` counter against song time read from the rhythm engine. LandOfTheLostBoss does nothing
 * until the last boss note has passed. A destroyed boss then sinks and spins while flame emitters
 * are attached to its collision pieces one at a time. A surviving boss instead eases down, gains
 * three fire beams and slides away along -Z. TempoBoss scripts moves and spins at fixed song
 * times, tracks whether the player stayed near the boss, and ends in either a blow-up or an
 * escape. Both start motion by assigning easePos/easeRot and treat easePos turning null as that
 * motion having finished.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RhythmDestruction_Windows.Source.Baddy {
    public partial class BossManager {
        /// <summary>
        /// Each call does one step of the boss's exit. Before the last boss note has passed, only
        /// the light, the timer and the one-time hide run.
        /// </summary>
        public void LandOfTheLostBoss() {
            // Both values are reassigned on every call, so they stay pinned for as long as this
            // behaviour keeps running.
            lightPosition = new Vector3(999.0f, 999.0f, 999.0f);
            bossDeactivationTimer = 99999.0f; // a really damn long time
        
            // The flag makes the wall lookup and hide run once. It is set even when no wall is
            // found, so a missing wall is not searched for again on later calls.
            if (!hidingDupe) { // Hide the sphere that is a duplicate for the light to support multiple boss waves
                Map.Wall sphereObj = Map.MapManager.Instance.GetWallFromIndex(Map.MapManager.Instance.GetWallIndexFromID(5073));
            
                if (sphereObj != null) {
                    sphereObj.visible = false;
                }
                hidingDupe = true;
            }

            // The destroyed branch starts 50 ms after the last boss note. The surviving branch
            // below waits 500 ms. Both need bossRef, so a null boss makes the call a no-op apart
            // from the lines above.
            if (destroyed && Rhythm.RhythmEngine.Instance.getMSecIn() > Rhythm.RhythmEngine.Instance.SongNotes.lastBossNoteMS + 50 && bossRef != null) {
        
                // Each step is scaled by GetSpeedOffset. At an offset of 1 the boss sinks 0.15
                // units per call, and at 2 it sinks 0.3.
                bossRef.rot.X -= 0.005f * Engine.GameEngine.GetSpeedOffset();
                bossRef.rot.Y -= 0.0025f * Engine.GameEngine.GetSpeedOffset();
                bossRef.rot.Z -= 0.001f * Engine.GameEngine.GetSpeedOffset();

                bossRef.matrix.Translation = new Vector3(bossRef.matrix.Translation.X, bossRef.matrix.Translation.Y - 0.15f * Engine.GameEngine.GetSpeedOffset(), bossRef.matrix.Translation.Z); // Sink the object

                // State 0 shows the bonus exactly once. State 1 never advances, so the flames keep
                // spawning for as long as this branch runs.
                switch (state) {
                    case 0:
                        ShowBonusPoints();
                        state++;
                        break;
                    case 1: // Go through and try to destroy random collision parts of the boss
                        // At most 10 flames are alive at once. timer is a TickCount deadline that
                        // is pushed 100–600 ms ahead whenever a new piece is tried.
                        if (flames.Count < 10 && Environment.TickCount - timer > 0) {
                            timer = Environment.TickCount + (int)Helper.Helper.RandomBetween(100.0f, 600.0f);
                            Graphics.ModelObject tempObj = Graphics.MediaManager.Instance.ModelList[bossRef.modelIndex];

                            // spot numbers every second collision entry across all groups in
                            // order, and state2 counts the pieces already picked. Together they
                            // let each call resume one entry past the previous pick.
                            int spot = 0;
                            bool destroyPiece = false;
                            for (int i = 0; i < tempObj.collisionGroups.Count; i++) { // Go through the boss collision groups and destroy at an interval
                                for (int j = 0; j < tempObj.collisionGroups[i].Count; j += 2) {
                                    // The post-increment compares before counting. With state2 =
                                    // 0, entry spot 0 fails and spot 1 is picked, then state2
                                    // becomes 1. The next call picks spot 2, and so on. Once every
                                    // entry is used up, no flame is added.
                                    if (spot++ > state2) { // Destroy!
                                        state2++;

                                        // Get the final matrix
                                        Matrix mat = tempObj.collisionGroups[i][j].matrix * Matrix.CreateScale(bossRef.scale) * Matrix.CreateRotationX(bossRef.rot.X) * Matrix.CreateRotationY(bossRef.rot.Y) * Matrix.CreateRotationY(bossRef.rot.Z) * Matrix.CreateTranslation(bossRef.matrix.Translation);

                                        // state2 has already been incremented, so only the first
                                        // three picked pieces (state2 1, 2 and 3) get a shockwave.
                                        if (state2 < 4) {
                                            Engine.ParticleEngine.Instance.Shockwave(Vector3.Transform(Vector3.Zero, mat), Color.LightBlue, Color.LightBlue);
                                        }

                                        // Make a flame emitter there
                                        Flame flame = new Flame();
                                        // The flame keeps the boss reference plus the group and
                                        // entry index of the chosen piece.
                                        flame.SetBossRef(ref bossRef);
                                        flame.collisionGroup = i;
                                        flame.collisionIndex = j;

                                        flames.Add(flame);

                                        // Together with the break below, this leaves both loops,
                                        // so at most one piece is destroyed per call.
                                        destroyPiece = true;
                                        break;
                                    }
                                }

                                // Without this second break the outer loop would move on to the
                                // next group and pick another piece in the same call.
                                if (destroyPiece) {
                                    break;
                                }
                            }
                        }
                        break;
                }
            }
            else if (Rhythm.RhythmEngine.Instance.getMSecIn() > Rhythm.RhythmEngine.Instance.SongNotes.lastBossNoteMS + 500 && bossRef != null) { // Sinking down
                switch (state) {
                    case 0:
                        // Over 3000 ms the boss drops 45 units, while over 2500 ms it turns 180
                        // degrees about Y. Both eases start from its current values.
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation, bossRef.matrix.Translation + new Vector3(0.0f, -45.0f, 0.0f), 3000.0f, 3000.0f, 3000.0f, RhythmDestruction_Windows.Source.Helper.SimpleEase.EASE_TYPE.SINE);
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X, bossRef.rot.Y + MathHelper.ToRadians(180.0f), bossRef.rot.Z), 2500.0f, 2500.0f, 2500.0f, RhythmDestruction_Windows.Source.Helper.SimpleEase.EASE_TYPE.SINE);
                        state++;
                        break;
                    case 1: // Add a beam to follow the object, then move outside the map
                        // This waits until the 3000 ms drop has finished and easePos has been
                        // cleared.
                        if (easePos == null) {
                            // Three fire beams share the same timing values. Their angle is the
                            // boss yaw negated and converted to degrees, so a yaw of π gives -180.
                            BulletManagement.BeamCannon beamCannon = new BulletManagement.BeamCannon();
                            beamCannon.chargeTimer = 0;
                            beamCannon.msToStartFire = 189700;
                            beamCannon.msFireLengthTime = 5000;
                            beamCannon.msIntervalWaitTime = -1;
                            beamCannon.angle = MathHelper.ToDegrees(-bossRef.rot.Y);
                            beamCannon.beamLength = 5.0f;
                            beamCannon.beamWidth = 95.0f;
                            beamCannon.angleChangeTimer = -1.0f;
                            beamCannon.angleChangeSpeed = -1.0f;
                            beamCannon.angleChangeTotalAmount = -1.0f;
                            beamCannon.oscillate = false;
                            beamCannon.beamType = BulletManagement.BeamCannon.BeamType.Fire;
                            beamCannon.spread = 0.0f;
                            AddBeamCannon(beamCannon, 1);

                            // Each SetBeamPos follows its own AddBeamCannon. The wide centre beam
                            // gets an X offset of 0, and the two narrower beams get -2 and 2, all
                            // at -6.5 on Z.
                            SetBeamPos(new Vector3(0.0f, 0.0f, -6.5f));

                            beamCannon = new BulletManagement.BeamCannon();
                            beamCannon.chargeTimer = 0;
                            beamCannon.msToStartFire = 189700;
                            beamCannon.msFireLengthTime = 5000;
                            beamCannon.msIntervalWaitTime = -1;
                            beamCannon.angle = MathHelper.ToDegrees(-bossRef.rot.Y);
                            beamCannon.beamLength = 5.0f;
                            beamCannon.beamWidth = 75.0f;
                            beamCannon.angleChangeTimer = -1.0f;
                            beamCannon.angleChangeSpeed = -1.0f;
                            beamCannon.angleChangeTotalAmount = -1.0f;
                            beamCannon.oscillate = false;
                            beamCannon.beamType = BulletManagement.BeamCannon.BeamType.Fire;
                            beamCannon.spread = 0.0f;
                            AddBeamCannon(beamCannon, 1);

                            SetBeamPos(new Vector3(-2.0f, 0.0f, -6.5f));

                            beamCannon = new BulletManagement.BeamCannon();
                            beamCannon.chargeTimer = 0;
                            beamCannon.msToStartFire = 189700;
                            beamCannon.msFireLengthTime = 5000;
                            beamCannon.msIntervalWaitTime = -1;
                            beamCannon.angle = MathHelper.ToDegrees(-bossRef.rot.Y);
                            beamCannon.beamLength = 5.0f;
                            beamCannon.beamWidth = 75.0f;
                            beamCannon.angleChangeTimer = -1.0f;
                            beamCannon.angleChangeSpeed = -1.0f;
                            beamCannon.angleChangeTotalAmount = -1.0f;
                            beamCannon.oscillate = false;
                            beamCannon.beamType = BulletManagement.BeamCannon.BeamType.Fire;
                            beamCannon.spread = 0.0f;
                            AddBeamCannon(beamCannon, 1);

                            SetBeamPos(new Vector3(2.0f, 0.0f, -6.5f));

                            // The boss then moves 100 units along -Z at linear speed over 1000 ms.
                            easePos = CreateNewVectorEase(bossRef.matrix.Translation, bossRef.matrix.Translation + new Vector3(0.0f, 0.0f, -100), 1000.0f, 1000.0f, 1000.0f, RhythmDestruction_Windows.Source.Helper.SimpleEase.EASE_TYPE.LINEAR);

                            state++;
                        }
                        break;
                    case 2:
                        if (easePos == null) {
                            // This replaces the whole matrix rather than just its translation.
                            // State 3 matches no case, so the behaviour ends here.
                            bossRef.matrix = Matrix.CreateTranslation(0.0f, 0.0f, 0.0f);
                            state++;
                        }
                        break;
                }
            }
        }

        // SGIII
        public void TempoBoss() {
            // Check if the player gets far from the boss before the boss gets destroyed
            if (Rhythm.RhythmEngine.Instance.getMSecIn() < 209000 && stayedCloseToBoss) {
                // Moving more than 16.5 units away before song time 209000 clears the flag. Only
                // state 0 sets it back to true.
                if (Vector3.Distance(Engine.GameEngine.Instance.GetPlayer().shipWorldPos, bossRef.matrix.Translation) > 16.5f) {
                    stayedCloseToBoss = false;
                }
            }

            switch (state) {
                case 0: // Move the boss up to intro
                    // State 0 arms the proximity flag and turns map bullet collision off.
                    // Collision stays off until state 9 turns it back on in either ending.
                    if (Rhythm.RhythmEngine.Instance.getMSecIn() > 162500) {
                        stayedCloseToBoss = true;
                        Map.Map.bulletCollisionEnabled = false;

                        // The boss moves to x = -16 and 12 units further along -Z.
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(-16.0f, 0.0f, bossRef.matrix.Translation.Z - 12.0f), 1800.0f, 1500.0f, 1000.0f, RhythmDestruction_Windows.Source.Helper.SimpleEase.EASE_TYPE.SINE);

                        state++;
                    }
                    break;
                case 1:
                    if (Rhythm.RhythmEngine.Instance.getMSecIn() > 164700) {
                        // States 1 and 2 sweep the boss to x = 16 and back to x = -16, keeping Z
                        // unchanged.
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(16.0f, 0.0f, bossRef.matrix.Translation.Z), 3000.0f, 3000.0f, 3000.0f, RhythmDestruction_Windows.Source.Helper.SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;
                case 2:
                    if (Rhythm.RhythmEngine.Instance.getMSecIn() > 169900) {
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(-16.0f, 0.0f, bossRef.matrix.Translation.Z), 3000.0f, 3000.0f, 3000.0f, RhythmDestruction_Windows.Source.Helper.SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;
                case 3:
                    if (Rhythm.RhythmEngine.Instance.getMSecIn() > 174100) {
                        // The boss returns to x = 0, moves 5 units along +Z and tilts 70 degrees
                        // about X.
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(0.0f, 0.0f, bossRef.matrix.Translation.Z + 5.0f), 1200.0f, 1500.0f, 1500.0f, RhythmDestruction_Windows.Source.Helper.SimpleEase.EASE_TYPE.SINE);
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X + MathHelper.ToRadians(70.0f), bossRef.rot.Y, bossRef.rot.Z),  1500.0f, 1500.0f, 1500.0f, RhythmDestruction_Windows.Source.Helper.SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;
                case 4:
                    if (Rhythm.RhythmEngine.Instance.getMSecIn() > 175500) {
                        // A startSpinningTime of -1 means no spin is waiting. The next angle is
                        // taken from spinDirection and the time is noted. When curSpin reaches the
                        // array's end, state advances and the break leaves the switch.
                        if (startSpinningTime == -1) {
                            if (curSpin >= spinDirection.Length) {
                                state++;
                                break;
                            }

                            targetSpinAngle = spinDirection[curSpin++];
                            startSpinningTime = (float)Rhythm.RhythmEngine.Instance.getMSecIn();
                        }

                        float elapsedTime = (float)Rhythm.RhythmEngine.Instance.getMSecIn() - startSpinningTime;
                        // Each target is held for 1000 ms before a 700 ms ease starts toward it,
                        // so every entry in spinDirection uses at least one second of song time.
                        if (elapsedTime >= 1000.0f) {
                            // WrapAngle keeps the target within -π to π.
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X, MathHelper.WrapAngle(targetSpinAngle), bossRef.rot.Z), 700.0f, 700.0f, 700.0f, RhythmDestruction_Windows.Source.Helper.SimpleEase.EASE_TYPE.SINE);

                            startSpinningTime = -1;
                        }
                    }
                    break;
                case 5:
                    if (Rhythm.RhythmEngine.Instance.getMSecIn() > 184500) {
                        // The boss faces 180 degrees about Y. targetSpinAngle is reused from here
                        // on as a spin speed in radians per call, starting at 0.
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0.0f, MathHelper.ToRadians(180.0f), 0.0f), 2000.0f, 2000.0f, 2000.0f, RhythmDestruction_Windows.Source.Helper.SimpleEase.EASE_TYPE.SINE);
                        targetSpinAngle = 0.0f;
                        state++;
                    }
                    break;
                case 6:
                    if (Rhythm.RhythmEngine.Instance.getMSecIn() > 187000) {
                        // The spin speed ramps up and is capped at 0.010. At an offset of 1 the
                        // cap is reached after 20 calls.
                        targetSpinAngle += Engine.GameEngine.GetSpeedOffset() * 0.0005f;
                        if (targetSpinAngle > 0.010f) {
                            targetSpinAngle = 0.010f;
                        }

                        bossRef.rot.Y = MathHelper.WrapAngle(bossRef.rot.Y + targetSpinAngle);
                    }

                    // This check runs in the same call as the spin above. From 193300 the spin
                    // stops and rotation eases back to zero.
                    if (Rhythm.RhythmEngine.Instance.getMSecIn() > 193300) {
                        targetSpinAngle = 0.0f;
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0.0f, 0.0f, 0.0f), 1000.0f, 1000.0f, 1000.0f, RhythmDestruction_Windows.Source.Helper.SimpleEase.EASE_TYPE.QUADRIC_OUT);
                        state++;
                    }
                    break;
                case 7:
                    if (Rhythm.RhythmEngine.Instance.getMSecIn() > 194500) {
                        // The sine value is added to the position, not set as it. X therefore
                        // drifts by the running sum, giving a sway that lasts until the 196600
                        // recentre.
                        bossRef.matrix.Translation += new Vector3((float)Math.Sin(fluff) * 0.09f, 0.0f, 0.0f);
                        fluff += 0.5f * Engine.GameEngine.GetSpeedOffset();
                    }

                    if (Rhythm.RhythmEngine.Instance.getMSecIn() > 196600) {
                        // A 200 ms ease pulls the boss back to x = 0.
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(0.0f, 0.0f, bossRef.matrix.Translation.Z), 200.0f, 200.0f, 200.0f, RhythmDestruction_Windows.Source.Helper.SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;
                case 8:
                    if (Rhythm.RhythmEngine.Instance.getMSecIn() > 197000) {
                        // This faster ramp is capped at 0.5 radians per call, and the speed it
                        // reaches carries into state 9.
                        targetSpinAngle += Engine.GameEngine.GetSpeedOffset() * 0.001f;
                        if (targetSpinAngle > 0.500f) {
                            targetSpinAngle = 0.500f;
                        }

                        bossRef.rot.Y = MathHelper.WrapAngle(bossRef.rot.Y + targetSpinAngle);
                    }

            		// From 207140 a destroyed boss also sways, with a larger 0.15 amplitude.
            		if (destroyed && Rhythm.RhythmEngine.Instance.getMSecIn() > 207140) {
                        bossRef.matrix.Translation += new Vector3((float)Math.Sin(fluff) * 0.15f, 0.0f, 0.0f);
                        fluff += 0.5f * Engine.GameEngine.GetSpeedOffset();
                    }
            		
                    // The else branch can only run for a boss that is not destroyed, because any
                    // time after 208850 also passes the 208500 test. A survivor therefore keeps
                    // spinning until 208850.
                    if (destroyed && Rhythm.RhythmEngine.Instance.getMSecIn() > 208500) {
            			ShowBonusPoints();
                        Engine.ParticleEngine.Instance.Shockwave(bossRef.matrix.Translation, Color.LightBlue, Color.LightBlue);
                        Engine.ParticleEngine.Instance.Explosion(bossRef.matrix.Translation);
                        state++;
                    }
                    else if (Rhythm.RhythmEngine.Instance.getMSecIn() > 208850) {
                        // The survivor's spin slows back to zero rotation over 2000 ms.
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0.0f, 0.0f, 0.0f), 2000.0f, 2000.0f, 2000.0f, RhythmDestruction_Windows.Source.Helper.SimpleEase.EASE_TYPE.QUADRIC_OUT);
                        state++;
                    }
                    break;
                case 9: // The destroyed seq
                    // A destroyed boss keeps spinning at the last state 8 speed, rolls about Z at
                    // 5% of that speed, and climbs while drifting along -Z each call.
                    if (destroyed) {
                        bossRef.rot.Y = MathHelper.WrapAngle(bossRef.rot.Y + targetSpinAngle);
            			bossRef.rot.Z = MathHelper.WrapAngle(bossRef.rot.Z + (targetSpinAngle * 0.05f));
            	
                        bossRef.matrix.Translation += new Vector3(0.0f, 0.5f * Engine.GameEngine.GetSpeedOffset(), -0.1f * Engine.GameEngine.GetSpeedOffset());
            	
                        // At 209400 bullet collision comes back on, the final blast plays and the
                        // boss is hidden. State 10 matches no case, so nothing else runs.
                        if (Rhythm.RhythmEngine.Instance.getMSecIn() > 209400) {
                            Map.Map.bulletCollisionEnabled = true;
                            Engine.ParticleEngine.Instance.Shockwave(bossRef.matrix.Translation, Color.LightBlue, Color.LightBlue);
                            Engine.ParticleEngine.Instance.Explosion(bossRef.matrix.Translation, Color.LightBlue, Color.LightBlue, true, 450);
                            bossRef.draw = false;
                            state++;
                        }
                    }
                    else {
                        // This runs in a single call. It tilts the survivor -45 degrees about Z,
                        // sends it 45 units along +X, 20 up and 4 along -Z, and turns bullet
                        // collision back on.
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0.0f, 0.0f, MathHelper.ToRadians(-45.0f)), 1000.0f, 1000.0f, 1000.0f, RhythmDestruction_Windows.Source.Helper.SimpleEase.EASE_TYPE.SINE);
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation, bossRef.matrix.Translation + new Vector3(45.0f, 20.0f, -4.0f), 4500.0f, 3500.0f, 4500.0f, RhythmDestruction_Windows.Source.Helper.SimpleEase.EASE_TYPE.SINE);

                        Map.Map.bulletCollisionEnabled = true;
                        state++;
                    }
                    break;
            }
        }
    }
}
