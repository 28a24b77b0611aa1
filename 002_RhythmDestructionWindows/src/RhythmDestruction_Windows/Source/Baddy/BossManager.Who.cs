/*
 * Runs one frame of a scripted boss fight in which two arm models and three turrets move in step
 * with song time. Each call first rebuilds the arms' world matrices from the local transforms
 * armMat1 and armMat2 and from the boss's scale, rotation and position. It then attaches the
 * turrets to those matrices and destroys the player on contact with an arm. After that, a switch
 * on state advances one step of the script. Steps begin when RhythmEngine's elapsed milliseconds
 * pass fixed marks, and most wait for miscEase or easeRot to be null so each ease is created only
 * once per step.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DPSF.ParticleSystems;
using RhythmDestruction_Windows.Source;
using RhythmDestruction_Windows.Source.Baddy.BulletManagement;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Player;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Map;
namespace RhythmDestruction_Windows.Source.Baddy
{
    public partial class BossManager
    {
        /// <summary>
        /// Must run once per frame. state, miscEase, easeRot, circleCenter and the arm matrices
        /// carry the script's progress from one call to the next.
        /// </summary>
        public void WhoBoss()
        {
            // This block needs at least two entries in extraModelsMat and three in extraTurrets.
            // Once case 15 clears the lists, arm placement, turret syncing and the contact checks
            // all stop.
            if (extraModelsMat.Count > 0)
            {
                // Boss rotation is composed X, then Y, then Z. In XNA's row-vector order the left
                // factor applies first.
                Matrix rot = Matrix.CreateRotationX(bossRef.rot.X);
                rot *= Matrix.CreateRotationY(bossRef.rot.Y);
                rot *= Matrix.CreateRotationZ(bossRef.rot.Z);

                // Arm 1's world matrix applies its local transform, then the boss scale, rotation
                // and position. It reads armMat1 as the switch left it on the previous call, so it
                // trails the script by one frame.
                this.extraModelsMat[0] = armMat1
                                        * Matrix.CreateScale(bossRef.scale)
                                        * rot 
                                        * Matrix.CreateTranslation(bossRef.matrix.Translation);   
                                                         
                // Arm 2 gets an extra half turn about Y before its local transform, but that turn
                // does not rotate its local translation. So the negated translations written by
                // the easing cases place arm 2 at the point reflection of arm 1 through the boss
                // origin.
                extraModelsMat[1] = Matrix.CreateRotationY(MathHelper.ToRadians(180))
                                    * armMat2
                                    * Matrix.CreateScale(bossRef.scale)
                                    * rot
                                    * Matrix.CreateTranslation(bossRef.matrix.Translation);                      

                // Translating by zero adds nothing, so turrets 0 and 1 take their arm's world
                // matrix unchanged.
                extraTurrets[0].matrix = Matrix.CreateTranslation(new Vector3(0, 0, 0)) * extraModelsMat[0];
                extraTurrets[1].matrix = Matrix.CreateTranslation(new Vector3(0, 0, 0)) * extraModelsMat[1];
                // Gun angle in whole degrees, taken from the arm yaw. At circle angle 0,
                // ybtrArm1Rot is -pi/2, which gives (int)(-90) + 90 = 0. ybtrArm2Rot is also
                // -pi/2, and the sign flip on the next line gives 90 + 90 = 180.
                extraTurrets[0].guns[0].angleOffset = (int)(MathHelper.ToDegrees(ybtrArm1Rot)) + 90;
                extraTurrets[1].guns[0].angleOffset = -(int)(MathHelper.ToDegrees(ybtrArm2Rot)) + 90;
                // Turret 2 follows the boss body itself.
                extraTurrets[2].matrix = bossRef.matrix;

                // Compares each arm origin (transforming the zero vector yields the matrix
                // translation) with the ship, allowing a 0.75 margin over the player size. The
                // else limits this to one destroy call per frame.
                if (Vector3.Distance(Vector3.Transform(Vector3.Zero, extraModelsMat[0]), GameEngine.Instance.GetPlayer().shipWorldPos) < PlayerContainer.SIZE + 0.75f)
                    GameEngine.Instance.GetPlayer().DestroyPlayer();
                else if (Vector3.Distance(Vector3.Transform(Vector3.Zero, extraModelsMat[1]), GameEngine.Instance.GetPlayer().shipWorldPos) < PlayerContainer.SIZE + 0.75f)
                    GameEngine.Instance.GetPlayer().DestroyPlayer();

                // stayedCloseToBoss is set true in case 1. It is cleared once the ship goes more
                // than 13 units from the boss, and nothing here sets it back.
                if (stayedCloseToBoss)
                {
                    if (Vector3.Distance(GameEngine.Instance.GetPlayer().shipWorldPos, bossRef.matrix.Translation) > 13)                  
                        stayedCloseToBoss = false;                    
                }
            }

            // Each case is one script step. The step reached after case 16 has no case, so the
            // script ends there.
            switch (state)
            {
                case 0:
                    if (RhythmEngine.Instance.getMSecIn() > 132000)
                    {
                        // Bullet collision stays off from this mark until case 16 turns it back
                        // on.
                        Map.Map.bulletCollisionEnabled = false;
                        if (miscEase == null)
                        {
                            // Over 2000 ms, arm 1 eases to Y 0 and 6 units lower in Z.
                            miscEase = CreateNewVectorEase(armMat1.Translation, new Vector3(armMat1.Translation.X, 0, armMat1.Translation.Z - 6), 2000, 2000, 2000, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                    }
                    break;
                case 1:
                    if (miscEase != null)
                    {
                        // While the ease runs, arm 2's local translation is the negation of arm
                        // 1's.
                        armMat1.Translation = miscEase.CurrentLocation;
                        armMat2.Translation = -miscEase.CurrentLocation;
                    }
                    else
                    {
                        // Tracking of the close-to-boss flag starts once the arms have spread
                        // apart.
                        stayedCloseToBoss = true;
                        state++;
                    }
                    break;
                case 2:
                    // A zero circleCenter means this circle is not yet set up. After setup it is
                    // nonzero, so setup runs once. The exit branch sets it back to zero so the
                    // next circle step can set up again.
                    if (circleCenter == Vector3.Zero)
                    {
                        circleSize = 7.25f;
                        // The ease's X component carries the angle in degrees: three quarters of a
                        // turn from startingAngle over 7000 ms. Y and Z stay 0.
                        miscEase = CreateNewVectorEase(new Vector3(startingAngle, 0, 0), new Vector3(startingAngle + 270, 0, 0), 7000, 7000, 7000, SimpleEase.EASE_TYPE.SINE);
                        // circleCenter's Z equals circleSize, and the -circleSize added below
                        // cancels it. So each arm lands at PointOnCircle(rot) scaled by circleSize
                        // around the local origin.
                        circleCenter = new Vector3(0, 0, circleSize);
                        lastRot1 = 0;
                    }

                    if (miscEase != null)
                    {
                        float rot = MathHelper.ToRadians(miscEase.CurrentLocation.X);

                        // Arm yaw follows the circle angle with a quarter-turn offset. The matrix
                        // block uses the same value for the gun offset on the next call.
                        ybtrArm1Rot = -rot - (float)Math.PI / 2;
                        Vector2 ePos = DPSF.DPSFHelper.PointOnCircle(rot) * circleSize;
                        armMat1 = Matrix.Identity;
                        armMat1 = Matrix.CreateRotationY(-rot - (float)Math.PI / 2);
                        armMat1 *= Matrix.CreateTranslation(circleCenter + new Vector3(ePos.X, 0, ePos.Y - circleSize));

                        // Arm 2 sits half a turn further along the circle. Its yaw, -rot2 + pi/2,
                        // works out equal to arm 1's, -rot - pi/2. The extra half turn in its
                        // world matrix is what makes it face the other way.
                        float rot2 = rot + MathHelper.Pi;
                        ePos = DPSF.DPSFHelper.PointOnCircle(rot2) * circleSize;

                        ybtrArm2Rot = -rot2 + (float)Math.PI / 2;

                        armMat2 = Matrix.Identity;
                        armMat2 = Matrix.CreateRotationY(-rot2 + (float)Math.PI / 2);
                        // Setting Translation replaces only the position and keeps the yaw. This
                        // matches arm 1's multiplication by a translation matrix.
                        armMat2.Translation = circleCenter + new Vector3(ePos.X, 0, ePos.Y - circleSize);

                        lastRot1 = rot;
                    }
                    else
                    {
                        circleCenter = Vector3.Zero;
                        state++;
                    }
                    break;
                case 3:
                    // At 141000 ms the arms ease 5 units along local X over 2000 ms. Case 4
                    // mirrors the movement onto arm 2.
                    if (RhythmEngine.Instance.getMSecIn() > 141000)
                    {
                        if (miscEase == null)
                        {
                            miscEase = CreateNewVectorEase(armMat1.Translation, new Vector3(armMat1.Translation.X + 5, 0, armMat1.Translation.Z), 2000, 2000, 2000, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                    }
                    break;
                case 4:
                    if (miscEase != null)
                    {
                        armMat1.Translation = miscEase.CurrentLocation;
                        armMat2.Translation = -miscEase.CurrentLocation;
                    }
                    else
                    {
                        state++;
                    }
                    break;
                case 5:
                    if (RhythmEngine.Instance.getMSecIn() > 146000)
                    {
                        if (miscEase == null)
                        {
                            // At 146000 ms the boss yaw eases a quarter turn in the negative
                            // direction over 2000 ms. This step checks miscEase, not easeRot.
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0, bossRef.rot.Y - MathHelper.ToRadians(90), 0), 2000, 2000, 2000, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                    }
                    break;
                case 6:
                    if (RhythmEngine.Instance.getMSecIn() > 149000)
                    {
                        // Once the boss turn has finished, this starts a 2.25-radius circle from 0
                        // to 90 degrees and turns the boss a quarter turn back. Both run over 2000
                        // ms, so they move together.
                        if (easeRot == null)
                        {
                            circleSize = 2.25f;
                            miscEase = CreateNewVectorEase(new Vector3(0, 0, 0), new Vector3(90, 0, 0), 2000, 2000, 2000, SimpleEase.EASE_TYPE.SINE);
                            circleCenter = new Vector3(0, 0, circleSize);
                            lastRot1 = 0;
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0, bossRef.rot.Y + MathHelper.ToRadians(90), 0), 2000, 2000, 2000, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                    }
                    break;
                case 7:      
                    if (miscEase != null)
                    {
                        // Same arm placement as case 2, now on the smaller radius.
                        float rot = MathHelper.ToRadians(miscEase.CurrentLocation.X);

                        Vector2 ePos = DPSF.DPSFHelper.PointOnCircle(rot) * circleSize;

                        ybtrArm1Rot = -rot - (float)Math.PI / 2;
                        armMat1 = Matrix.Identity;
                        armMat1 = Matrix.CreateRotationY(-rot - (float)Math.PI / 2);
                        armMat1 *= Matrix.CreateTranslation(circleCenter + new Vector3(ePos.X, 0, ePos.Y - circleSize));

                        float rot2 = rot + MathHelper.Pi;
                        ePos = DPSF.DPSFHelper.PointOnCircle(rot2) * circleSize;

                        ybtrArm2Rot = -rot2 + (float)Math.PI / 2;
                        armMat2 = Matrix.Identity;
                        armMat2 = Matrix.CreateRotationY(-rot2 + (float)Math.PI / 2);
                        armMat2.Translation = circleCenter + new Vector3(ePos.X, 0, ePos.Y - circleSize);

                        lastRot1 = rot;
                    }
                    else
                    {
                        state++;
                        circleCenter = Vector3.Zero;
                    }
                    break;
                case 8:
                    if (RhythmEngine.Instance.getMSecIn() > 151000)
                    {
                        if (circleCenter == Vector3.Zero)
                        {
                            circleSize = 2.25f;                            
                            // From 151000 ms the arms sweep 90 to 630 degrees, one and a half
                            // turns, in 5000 ms. This case never writes ybtrArm1Rot or
                            // ybtrArm2Rot, so the gun offsets keep the values from the end of case
                            // 7. At 90 degrees those are (int)(-180) + 90 = -90 and 180 + 90 =
                            // 270.
                            miscEase = CreateNewVectorEase(new Vector3(90, 0, 0), new Vector3(630, 0, 0), 5000, 5000, 5000, SimpleEase.EASE_TYPE.SINE);
                            circleCenter = new Vector3(0, 0, circleSize);
                            lastRot1 = 0;
                        }

                        if (miscEase != null)
                        {
                            float rot = MathHelper.ToRadians(miscEase.CurrentLocation.X);
                            Vector2 ePos = DPSF.DPSFHelper.PointOnCircle(rot) * circleSize;

                            armMat1 = Matrix.Identity;
                            armMat1 = Matrix.CreateRotationY(-rot - (float)Math.PI / 2);
                            armMat1 *= Matrix.CreateTranslation(circleCenter + new Vector3(ePos.X, 0, ePos.Y - circleSize));

                            float rot2 = rot + MathHelper.Pi;
                            ePos = DPSF.DPSFHelper.PointOnCircle(rot2) * circleSize;

                            armMat2 = Matrix.Identity;
                            armMat2 = Matrix.CreateRotationY(-rot2 + (float)Math.PI / 2);
                            armMat2.Translation = circleCenter + new Vector3(ePos.X, 0, ePos.Y - circleSize);

                            lastRot1 = rot;
                        }
                        else
                        {
                            circleCenter = Vector3.Zero;
                            state++;
                        }
                    }
                    break;
                // slamm start
                case 9:
                    if (miscEase == null)
                    {
                        // This step has no time mark. Arm 1 eases 1 unit toward positive Z over
                        // 1000 ms, and case 10 mirrors it onto arm 2.
                        miscEase = CreateNewVectorEase(armMat1.Translation, new Vector3(armMat1.Translation.X, 0, armMat1.Translation.Z + 1), 1000, 1000, 1000, SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;
                case 10:
                    if (miscEase != null)
                    {
                        armMat1.Translation = miscEase.CurrentLocation;
                        armMat2.Translation = -miscEase.CurrentLocation;
                    }
                    else
                    {
                        state++;
                    }
                    break;
                // slam
                case 11:
                    if (RhythmEngine.Instance.getMSecIn() > 158500)
                    {
                        if (miscEase == null)
                        {
                            Vector3 p1Pos = GameEngine.Instance.GetPlayer().shipWorldPos;
                            Vector3 difPos = (bossRef.matrix.Translation - p1Pos);
                            difPos.Normalize();
                            Vector3 point2 = new Vector3(1, 0, 0);

                            // difPos points from the ship to the boss. The reference vector
                            // (1,0,0) has an atan2 of 0, so rads is difPos's angle in the XZ
                            // plane. With the boss directly along +X from the ship, difPos is
                            // (1,0,0), rads is 0, and the target yaw is 90 degrees.
                            float rads = (float)(Math.Atan2(difPos.Z, difPos.X) - Math.Atan2(point2.Z, point2.X));
                            this.easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0, -rads + MathHelper.ToRadians(90), 0), 500, 500, 500, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                    }
                    break;
                case 12:
                    if (RhythmEngine.Instance.getMSecIn() > 159000)
                    {
                        // From 159000 ms, arm 1 moves 0.18 units along local negative Z on each
                        // call, scaled by GameEngine.GetSpeedOffset().
                        armMat1.Translation += new Vector3(0, 0, -0.18f) * GameEngine.GetSpeedOffset();
                    }
                    // The movement check above runs first, so the arm still moves on the frame
                    // that crosses 160800. Case 13 uses the same mark, so the snap starts on the
                    // next call.
                    if (RhythmEngine.Instance.getMSecIn() > 160800)
                    {
                        state++;                        
                    }
                    break;
                case 13:
                    if (RhythmEngine.Instance.getMSecIn() > 160800)
                    {
                        if (miscEase == null)
                        {
                            // Rounds the boss yaw toward zero to a multiple of 90 degrees. C#'s %
                            // keeps the sign of the dividend, so 200 gives 200 - 20 = 180 and -200
                            // gives -200 - (-20) = -180.
                            float rotTo = MathHelper.ToRadians(MathHelper.ToDegrees(bossRef.rot.Y) - (MathHelper.ToDegrees(bossRef.rot.Y) % 90));
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0, rotTo, 0), 500, 500, 500, SimpleEase.EASE_TYPE.SINE);  
                                                                                  
                            state++;
                        }
                    }
                    break;
                case 14:
                    if (RhythmEngine.Instance.getMSecIn() > 163300)
                    {
                        if (miscEase == null)
                        {
                            Vector3 p1Pos = GameEngine.Instance.GetPlayer().shipWorldPos;
                            Vector3 difPos = (bossRef.matrix.Translation - p1Pos);
                            difPos.Normalize();
                            Vector3 point2 = new Vector3(1, 0, 0);

                            float rads = (float)(Math.Atan2(difPos.Z, difPos.X) - Math.Atan2(point2.Z, point2.X));
                            // Same aiming as case 11, but offset a quarter turn the other way,
                            // ahead of arm 2's push in case 15.
                            this.easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0, -rads - MathHelper.ToRadians(90), 0), 500, 500, 500, SimpleEase.EASE_TYPE.SINE);
                            state++;
                        }
                    }
                    break;
                case 15:
                    if (RhythmEngine.Instance.getMSecIn() > 163800)
                    {
                        // From 163800 ms, arm 2 moves 0.18 units per call along positive local Z,
                        // scaled the same way as arm 1 in case 12.
                        armMat2.Translation += new Vector3(0, 0, 0.18f) * GameEngine.GetSpeedOffset();
                    }                    
                    if (RhythmEngine.Instance.getMSecIn() > 165500)
                    {
                        // At 165500 ms the arm models and their matrices are dropped. With the
                        // list now empty, the matrix block at the top no longer runs.
                        extraModels.Clear();
                        extraModelsMat.Clear();
                        state++;
                    }
                    break;
                case 16:
                    // Waits until 15 ms after note 115 ends, that is, its start time plus its hold
                    // length.
                    if (RhythmEngine.Instance.getMSecIn() > RhythmEngine.Instance.SongNotes.getNotes(115).MSIntoSong + RhythmEngine.Instance.SongNotes.getNotes(115).HoldLength + 15f)
                    {
                        // When the boss is defeated, this adds a shockwave and a central explosion
                        // plus nine bursts offset by one unit, then hides the boss.
                        if (RhythmEngine.Instance.bossDefeated)
                        {
                            ShowBonusPoints();
                            ParticleEngine.Instance.Shockwave(bossRef.matrix.Translation, Color.LightBlue, Color.LightBlue);
                            ParticleEngine.Instance.Explosion(bossRef.matrix.Translation, Color.LightBlue, Color.LightBlue);
                            ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(1, 0, 0), Color.LightBlue, Color.LightBlue, false);
                            ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(-1, 0, 0), Color.Orange, Color.LightBlue, false);
                            ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(0, 0, -1), Color.LightBlue, Color.LightBlue, false);
                            ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(0, 0, 1), Color.LightBlue, Color.LightBlue, false);
                            ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(1, 0, 0), Color.LightBlue, Color.LightBlue, false);
                            ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(1, 0, -1), Color.Red, Color.LightBlue, false);
                            ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(-1, 0, -1), Color.LightBlue, Color.LightBlue, false);
                            ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(1, 0, 1), Color.LightBlue, Color.LightBlue, false);
                            ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(-1, 0, 1), Color.LightBlue, Color.LightBlue, false);
                            
                            bossRef.draw = false;
                        }
                        else
                        {
                            // 2880 * 0.5 is 1440 degrees, four full turns. The boss spins while it
                            // rises 60 units and moves 15 along Z over 2500 ms, with a quadratic
                            // ease-in.
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0.0f, MathHelper.ToRadians(2880 * 0.5f), 0), 2500, 2500, 2500, SimpleEase.EASE_TYPE.QUADRIC_IN);
                            easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(bossRef.matrix.Translation.X, bossRef.matrix.Translation.Y + 60, bossRef.matrix.Translation.Z + 15), 2500, 2500, 2500, SimpleEase.EASE_TYPE.QUADRIC_IN);
                        }
                        // Both endings move past the last case and turn bullet collision back on,
                        // so this block runs only once.
                        state++;
                        Map.Map.bulletCollisionEnabled = true;
                    }
                    break;
            }
        }
    }
}
