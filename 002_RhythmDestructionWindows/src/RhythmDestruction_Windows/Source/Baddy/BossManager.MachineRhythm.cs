/*
 * Drives the machine boss from the song position. Each call first rebuilds the world matrices of
 * the eye and twelve pipes from the boss wall's rotation and matrix, and advances the
 * back-and-forth pipe ease. It then runs one step of a timeline state machine: a state waits until
 * RhythmEngine's millisecond count passes a threshold, starts new eases and increments state, and
 * later states copy each ease's current value into the eye position, eye rotation, boss rotation
 * or pipe offsets. The fields state, state2, miscEase, miscEase2, pipesEase and timer carry
 * progress between calls. After defeat, Flame objects are pinned to collision entries of the boss
 * model so fire follows the tumbling wreck.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using RhythmDestruction_Windows.Source.Map;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Engine;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Baddy.BulletManagement;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.Graphics;
using DPSF;
using DPSF.ParticleSystems;

namespace RhythmDestruction_Windows.Source.Baddy {
    public partial class BossManager {

        /// <summary>
        /// Fire effect attached to the boss wall: it owns its own particle system and recomputes
        /// its emitter position from the boss's current transform on each Update.
        /// </summary>
        private class Flame {
            public FireParticleSystem firePS;
            /// <summary>
            /// Must be set through SetBossRef before Update, because Update dereferences it without
            /// a null check.
            /// </summary>
            public Wall bossRef = null;
            /// <summary>
            /// Local offset, read only while collisionGroup is -1.
            /// </summary>
            public Matrix mat;
            //'impossible' values = not a collision matrix so use main matrix 
            public int collisionGroup = -1;
            public int collisionIndex = -1;
            /// <summary>
            /// Stores the reference itself, so later changes to the wall's rotation, scale or
            /// matrix are picked up on every Update.
            /// </summary>
            public void SetBossRef(ref Wall boss) {
                bossRef = boss;
            }

            /// <summary>
            /// Builds and auto-initializes the particle system against the game's graphics device,
            /// content manager and sprite batch.
            /// </summary>
            public Flame() {
                firePS = new FireParticleSystem(Program.game);
                firePS.AutoInitialize(Program.game.GraphicsDevice, GameEngine.Instance.getContentManager(), Program.game.SpriteBatch);
            }

            /// <summary>
            /// Advances particles by the elapsed frame seconds, then moves the emitter to the
            /// origin of the composed world matrix.
            /// </summary>
            public void Update() {
                firePS.Update((float)GameEngine.gameTime.ElapsedGameTime.TotalSeconds);

                ModelObject mo = MediaManager.Instance.ModelList[bossRef.modelIndex];
                Matrix nMat;
                // The main-matrix path converts the boss rotation from degrees and applies X, Y,
                // Z. The collision path below uses the rotation values directly in Z, X, Y order.
                if (collisionGroup == -1) {
                    nMat = mat * Matrix.CreateScale(bossRef.scale) * Matrix.CreateRotationX(MathHelper.ToRadians(bossRef.rot.X)) * Matrix.CreateRotationY(MathHelper.ToRadians(bossRef.rot.Y)) * Matrix.CreateRotationZ(MathHelper.ToRadians(bossRef.rot.Z)) * Matrix.CreateTranslation(bossRef.matrix.Translation);
                }
                else {
                    nMat = mo.collisionGroups[collisionGroup][collisionIndex].matrix * Matrix.CreateScale(bossRef.scale) * Matrix.CreateRotationZ(bossRef.rot.Z) * Matrix.CreateRotationX(bossRef.rot.X) * Matrix.CreateRotationY(bossRef.rot.Y) * Matrix.CreateTranslation(bossRef.matrix.Translation);
                }

                // Transforming Vector3.Zero extracts the translation of nMat as the emitter
                // position.
                firePS.Emitter.PositionData.Position = Vector3.Transform(Vector3.Zero, nMat);
            }

            public void Draw() {
                // Particles are already positioned in world space, so the world matrix is
                // identity.
                firePS.SetWorldViewProjectionMatrices(Matrix.Identity, Source.Engine.Engine3D.Instance.GetCamera().ViewMatrix, Source.Engine.Engine3D.Instance.Projection);
                firePS.Draw();
            }
        }


        public void MachineRhythmBoss() {
            // The eye matrix depends only on machineEyeRot and machineEyePosition, not on the boss
            // transform.
            extraModelsMat[MACHINE_EYE_INDEX] = Matrix.CreateRotationZ(machineEyeRot.Z) * Matrix.CreateRotationX(machineEyeRot.X) * Matrix.CreateRotationY(machineEyeRot.Y) * Matrix.CreateTranslation(machineEyePosition);

            // Before state 3 creates pipesEase, the screw offset is zero.
            Vector3 retractV3Screw = pipesEase == null ? Vector3.Zero : pipesEase.CurrentLocation;
            int pipe = 1;
            int pair = 0;
            // Six pairs fill indices 1 to 12. Each pair is turned by rad60 times its pair number
            // around Y and then carried by the boss rotation and matrix.
            while (pipe <= 12) {
                // Even pairs move along the screw offset and odd pairs against it. For example,
                // pair 3 gets mod -1, so with offset Z 2.7 it shifts by -2.7.
                int mod = (pair % 2 == 0) ? 1 : -1;
                extraModelsMat[pipe] = Matrix.CreateTranslation(new Vector3(0, 0, pipeRetractVal1 + 9.8f)) * Matrix.CreateTranslation(retractV3Screw * mod) * Matrix.CreateRotationY(rad60 * pair) * Matrix.CreateRotationZ(bossRef.rot.Z) * Matrix.CreateRotationX(bossRef.rot.X) * Matrix.CreateRotationY(bossRef.rot.Y) * bossRef.matrix;
                // The second pipe of a pair is flipped half a turn and pushed twice as far out,
                // 19.6 against 9.8, plus its own retract value.
                extraModelsMat[pipe + 1] = Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateTranslation(new Vector3(0, 0, pipeRetractVal2 + 19.6f)) * Matrix.CreateTranslation(retractV3Screw * mod) * Matrix.CreateRotationY(rad60 * pair) * Matrix.CreateRotationZ(bossRef.rot.Z) * Matrix.CreateRotationX(bossRef.rot.X) * Matrix.CreateRotationY(bossRef.rot.Y) * bossRef.matrix;
                pipe += 2;
                pair++;
            }

            if (pipesMoving) {
                // A finished ease is replaced by one toward the opposite end of the ±2.7 swing (30
                // × 0.09). Any other end value, such as 0 after state 7, gives a target of 0, so
                // the pipes stay at rest.
                if (!pipesEase.IsRunning) {
                    float goToZ = 0;
                    if (retractV3Screw.Z == -30f*0.09f) {
                        goToZ = 30f * 0.09f;
                    }
                    else if (retractV3Screw.Z == 30f*0.09f) {
                        goToZ = -30f * 0.09f;
                    }
                    pipesEase = CreateNewVectorEase(retractV3Screw, new Vector3(0, 0, goToZ), 2000, 2000, 2000, SimpleEase.EASE_TYPE.SINE);
                }
                else {
                    pipesEase.Update();
                }
            }

            // Each case checks only its own threshold, so thresholds must rise from state to
            // state.
            switch (state) {
                // Raises the eye to height 11 at Z -706.
                case 0:
                    if (RhythmEngine.Instance.getMSecIn() > 182000) {
                        miscEase = CreateNewVectorEase(machineEyePosition, new Vector3(machineEyePosition.X, 11, -706), 1500, 1500, 1500, SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;
                case 1:
                    if (miscEase != null) {
                        machineEyePosition = miscEase.CurrentLocation;
                    }

                    // Starts a short drop to height 6 together with a tilt of -1 on the eye's X
                    // rotation.
                    if (RhythmEngine.Instance.getMSecIn() > 183500) {
                        miscEase = CreateNewVectorEase(machineEyePosition, new Vector3(machineEyePosition.X, 6, -706), 850, 850, 850, SimpleEase.EASE_TYPE.SINE);
                        miscEase2 = CreateNewVectorEase(machineEyeRot, machineEyeRot+new Vector3(-1,0,0), 850, 850, 850, SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;
                case 2:
                    // The state increments before the ease copy below, so the eye still gets its
                    // eased values on the frame the shockwave fires.
                    if (RhythmEngine.Instance.getMSecIn() > 184350) {
                        ParticleEngine.Instance.Shockwave(machineEyePosition, Color.Blue, Color.Blue);
                        state++;
                    }

                    if (miscEase != null) {
                        machineEyePosition = miscEase.CurrentLocation;
                    }
                    if (miscEase2 != null) {
                        machineEyeRot = miscEase2.CurrentLocation;
                    }
                    break;
                case 3:
                    // Starts the pipe swing from rest and a slow linear half-turn of the boss
                    // around Y. From here miscEase drives the boss rotation, so the eye keeps its
                    // last position.
                    if (RhythmEngine.Instance.getMSecIn() > 184500) {
                        pipesMoving = true;
                        pipesEase = CreateNewVectorEase(new Vector3(0, 0, 0), new Vector3(0, 0, 30f * 0.09f), 1500, 1500, 1500, SimpleEase.EASE_TYPE.SINE);
                        miscEase = CreateNewVectorEase(bossRef.rot, bossRef.rot + new Vector3(0, MathHelper.Pi, 0), 10500, 10500, 10500, SimpleEase.EASE_TYPE.LINEAR);
                        state++;
                    }
                    break;
                case 4:
                    if (miscEase != null) {
                        bossRef.rot = miscEase.CurrentLocation;
                    }
                    if (RhythmEngine.Instance.getMSecIn() > 197500) {
                        pipesMoving = true;
                        // Turns back by a half-turn plus rad60 from wherever the first turn has
                        // reached.
                        miscEase = CreateNewVectorEase(bossRef.rot, bossRef.rot + new Vector3(0, -MathHelper.Pi - rad60, 0), 7900, 7900, 7900, SimpleEase.EASE_TYPE.LINEAR);
                        state++;
                    }
                    break;
                case 5:
                    if (miscEase != null) {
                        bossRef.rot = miscEase.CurrentLocation;
                    }
                    if (RhythmEngine.Instance.getMSecIn() > 208500) {
                        // Retargets every beam bullet: it flattens the bullet onto Y 0, turns it
                        // into screen coordinates and aims it at a point trailing the player. That
                        // point is the player position minus the player's vector times 15% of the
                        // distance, so a bullet 100 units away aims 15 vector-lengths behind. Its
                        // speed is multiplied by 3.5.
                        for (int i = 0; i < BulletManager.Instance.bullets.Count; i++) {
                            if (BulletManager.Instance.bullets[i].SpriteIdx == Bullet.beam) {
                                BulletManager.Instance.bullets[i].ScreenCoords = true;
                                BulletManager.Instance.bullets[i].Position = new Vector3(BulletManager.Instance.bullets[i].Position.X, 0, BulletManager.Instance.bullets[i].Position.Z);
                                Vector3 pp = GameEngine.Instance.GetPlayersPosition();
                                float dist = Vector3.Distance(pp, BulletManager.Instance.bullets[i].Position);
                                pp = pp - (GameEngine.Instance.GetPlayer().GetVector() * dist * 0.15f);
                                Vector3 pv = GameEngine.Instance.GetPlayersVector(0);
                                Vector3 newVector = pp - BulletManager.Instance.bullets[i].Position;
                                newVector.Normalize();
                                BulletManager.Instance.bullets[i].Speed *= 3.5f;
                                BulletManager.Instance.bullets[i].Vector = newVector;
                            }
                        }

                        state++;
                    }
                    break;
                case 6:
                    if (miscEase != null) {
                        bossRef.rot = miscEase.CurrentLocation;
                    }
                    // Repeats the beam retargeting as a second volley while the boss keeps
                    // turning.
                    if (RhythmEngine.Instance.getMSecIn() > 211500) {
                        for (int i = 0; i < BulletManager.Instance.bullets.Count; i++) {
                            if (BulletManager.Instance.bullets[i].SpriteIdx == Bullet.beam) {
                                BulletManager.Instance.bullets[i].ScreenCoords = true;
                                BulletManager.Instance.bullets[i].Position = new Vector3(BulletManager.Instance.bullets[i].Position.X, 0, BulletManager.Instance.bullets[i].Position.Z);
                                Vector3 pp = GameEngine.Instance.GetPlayersPosition();
                                float dist = Vector3.Distance(pp, BulletManager.Instance.bullets[i].Position);
                                pp = pp - (GameEngine.Instance.GetPlayer().GetVector() * dist * 0.15f);
                                Vector3 pv = GameEngine.Instance.GetPlayersVector(0);
                                Vector3 newVector = pp - BulletManager.Instance.bullets[i].Position;
                                newVector.Normalize();
                                BulletManager.Instance.bullets[i].Speed *= 3.5f;
                                BulletManager.Instance.bullets[i].Vector = newVector;
                            }
                        }

                        state++;
                    }
                    break;
                case 7:
                    if (RhythmEngine.Instance.getMSecIn() > 212000) {
                        // Brings the pipe swing back to zero. pipesMoving stays true, so the swing
                        // logic above keeps the pipes at rest afterwards.
                        pipesEase = CreateNewVectorEase(retractV3Screw, new Vector3(0, 0, 0), 500, 500, 500, SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;
                case 8:
                    if (RhythmEngine.Instance.getMSecIn() > 212500) {
                        pipesRetracting = true;
                        // X drives the inner pipe offset and Y the outer. Inner pipes move from
                        // 9.8 to 7.1 and outer pipes from 19.6 to 22.3.
                        miscEase = CreateNewVectorEase((new Vector3(0, 0, 0)), new Vector3(-2.7f, 2.7f, 0), 1000, 1000, 1000, SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }

                    break;

                case 9:
                    if (miscEase != null) {
                        pipeRetractVal1 = miscEase.CurrentLocation.X;
                        pipeRetractVal2 = miscEase.CurrentLocation.Y;
                    }
                    // Defeat is tested first, so a defeat reported after 222050 ms wins even past
                    // 223050. If the boss is not defeated by 223050 ms, the else branch pulls the
                    // boss and eye back 75 in Z instead.
                    if (RhythmEngine.Instance.getMSecIn() > 222050 && RhythmEngine.Instance.bossDefeated) {
                        ShowBonusPoints();
                        // The eye's world position comes from its matrix, built at the top of this
                        // call from the position before it is reset below.
                        ParticleEngine.Instance.Explosion(Vector3.Transform(Vector3.Zero, extraModelsMat[MACHINE_EYE_INDEX]), Color.LightBlue, Color.LightBlue);
                        ParticleEngine.Instance.Shockwave(Vector3.Transform(Vector3.Zero, extraModelsMat[MACHINE_EYE_INDEX]), Color.LightBlue, Color.LightBlue);
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation, bossRef.matrix.Translation - new Vector3(0, 80, 0), 7500, 7500, 7500, SimpleEase.EASE_TYPE.QUADRIC_IN);
                        miscEase = CreateNewVectorEase(machineEyePosition, machineEyePosition - new Vector3(0, 80, 0), 7500, 7500, 7500, SimpleEase.EASE_TYPE.QUADRIC_IN);
                        // While defeated, state 10 never reads miscEase into the eye, so the eye
                        // stays at this origin.
                        machineEyePosition = new Vector3(0, 0, 0);
                        state++;
                        // Resets the flame spawn counter used in state 10.
                        state2 = 0;
                    }
                    else if (RhythmEngine.Instance.getMSecIn() > 223050) {
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation, bossRef.matrix.Translation - new Vector3(0, 0, 75), 0, 0, 4500, SimpleEase.EASE_TYPE.QUADRIC_IN);
                        miscEase = CreateNewVectorEase(machineEyePosition, machineEyePosition - new Vector3(0, 0, 75), 0, 0, 4500, SimpleEase.EASE_TYPE.QUADRIC_IN);
                        state++;
                    }
                    break;
                case 10:
                    if (RhythmEngine.Instance.bossDefeated) {
                        // Tumbles the boss by small per-frame amounts scaled by the game speed
                        // offset.
                        bossRef.rot.X = bossRef.rot.X - 0.002f * GameEngine.GetSpeedOffset(); bossRef.rot.Y = bossRef.rot.Y - 0.0025f * GameEngine.GetSpeedOffset(); bossRef.rot.Z = bossRef.rot.Z - 0.001f * GameEngine.GetSpeedOffset();
                        // Spawns at most 20 flames, each after a random delay of 100 to 350 ms
                        // from the previous spawn.
                        if (flames.Count < 20 && Environment.TickCount - timer > 0) {
                            timer = Environment.TickCount + (int)Helper.Helper.RandomBetween(100, 350);
                                        ModelObject mo = MediaManager.Instance.ModelList[bossRef.modelIndex];
                                        int j = 0; bool breakOut = false;
                                        // Walks every fifth collision entry in group order, with j
                                        // counting visited entries, and places one flame at the
                                        // first entry not yet used. For example, a group of 12
                                        // entries visits 0, 5 and 10, and the fourth flame goes to
                                        // the next group's entry 0. Once every entry is used, no
                                        // flame is added but timer still resets.
                                        for (int i = 0; i < mo.collisionGroups.Count; i++) {
                                            for (int y = 0; y < mo.collisionGroups[i].Count; y+=5) {
                                                if (j++ < state2) { continue; }
                                                state2++;
                                                Matrix possMat = mo.collisionGroups[i][y].matrix * Matrix.CreateScale(bossRef.scale) * Matrix.CreateRotationX(bossRef.rot.X) * Matrix.CreateRotationY(bossRef.rot.Y) * Matrix.CreateRotationY(bossRef.rot.Z) * Matrix.CreateTranslation(bossRef.matrix.Translation);
                                                //What are flames without some annoying but awesome shockwaves as well :D
                                                if (state2 % 4 == 0) {
                                                    ParticleEngine.Instance.Shockwave(Vector3.Transform(Vector3.Zero, possMat), Color.LightBlue, Color.LightBlue);
                                                }
                                                Flame f = new Flame();
                                                f.SetBossRef(ref bossRef);
                                                f.collisionGroup = i;
                                                f.collisionIndex = y;
                                                flames.Add(f);
                                                breakOut = true; break;
                                            }
                                            if (breakOut) { break; }
                                        }
                                    }
                    }
                    else {
                        // Before defeat, the eye follows the retreat ease started in state 9.
                        if (miscEase != null) {
                            machineEyePosition = miscEase.CurrentLocation;
                        }
                    }

                    break;
            }
        }
    }
}
