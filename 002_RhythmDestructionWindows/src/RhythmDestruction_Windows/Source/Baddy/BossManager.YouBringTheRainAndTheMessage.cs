/*
 * Scripts two boss fights as per-frame state machines that share the `state` field and are driven
 * by song time from RhythmEngine.Instance.getMSecIn(). In most states the code waits for a
 * millisecond threshold, starts one or more eases (easeRot, easePos, miscEase) through
 * CreateNewVectorEase, then increments `state`, so steps run strictly in order and each fires
 * once. YBTRBoss also rebuilds two arm model matrices and their beam cannons on every call from
 * bossRef's rotation, scale and position plus the ybtrArm1Rot/ybtrArm2Rot angles in degrees.
 * TheMessageBoss mixes eased rolls with a hand-written yaw tracker that turns the boss toward the
 * player. Both end in a finale that either explodes the boss over its collision shapes or sends it
 * off.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Map;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Baddy.BulletManagement;

namespace RhythmDestruction_Windows.Source.Baddy
{
    public partial class BossManager
    {
        /// <summary>
        /// Expected to be called once per update; any time-gated step can be reached late, as each
        /// check only tests that the song time is past its threshold.
        /// </summary>
        public void YBTRBoss()
        {
            // Indexes 0 and 1 of extraModelsMat and extraBeamCannons, so when the list is
            // non-empty it must hold at least two entries; case 8 clears the list on destruction,
            // which turns this whole block off.
            if (extraModelsMat.Count > 0)
            {
                // Body rotation applied X, then Y, then Z, matching the order used for the
                // explosion positions further down.
                Matrix mat = Matrix.CreateRotationX(bossRef.rot.X);
                mat *= Matrix.CreateRotationY(bossRef.rot.Y);
                mat *= Matrix.CreateRotationZ(bossRef.rot.Z);
                // Left arm: spin about Y by 180° plus the arm angle, move out to (-3.6, 0, 2.5),
                // then scale, rotate and place with the body; because the offset comes before the
                // scale, a boss scale of 2 puts the arm pivot at (-7.2, 0, 5) before body
                // rotation.
                extraModelsMat[0] = Matrix.CreateRotationY(MathHelper.Pi + MathHelper.ToRadians(ybtrArm1Rot)) * Matrix.CreateTranslation(new Vector3(-3.6f, 0f, 2.5f))
                                         * Matrix.CreateScale(bossRef.scale) * mat * Matrix.CreateTranslation(bossRef.matrix.Translation);
                // Right arm mirrors the left at +3.6 on X, driven by its own angle.
                extraModelsMat[1] = Matrix.CreateRotationY(MathHelper.Pi + MathHelper.ToRadians(ybtrArm2Rot)) * Matrix.CreateTranslation(new Vector3(3.6f, 0f, 2.5f))
                                         * Matrix.CreateScale(bossRef.scale) * mat * Matrix.CreateTranslation(bossRef.matrix.Translation);

                // The cannon sits 1.5 units along the arm's local Z; since extraModelsMat already
                // includes the boss scale, this offset is scaled too.
                extraBeamCannons[0].matrix = Matrix.CreateTranslation(new Vector3(0f, 0f, 1.5f)) * extraModelsMat[0];
                extraBeamCannons[1].matrix = Matrix.CreateTranslation(new Vector3(0f, 0f, 1.5f)) * extraModelsMat[1];
                // Angle offsets counter the arm swing: with arm 1 at 0° the offset is 105°, after
                // case 5 adds 150° it is -45°, and after case 6 adds 30° more it is -75°; arm 2
                // goes -105°, 45°, 75°.
                extraBeamCannons[0].angleOffset = MathHelper.ToRadians(105f - ybtrArm1Rot);
                extraBeamCannons[1].angleOffset = MathHelper.ToRadians(-105f - ybtrArm2Rot);
            }
            

            switch (state)
            {
                case 0:
                    // States 0 to 4 swing the yaw by -25°, +85°, -120°, +85°, -25°, which sums to
                    // zero, so if bossRef.rot reaches each target before the next step the boss
                    // ends facing where it began; each gap (3000 or 2000 ms) is longer than its
                    // ease length.
                    if (RhythmEngine.Instance.getMSecIn() > 161000)
                    {
                        // The target is built from the current bossRef.rot, so each swing is
                        // relative to wherever the previous ease left the boss.
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X, bossRef.rot.Y - MathHelper.ToRadians(25f), bossRef.rot.Z), 1500f, 1500, 1500, SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;
                case 1:
                    if (RhythmEngine.Instance.getMSecIn() > 164000)
                    {
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X, bossRef.rot.Y + MathHelper.ToRadians(85f), bossRef.rot.Z), 1500f, 1500, 1500, SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;
                case 2:
                    if (RhythmEngine.Instance.getMSecIn() > 166000)
                    {
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X, bossRef.rot.Y - MathHelper.ToRadians(120f), bossRef.rot.Z), 1500f, 1500, 1500, SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;
                case 3:
                    if (RhythmEngine.Instance.getMSecIn() > 168000)
                    {
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X, bossRef.rot.Y + MathHelper.ToRadians(85f), bossRef.rot.Z), 1500f, 1500, 1500, SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;
                case 4:
                    if (RhythmEngine.Instance.getMSecIn() > 170000)
                    {
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X, bossRef.rot.Y - MathHelper.ToRadians(25f), bossRef.rot.Z), 700f, 700, 700, SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;

                case 5:
                    if (RhythmEngine.Instance.getMSecIn() > 173000)
                    {
                        // Opens the arms: arm 1 gains 150° and arm 2 loses 150°, both stored in
                        // the X and Y of a vector ease.
                        miscEase = CreateNewVectorEase(new Vector3(ybtrArm1Rot, ybtrArm2Rot, 0), new Vector3(ybtrArm1Rot + 150f, ybtrArm2Rot - 150, 0), 3500f, 3500, 3500, SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;
                case 6:
                    // Waits for miscEase to become null; until then the eased X/Y are copied into
                    // the arm angles, which the block at the top turns into matrices on the same
                    // call.
                    if (miscEase == null)
                    {
                        // Second, slower arm swing: 30° more each way, linear over 8000.
                        miscEase = CreateNewVectorEase(new Vector3(ybtrArm1Rot, ybtrArm2Rot, 0), new Vector3(ybtrArm1Rot + 30f, ybtrArm2Rot - 30f, 0), 8000f, 8000f, 8000, SimpleEase.EASE_TYPE.LINEAR);
                        state++;
                    }
                    else
                    {
                        ybtrArm1Rot = miscEase.CurrentLocation.X;
                        ybtrArm2Rot = miscEase.CurrentLocation.Y;
                    }
                    break;
                case 7:
                    // Copying the arm swing takes priority, so the move at 181000 ms waits until
                    // miscEase is null even if that time has passed.
                    if (miscEase != null)
                    {
                        ybtrArm1Rot = miscEase.CurrentLocation.X;
                        ybtrArm2Rot = miscEase.CurrentLocation.Y;
                    }
                    else if (RhythmEngine.Instance.getMSecIn() > 181000)
                    {
                        // Nudges the boss 1 unit along world Z while pitching it up 45°, both over
                        // 850.
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(bossRef.matrix.Translation.X, bossRef.matrix.Translation.Y, bossRef.matrix.Translation.Z + 1f), 850f, 850, 850, SimpleEase.EASE_TYPE.SINE);
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X + MathHelper.ToRadians(45), bossRef.rot.Y, bossRef.rot.Z), 850f, 850, 850, SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;
                case 8:
                    // 189700 is also the death beam's msToStartFire, so the beam is set to fire
                    // from the moment it is created.
                    if (RhythmEngine.Instance.getMSecIn() > 189700)
                    {
                        // `destroyed` picks the finale: explode in place, or pitch down, fire a
                        // beam and fly off in case 9.
                        if (destroyed)
                        {
                            bossRef.draw = false;
                            // Emptying extraModelsMat stops the arm block at the top of this
                            // method on later calls.
                            extraModelsMat.Clear();
                            extraModels.Clear();

                            //Score manager gibbed me!
                            ShowBonusPoints();
                            ParticleEngine.Instance.Shockwave(bossRef.matrix.Translation, Color.LightBlue, Color.LightBlue);
                            ModelObject curModel = MediaManager.Instance.ModelList[bossRef.modelIndex];
                            // Explosions go at every other entry of each collision group (j += 2),
                            // so a group of 5 shapes gives 3 explosions, at j = 0, 2 and 4.
                            for (int i = 0; i < curModel.collisionGroups.Count; i++)
                            {
                                for (int j = 0; j < curModel.collisionGroups[i].Count; j += 2)
                                {
                                    // Shape matrix, then boss scale, X/Y/Z rotation and
                                    // translation; transforming the origin by it gives the shape's
                                    // world position.
                                    Matrix newMat = curModel.collisionGroups[i][j].matrix * Matrix.CreateScale(bossRef.scale) * Matrix.CreateRotationX (bossRef.rot.X)
                                        * Matrix.CreateRotationY(bossRef.rot.Y) * Matrix.CreateRotationZ(bossRef.rot.Z) * Matrix.CreateTranslation(bossRef.matrix.Translation);
                                    ParticleEngine.Instance.Explosion(Vector3.Transform(Vector3.Zero, newMat), Color.LightBlue, Color.LightBlue, false, 20);
                                }
                            }
                        }
                        else
                        {
                            // Pitches the boss down 110° in 500 while the beam below fires.
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X - MathHelper.ToRadians(110), bossRef.rot.Y, bossRef.rot.Z), 500f, 500, 500, SimpleEase.EASE_TYPE.SINE);

                            //add death beam
                            BeamCannon bc = new BeamCannon();
                            bc.chargeTimer = 0;
                            bc.msToStartFire = 189700f;
                            bc.msFireLengthTime = 5000f;
                            bc.msIntervalWaitTime = -1f;
                            // Aims the beam along the boss's current yaw, converted to degrees
                            // with its sign flipped.
                            bc.angle = MathHelper.ToDegrees(-bossRef.rot.Y);
                            bc.beamLength = 5f;
                            bc.beamWidth = 25f;
                            bc.angleChangeTimer = -1;
                            bc.angleChangeSpeed = -1f;
                            bc.angleChangeTotalAmount = -1f;
                            bc.oscillate = false;
                            bc.beamType = BeamCannon.BeamType.Fire;
                            bc.spread = 0f;
                            // Added with a second argument of 1, then offset 2.5 units along
                            // negative Z.
                            AddBeamCannon(bc, 1);
                            SetBeamPos(new Vector3(0, 0f, -2.5f));
                        }
                        // Incremented in both branches; case 9 does nothing once the boss is
                        // destroyed, so that path ends here.
                        state++;
                    }
                    break;
                case 9:
                    if (!destroyed)
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 190000)
                        {                           
                            // From 190000 ms the boss yaws +30° and rolls -30° while flying off by
                            // (+18, +40, +30) with a quadric-in ease, so it starts slowly and
                            // speeds up.
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X , bossRef.rot.Y + MathHelper.ToRadians(30f),
                                bossRef.rot.Z - MathHelper.ToRadians(30)), 1000f, 1700, 3000, SimpleEase.EASE_TYPE.SINE);
                            easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(bossRef.matrix.Translation.X + 18f, bossRef.matrix.Translation.Y + 40f, bossRef.matrix.Translation.Z + 30f), 4000f, 3000, 3000, SimpleEase.EASE_TYPE.QUADRIC_IN);
                            state++;
                        }
                    }
                    break;
            }
        }

        public void TheMessageBoss()
        {
            switch (state)
            {
                case 0:
                    //aiming
                    if (RhythmEngine.Instance.getMSecIn() > 125500)
                    {
                        // Yaw tracker: v2 points from the player to the boss; the second Atan2 is
                        // of (0, 1) and so is zero.
                        Vector3 v1 = GameEngine.Instance.GetPlayer().shipWorldPos;
                        Vector3 v2 = bossRef.matrix.Translation - v1; v2.Normalize();
                        Vector3 xAxisGround = new Vector3(1, 0, 0);

                        float yAngle1 = (float)(Math.Atan2(v2.Z, v2.X) - Math.Atan2(xAxisGround.Z, xAxisGround.X));
                        // Example: boss at the origin, player at (0, 0, 10) gives v2 = (0, 0, -1),
                        // Atan2 = -90°, target yaw 0; player at (10, 0, 0) gives Atan2 = 180°,
                        // target -270°, since the target is not wrapped into ±180°.
                        float newRot1 = -yAngle1 - MathHelper.ToRadians(90);

                        // A ±2° dead zone stops jitter; outside it the yaw moves 0.4° per call,
                        // scaled by GameEngine.GetSpeedOffset(), rather than snapping to the
                        // target.
                        if (newRot1 > bossRef.rot.Y + MathHelper.ToRadians(2f))
                        {
                            bossRef.rot.Y += MathHelper.ToRadians(0.4f * GameEngine.GetSpeedOffset());
                        }
                        else if (newRot1 < bossRef.rot.Y - MathHelper.ToRadians(2f))
                        {
                            bossRef.rot.Y -= MathHelper.ToRadians(0.4f * GameEngine.GetSpeedOffset());
                        }
                    }

                    // Tracking runs before this check in the same call, so on the crossing frame
                    // it adjusts the yaw and then a full 360° roll starts, keeping that yaw and
                    // zeroing pitch.
                    if (RhythmEngine.Instance.getMSecIn() > 127400)
                    {
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0, bossRef.rot.Y, MathHelper.ToRadians(360)), 1850f, 1850, 1850, SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;
                case 1:
                    if (RhythmEngine.Instance.getMSecIn() > 129500)
                    {
                        Vector3 v1 = GameEngine.Instance.GetPlayer().shipWorldPos;
                        Vector3 v2 = bossRef.matrix.Translation - v1; v2.Normalize();
                        Vector3 xAxisGround = new Vector3(1, 0, 0);

                        float yAngle1 = (float)(Math.Atan2(v2.Z, v2.X) - Math.Atan2(xAxisGround.Z, xAxisGround.X));
                        float newRot1 = -yAngle1 - MathHelper.ToRadians(90);

                        if (newRot1 > bossRef.rot.Y + MathHelper.ToRadians(2f))
                        {
                            bossRef.rot.Y += MathHelper.ToRadians(0.4f * GameEngine.GetSpeedOffset());
                        }
                        else if (newRot1 < bossRef.rot.Y - MathHelper.ToRadians(2f))
                        {
                            bossRef.rot.Y -= MathHelper.ToRadians(0.4f * GameEngine.GetSpeedOffset());
                        }
                    }

                    if (RhythmEngine.Instance.getMSecIn() > 131400)
                    {
                        // Z is reset to 0 first: after the last roll it rests at 360°, and easing
                        // from 360° to 360° would not roll at all.
                        bossRef.rot = new Vector3(bossRef.rot.X, bossRef.rot.Y, 0f);
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0, bossRef.rot.Y, MathHelper.ToRadians(360)), 1850f, 1850, 1850, SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;

                case 2:
                    if (RhythmEngine.Instance.getMSecIn() > 133400)
                    {
                        //remove GBL
                        for (int i = 0; i < beamCannons.Count; i++)
                        {
                            // Removes only the first cannon with this id, after calling Shutdown
                            // on it; the break ends the loop, so the i-- has no later effect.
                            if (beamCannons[i].id == 14984)
                            {
                                beamCannons[i].Shutdown();
                                beamCannons[i] = null;
                                beamCannons.RemoveAt(i--);
                                break;
                            }
                        }

                        bossRef.rot = new Vector3(bossRef.rot.X, bossRef.rot.Y, 0f);
                        // This roll runs on miscEase rather than easeRot, so case 3 can copy only
                        // its Z while setting the yaw by hand.
                        miscEase = CreateNewVectorEase(bossRef.rot, new Vector3(0, bossRef.rot.Y, MathHelper.ToRadians(360)), 2400f, 2400, 2400, SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;
                case 3:
                     // Only Z is taken from the ease; X and Y stay under this method's control.
                     if (miscEase != null)
                     {
                         bossRef.rot.Z = miscEase.CurrentLocation.Z;
                     } 

                     // Same threshold as the entry to case 2, so tracking resumes at once, now
                     // faster at 0.75° per scaled call.
                     if (RhythmEngine.Instance.getMSecIn() > 133400)
                     {
                         Vector3 v1 = GameEngine.Instance.GetPlayer().shipWorldPos;
                         Vector3 v2 = bossRef.matrix.Translation - v1; v2.Normalize();
                         Vector3 xAxisGround = new Vector3(1, 0, 0);


                         float yAngle1 = (float)(Math.Atan2(v2.Z, v2.X) - Math.Atan2(xAxisGround.Z, xAxisGround.X));
                         float newRot1 = -yAngle1 - MathHelper.ToRadians(90);

                         if (newRot1 > bossRef.rot.Y + MathHelper.ToRadians(2f))
                         {
                             bossRef.rot.Y += MathHelper.ToRadians(0.75f * GameEngine.GetSpeedOffset());
                         }
                         else if (newRot1 < bossRef.rot.Y - MathHelper.ToRadians(2f))
                         {
                             bossRef.rot.Y -= MathHelper.ToRadians(0.75f * GameEngine.GetSpeedOffset());
                         }
                     }
                    
                    if (RhythmEngine.Instance.getMSecIn() > 136000)
                    {
                        bossRef.rot = new Vector3(bossRef.rot.X, bossRef.rot.Y, 0f);
                        // Eases all three angles to zero, so the yaw chosen by tracking is undone
                        // over 1000.
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0, 0, 0), 1000f, 1000, 1000, SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;

                case 4:
                    if (RhythmEngine.Instance.getMSecIn() > 138000)
                    {
                        bossRef.rot = new Vector3(bossRef.rot.X, bossRef.rot.Y, 0f);
                        //compensate my bad rotation
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0, 0, MathHelper.ToRadians(1440)), 7000f, 7000, 7000, SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;

                case 5:
                    if (RhythmEngine.Instance.getMSecIn() > 147700)
                    {
                        // Unlike YBTRBoss, the outcome here comes from
                        // RhythmEngine.Instance.bossDefeated.
                        if (RhythmEngine.Instance.bossDefeated)
                        {
                            //Score manager gibbed me!
                            ShowBonusPoints();
                            ParticleEngine.Instance.Shockwave(bossRef.matrix.Translation, Color.LightBlue, Color.LightBlue);
                            ModelObject curModel = MediaManager.Instance.ModelList[bossRef.modelIndex];
                            // disp is reset for each group, so each group adds one extra shockwave
                            // at its first sampled shape; with three groups that is three
                            // shockwaves besides the one at the centre.
                            bool disp = true;
                            for (int i = 0; i < curModel.collisionGroups.Count; i++)
                            {
                                disp = true;
                                for (int j = 0; j < curModel.collisionGroups[i].Count; j += 2)
                                {
                                    Matrix newMat = curModel.collisionGroups[i][j].matrix * Matrix.CreateScale(bossRef.scale) * Matrix.CreateRotationX (bossRef.rot.X)
                                        * Matrix.CreateRotationY(bossRef.rot.Y) * Matrix.CreateRotationZ(bossRef.rot.Z) * Matrix.CreateTranslation(bossRef.matrix.Translation);
                                    ParticleEngine.Instance.Explosion(Vector3.Transform(Vector3.Zero, newMat), Color.LightBlue, Color.LightBlue, false, 20);
                                    if (disp)
                                    {
                                        ParticleEngine.Instance.Shockwave(Vector3.Transform(Vector3.Zero, newMat), Color.LightBlue, Color.LightBlue);
                                        disp = false;
                                    }
                                }
                            }
                            bossRef.draw = false;
                        }
                        else
                        {
                            // The losing finale turns off collision, pitches down 45° and flies to
                            // an absolute height of 15 while moving 50 along Z; state 6 has no
                            // case, so nothing more runs here.
                            bossRef.collidable = false;
                            //Die on normal!
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X + MathHelper.ToRadians(-45f), bossRef.rot.Y, bossRef.rot.Z), 1500f, 1500, 1500, SimpleEase.EASE_TYPE.SINE);
                            easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(bossRef.matrix.Translation.X, 15f, bossRef.matrix.Translation.Z + 50f), 1500f, 1500, 1500, SimpleEase.EASE_TYPE.LINEAR);
                        }
                        state++;
                    }
                    break;

            }
        }
    }
}
