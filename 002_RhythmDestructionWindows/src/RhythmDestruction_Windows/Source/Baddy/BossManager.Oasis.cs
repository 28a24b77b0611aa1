/*
 * Runs the Oasis boss's scripted fight as a state machine keyed to song time. Each call first
 * re-places two extra models relative to the boss's rotation, scale and position. It then runs the
 * single switch case chosen by `state`. Each case waits until the rhythm engine's millisecond
 * position passes its threshold, then assigns new `easePos`/`easeRot` eases, may add pairs of fire
 * beam cannons, and advances `state` so that step runs once. Eases take bossRef's translation and
 * rotation at that moment as their start, so each target is relative to wherever the boss then is.
 * At 206300 ms the script splits on `destroyed`: a destroyed boss explodes and is hidden, while a
 * surviving one spins and retreats.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using RhythmDestruction_Windows.Source.Map;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.Baddy.BulletManagement;

namespace RhythmDestruction_Windows.Source.Baddy
{
    public partial class BossManager
    {
        /// <summary>
        /// Advances the Oasis script by at most one case per call, working on fields shared across
        /// the partial BossManager class: state, easePos, easeRot, bossRef, destroyed, extraModels
        /// and extraModelsMat. The destroyed branch of case 10 raises state by two instead of one.
        /// </summary>
        public void OasisBoss()
        {

            // The guard stops this block from running once case 10's destroyed branch clears the
            // lists. Under XNA's row-vector convention the matrices apply left to right: each
            // offset is taken in the boss's local frame, then scaled, rotated and moved to the
            // boss's position, so the extra models follow every ease. Indexes 0 and 1 are both
            // written, so the list must hold two entries whenever it is non-empty.
            if (extraModelsMat.Count > 0)
            {
                // Rotation is built in the order Z, then X, then Y from the boss's Euler angles.
                Matrix rot = Matrix.CreateRotationZ(bossRef.rot.Z);
                    rot *= Matrix.CreateRotationX(bossRef.rot.X);
                    rot *= Matrix.CreateRotationY(bossRef.rot.Y);

                // First extra model: the local offset (-1.5, 0, -14) is scaled before rotating, so
                // with a scale of 2 it sits at (-3, 0, -28) relative to the boss before rotation.
                extraModelsMat[0] = (
                    Matrix.CreateTranslation(new Vector3(-1.5f, 0, -14))*
                    Matrix.CreateScale(bossRef.scale)*
                    rot*
                    Matrix.CreateTranslation(bossRef.matrix.Translation));
                // Second extra model is first turned half a turn about Y so it faces the other
                // way, then offset to (2, 0, 14), the opposite end along Z from the first.
                extraModelsMat[1] = (
                    Matrix.CreateRotationY(MathHelper.Pi) *
                    Matrix.CreateTranslation(new Vector3(2, 0, 14)) *
                    Matrix.CreateScale(bossRef.scale) *
                    rot *
                    Matrix.CreateTranslation(bossRef.matrix.Translation));

            }

            // Thresholds are strict greater-than checks and rise from case to case. A frame that
            // lands past several thresholds still advances only one case, and later calls catch up
            // one step each.
            switch (state)
            {
                case 0://in for the kill!
                    #region oasisBoss
                    // At 175000 ms: input is disabled, the player is sent to (0, 0, 0.25), two
                    // fire beams are added, and the boss slides 15 units along Z while starting a
                    // long spin.
                    if (RhythmEngine.Instance.getMSecIn() > 175000)
                    {
                        bossDeactivationTimer = 999999;
                        // Input stays off until case 2 turns it back on at 176500 ms, about 1500
                        // ms later.
                        GameEngine.Instance.GetPlayer().EnableInput(false);
                        GameEngine.Instance.GetPlayer().MoveToLocation(new Vector3(0, 0, 0.25f));
                        // Both beams start at 175000 ms and leave the interval and angle-change
                        // fields at -1. They differ only in fire length, 8000 against 8700 ms, so
                        // the second lasts 700 ms longer.
                        BeamCannon bm = new BeamCannon();
                        bm.chargeTimer = 0;
                        bm.msToStartFire = 175000;
                        bm.msFireLengthTime = 8000;
                        bm.msIntervalWaitTime = -1;
                        bm.angle = 270;
                        bm.beamLength = 6;
                        bm.beamWidth = 20;
                        bm.angleChangeTimer = -1;
                        bm.angleChangeSpeed = -1;
                        bm.angleChangeTotalAmount = -1;
                        bm.oscillate = false;
                        bm.beamType = BeamCannon.BeamType.Fire;
                        bm.spread = 0;
                        // Each AddBeamCannon is followed at once by its own SetBeamPos. Keep each
                        // pair adjacent and in this order when editing. The two offsets sit near
                        // the Z ends where the extra models are placed.
                        AddBeamCannon(bm, -1);
                        SetBeamPos(new Vector3(-4, 0, -14.5f));

                        bm = new BeamCannon();
                        bm.chargeTimer = 0;
                        bm.msToStartFire = 175000;
                        bm.msFireLengthTime = 8700;
                        bm.msIntervalWaitTime = -1;
                        bm.angle = 270;
                        bm.beamLength = 6;
                        bm.beamWidth = 20;
                        bm.angleChangeTimer = -1;
                        bm.angleChangeSpeed = -1;
                        bm.angleChangeTotalAmount = -1;
                        bm.oscillate = false;
                        bm.beamType = BeamCannon.BeamType.Fire;
                        bm.spread = 0;
                        AddBeamCannon(bm, -1);
                        SetBeamPos(new Vector3(4, 0, 14));

                        // Translation moves from Z to Z + 15 with a quadric-out curve, e.g. a boss
                        // at Z = -20 ends at Z = -5.
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(bossRef.matrix.Translation.X, bossRef.matrix.Translation.Y, bossRef.matrix.Translation.Z + 15),
                            1000, 1000, 1000, SimpleEase.EASE_TYPE.QUADRIC_OUT);

                        // Y rotation falls by 360 + 135 = 495 degrees (about 8.64 radians)
                        // linearly, one full turn plus 135 degrees.
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X, bossRef.rot.Y - MathHelper.ToRadians(360 + 135), bossRef.rot.Z),
                            8000, 8000, 8000, SimpleEase.EASE_TYPE.LINEAR);
                        state++;
                    }
                #endregion
                    break;
                case 1://beam entered
                #region oasisBoss
                    // At 176000 ms the boss eases to Y = 0 over 800, keeping its X and Z.
                    if (RhythmEngine.Instance.getMSecIn() > 176000)
                    {
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(bossRef.matrix.Translation.X, 0, bossRef.matrix.Translation.Z),
                            800, 800, 800, SimpleEase.EASE_TYPE.QUADRIC_OUT);
                        state++;
                    }
                #endregion
                    break;
                case 2://rotate and move closer!
                #region oasisBoss
                    // This check runs on every call while in state 2, so input is re-enabled
                    // repeatedly until the 183000 ms step advances. The two ifs are independent,
                    // so it also runs on the call that advances.
                    if (RhythmEngine.Instance.getMSecIn() > 176500)
                    {
                        GameEngine.Instance.GetPlayer().EnableInput(true);
                    }
                    if (RhythmEngine.Instance.getMSecIn() > 183000)
                    {
                        // Assigning easeRot replaces whatever rotation ease is running, here the
                        // long spin from case 0; each step takes over from the current pose.
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X, bossRef.rot.Y - MathHelper.ToRadians(45), bossRef.rot.Z),
                            2000, 2000, 2000, SimpleEase.EASE_TYPE.QUADRIC_OUT);
                        state++;
                    }
                #endregion
                    break;
                case 3://rotate back!
                #region oasisBoss
                    // At 190000 ms a 25 degree quadric-in turn and a sine sink to Y = -15 run
                    // together over 1500. Two more beams are added, both 6300 ms long this time.
                    if (RhythmEngine.Instance.getMSecIn() > 190000)
                    {
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X, bossRef.rot.Y - MathHelper.ToRadians(25), bossRef.rot.Z),
                            1500, 1500, 1500, SimpleEase.EASE_TYPE.QUADRIC_IN);

                        easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(bossRef.matrix.Translation.X, -15, bossRef.matrix.Translation.Z),
                        1500, 1500, 1500, SimpleEase.EASE_TYPE.SINE);


                        BeamCannon bm = new BeamCannon();
                        bm.chargeTimer = 0;
                        bm.msToStartFire = 190000;
                        bm.msFireLengthTime = 6300;
                        bm.msIntervalWaitTime = -1;
                        bm.angle = 270;
                        bm.beamLength = 6;
                        bm.beamWidth = 20;
                        bm.angleChangeTimer = -1;
                        bm.angleChangeSpeed = -1;
                        bm.angleChangeTotalAmount = -1;
                        bm.oscillate = false;
                        bm.beamType = BeamCannon.BeamType.Fire;
                        bm.spread = 0;
                        AddBeamCannon(bm, -1);
                        SetBeamPos(new Vector3(-4, 0, -14.5f));

                        bm = new BeamCannon();
                        bm.chargeTimer = 0;
                        bm.msToStartFire = 190000;
                        bm.msFireLengthTime = 6300;
                        bm.msIntervalWaitTime = -1;
                        bm.angle = 270;
                        bm.beamLength = 6;
                        bm.beamWidth = 20;
                        bm.angleChangeTimer = -1;
                        bm.angleChangeSpeed = -1;
                        bm.angleChangeTotalAmount = -1;
                        bm.oscillate = false;
                        bm.beamType = BeamCannon.BeamType.Fire;
                        bm.spread = 0;
                        AddBeamCannon(bm, -1);
                        SetBeamPos(new Vector3(4, 0, 14));

                        state++;
                    }
                #endregion
                    break;
                case 4://rotate opposite!
                #region oasisBoss
                    // At 191500 ms: a 155 degree linear turn and a quadric-in dive to Y = -15 and
                    // 45 units back along Z, both over 1800.
                    if (RhythmEngine.Instance.getMSecIn() > 191500)
                    {
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X, bossRef.rot.Y - MathHelper.ToRadians(155), bossRef.rot.Z),
                            1800, 1800, 1800, SimpleEase.EASE_TYPE.LINEAR);
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(bossRef.matrix.Translation.X, -15, bossRef.matrix.Translation.Z - 45),
                            1800, 1800, 1800, SimpleEase.EASE_TYPE.QUADRIC_IN);

                        state++;
                    }
                #endregion
                    break;
                case 5://get the actual moving wall in, rotate!
                #region oasisBoss
                    if (RhythmEngine.Instance.getMSecIn() > 194000)
                    {
                        // These two assignments must come before the ease calls, because
                        // CreateNewVectorEase receives bossRef's translation and rotation as its
                        // start values. The boss is lifted 15 in Y and its rotation zeroed
                        // instantly. If it sits at Y = -15 from case 4, the lift puts it at 0, so
                        // only Z changes during the ease that follows.
                        bossRef.matrix.Translation += new Vector3(0,15,0);
                        bossRef.rot = new Vector3(0, 0, 0);
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(bossRef.matrix.Translation.X, 0, bossRef.matrix.Translation.Z +28),
                            2200, 2200, 2200, SimpleEase.EASE_TYPE.QUADRIC_OUT);
                        // From the zeroed rotation, Y turns by -(360 - 135) = -225 degrees
                        // linearly over 2200.
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X, bossRef.rot.Y - MathHelper.ToRadians(360-135), bossRef.rot.Z),
                            2200, 2200, 2200, SimpleEase.EASE_TYPE.LINEAR);
                        state++;
                    }
                #endregion
                    break;
                case 6://quad beat to a spot
                #region oasisBoss
                    if (RhythmEngine.Instance.getMSecIn() > 196200)
                    {
                        // At 196200 ms: another 45 degree Y turn, quadric-out over 1000.
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X, bossRef.rot.Y - MathHelper.ToRadians(45), bossRef.rot.Z),
                            1000, 1000, 1000, SimpleEase.EASE_TYPE.QUADRIC_OUT);
                        state++;
                    }
                #endregion
                    break;
                case 7://sine to offscreen
                #region oasisBoss
                    if (RhythmEngine.Instance.getMSecIn() > 197200)
                    {
                        // Unlike the other steps, Z is set to an absolute 90 degrees rather than
                        // an offset from its current value, while Y turns a further 90 degrees.
                        // The surviving branch of case 10 later eases Z back to 0.
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X, bossRef.rot.Y - MathHelper.ToRadians(90), MathHelper.ToRadians(90)),
                            1500, 1500, 1500, SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                #endregion
                    break;
                case 8://spin!!!
                #region oasisBoss
                    if (RhythmEngine.Instance.getMSecIn() > 198700)
                    {
                        // At 198700 ms: a full 360 degree roll about X with a sine ease over 3000,
                        // while moving to Y = -5 and 40 units forward in Z. Two beams of 2500 ms
                        // are added.
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X + MathHelper.ToRadians(360), bossRef.rot.Y, bossRef.rot.Z),
                            3000, 3000, 3000, SimpleEase.EASE_TYPE.SINE);
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(bossRef.matrix.Translation.X, -5, bossRef.matrix.Translation.Z + 40),
                            3000, 3000, 3000, SimpleEase.EASE_TYPE.SINE);

                        BeamCannon bm = new BeamCannon();
                        bm.chargeTimer = 0;
                        bm.msToStartFire = 198700;
                        bm.msFireLengthTime = 2500;
                        bm.msIntervalWaitTime = -1;
                        bm.angle = 270;
                        bm.beamLength = 6;
                        bm.beamWidth = 20;
                        bm.angleChangeTimer = -1;
                        bm.angleChangeSpeed = -1;
                        bm.angleChangeTotalAmount = -1;
                        bm.oscillate = false;
                        bm.beamType = BeamCannon.BeamType.Fire;
                        bm.spread = 0;
                        AddBeamCannon(bm, -1);
                        SetBeamPos(new Vector3(-4, 0, -14.5f));

                        bm = new BeamCannon();
                        bm.chargeTimer = 0;
                        bm.msToStartFire = 198700;
                        bm.msFireLengthTime = 2500;
                        bm.msIntervalWaitTime = -1;
                        bm.angle = 270;
                        bm.beamLength = 6;
                        bm.beamWidth = 20;
                        bm.angleChangeTimer = -1;
                        bm.angleChangeSpeed = -1;
                        bm.angleChangeTotalAmount = -1;

                        bm.oscillate = false;
                        bm.beamType = BeamCannon.BeamType.Fire;
                        bm.spread = 0;
                        AddBeamCannon(bm, -1);
                        SetBeamPos(new Vector3(4, 0, 14));
                        state++;
                    }
                #endregion
                    break;
                case 9://spin again!!!
                #region oasisBoss
                    if (RhythmEngine.Instance.getMSecIn() > 202700)
                    {
                        // At 202700 ms the roll repeats over 4000 while moving 40 units back,
                        // which undoes case 8's Z move once it has finished: Z 10 goes to 50 in
                        // case 8 and returns to 10 here. Two beams of 3500 ms are added.
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X + MathHelper.ToRadians(360), bossRef.rot.Y, bossRef.rot.Z),
                            4000, 4000, 4000, SimpleEase.EASE_TYPE.SINE);
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(bossRef.matrix.Translation.X, -5, bossRef.matrix.Translation.Z - 40),
                            4000, 4000, 4000, SimpleEase.EASE_TYPE.SINE);

                        BeamCannon bm = new BeamCannon();
                        bm.chargeTimer = 0;
                        bm.msToStartFire = 202700;
                        bm.msFireLengthTime = 3500;
                        bm.msIntervalWaitTime = -1;
                        bm.angle = 270;
                        bm.beamLength = 6;
                        bm.beamWidth = 20;
                        bm.angleChangeTimer = -1;
                        bm.angleChangeSpeed = -1;
                        bm.angleChangeTotalAmount = -1;
                        bm.oscillate = false;
                        bm.beamType = BeamCannon.BeamType.Fire;
                        bm.spread = 0;
                        AddBeamCannon(bm, -1);
                        SetBeamPos(new Vector3(-4, 0, -14.5f));

                        bm = new BeamCannon();
                        bm.chargeTimer = 0;
                        bm.msToStartFire = 202700;
                        bm.msFireLengthTime = 3500;
                        bm.msIntervalWaitTime = -1;
                        bm.angle = 270;
                        bm.beamLength = 6;
                        bm.beamWidth = 20;
                        bm.angleChangeTimer = -1;
                        bm.angleChangeSpeed = -1;
                        bm.angleChangeTotalAmount = -1;
                        bm.oscillate = false;
                        bm.beamType = BeamCannon.BeamType.Fire;
                        bm.spread = 0;
                        AddBeamCannon(bm, -1);
                        SetBeamPos(new Vector3(4, 0, 14));
                        state++;
                    }
                #endregion
                    break;
                case 10://pause
                    #region oasisBoss
                    // At 206300 ms the script branches on destroyed.
                    if (RhythmEngine.Instance.getMSecIn() > 206300)
                    {
                        // Destroyed path: state is incremented here and again after the if/else,
                        // ending at 12. No case matches 12, so the case 11 retreat is skipped and
                        // later calls do nothing in the switch.
                        if (destroyed)
                        {
                            //begin particle effect, give the player points for it being destroyed.
                            ShowBonusPoints();

                            // A shockwave at the boss's position comes first, followed by the
                            // explosions placed at collision entries below.
                            ParticleEngine.Instance.Shockwave(bossRef.matrix.Translation, Color.LightBlue, Color.LightBlue);

                            // The boss's model is found through bossRef.modelIndex in
                            // MediaManager's list, to reach its collision groups.
                            ModelObject model = MediaManager.Instance.ModelList[bossRef.modelIndex];
                            for (int x = 0; x < model.collisionGroups.Count; x ++)
                            {
                                // Stepping y by 6 places an explosion at every sixth collision
                                // entry of each group. For example, a group of 14 entries gives
                                // explosions at indexes 0, 6 and 12.
                                for (int y = 0; y < model.collisionGroups[x].Count; y += 6)
                                {

                                    // Builds the entry's world transform: the entry's own matrix,
                                    // then the boss's scale, its X, Y and Z rotations, and its
                                    // position. Transforming Vector3.Zero through it yields that
                                    // matrix's translation, which is the entry's world-space
                                    // origin.
                                    Matrix tMatrix = (model.collisionGroups[x][y].matrix *
                                        Matrix.CreateScale(bossRef.scale) *
                                        Matrix.CreateRotationX(bossRef.rot.X) *
                                        Matrix.CreateRotationY(bossRef.rot.Y) *
                                        Matrix.CreateRotationZ(bossRef.rot.Z) *
                                        Matrix.CreateTranslation(bossRef.matrix.Translation));

                                    ParticleEngine.Instance.Explosion(Vector3.Transform(Vector3.Zero, tMatrix),
                                    Color.LightBlue, Color.LightBlue,
                                    false, 50, false,
                                    new Vector2(2, 4), new Vector2(4, 8));
                                }
                            }
                            // Hides the main model. Clearing both extra-model lists drops the two
                            // extra models and makes the block at the top of the method skip on
                            // later calls.
                            bossRef.draw = false;

                            extraModelsMat.Clear();
                            extraModels.Clear();

                            //end particle effect
                            state++;
                        }
                        else
                        {
                            // Surviving path: eases Z rotation back to 0 from the 90 degrees set
                            // in case 7 over 1000, keeping X and Y. State then moves to 11.
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X, bossRef.rot.Y, 0),
                                1000, 1000, 1000, SimpleEase.EASE_TYPE.SINE);
                        }
                        state++;
                    }
                #endregion
                    break;
                case 11://spin and go down!
                    // Checked on every call. If destroyed turns true while still in state 11
                    // before the retreat starts, the retreat never starts.
                    if (!destroyed)
                    {
                        #region oasisBoss
                        // Gated on easeRot being null rather than on song time. This method never
                        // assigns null to easeRot itself, so the retreat waits until case 10's
                        // rotation ease has been cleared.
                        if (easeRot == null)
                        {
                            // Final move: a full -360 degree Y turn and a quadric-in drop to Y = 0
                            // while moving 80 units back in Z, both over 2000.
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(bossRef.rot.X, bossRef.rot.Y - MathHelper.ToRadians(360), bossRef.rot.Z),
                                2000, 2000, 2000, SimpleEase.EASE_TYPE.SINE);

                            easePos = CreateNewVectorEase(bossRef.matrix.Translation, new Vector3(bossRef.matrix.Translation.X, 0, bossRef.matrix.Translation.Z - 80),
                                2000, 2000, 2000, SimpleEase.EASE_TYPE.QUADRIC_IN);

                            // These beams copy case 9's settings, including its 202700 ms start
                            // time and 3500 ms fire length.
                            BeamCannon bm = new BeamCannon();
                            bm.chargeTimer = 0;
                            bm.msToStartFire = 202700;
                            bm.msFireLengthTime = 3500;
                            bm.msIntervalWaitTime = -1;
                            bm.angle = 270;
                            bm.beamLength = 6;
                            bm.beamWidth = 20;
                            bm.angleChangeTimer = -1;
                            bm.angleChangeSpeed = -1;
                            bm.angleChangeTotalAmount = -1;
                            bm.oscillate = false;
                            bm.beamType = BeamCannon.BeamType.Fire;
                            bm.spread = 0;
                            AddBeamCannon(bm, -1);
                            SetBeamPos(new Vector3(-4, 0, -14.5f));

                            bm = new BeamCannon();
                            bm.chargeTimer = 0;
                            bm.msToStartFire = 202700;
                            bm.msFireLengthTime = 3500;
                            bm.msIntervalWaitTime = -1;
                            bm.angle = 270;
                            bm.beamLength = 6;
                            bm.beamWidth = 20;
                            bm.angleChangeTimer = -1;
                            bm.angleChangeSpeed = -1;
                            bm.angleChangeTotalAmount = -1;
                            bm.oscillate = false;
                            bm.beamType = BeamCannon.BeamType.Fire;
                            bm.spread = 0;
                            AddBeamCannon(bm, -1);
                            SetBeamPos(new Vector3(4, 0, 14));
                            // Advancing to 12 ends the script, since no case handles 12.
                            state++;
                        }
                        #endregion
                    }
                    break;
            }
        }
    }
}
