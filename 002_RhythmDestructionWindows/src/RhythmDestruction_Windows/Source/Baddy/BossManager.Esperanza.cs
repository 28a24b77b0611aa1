#region File Description
//-----------------------------------------------------------------------------
// BossManager.cs
//
// A class to make the boss battle very dynamic and interesting. Currently
// all the path movement and patterns are hard coded in.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Map;
using Microsoft.Xna.Framework;
using RhythmDestruction_Windows.Source.Engine;
using DPSF;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.Baddy.BulletManagement;
#endregion

namespace RhythmDestruction_Windows.Source.Baddy
{
    /// <summary>
    /// Handles all the boss fight mechanics.
    /// </summary>
    public partial class BossManager
    {
        /// <summary>
        /// Predetermined pattern for Esperanza battle.
        /// </summary>
        public void EsperanzaBoss()
        {
            //This is done to keep the tail and wings moving.
            if (!RhythmEngine.Instance.bossDefeated || !RhythmEngine.Instance.SongNotes.getNotes(186).Destroyed)
            {
                // Builds the boss's orientation by applying X, then Y, then Z rotation from
                // bossRef.rot, so the tail can be carried along with the boss body while the fight
                // is still running or until note 186 has been destroyed.
                Matrix tmp5 = Matrix.CreateRotationX(bossRef.rot.X);
                tmp5 *= Matrix.CreateRotationY(bossRef.rot.Y);
                tmp5 *= Matrix.CreateRotationZ(bossRef.rot.Z);

                // The guard matters because case 12 clears extraModelsMat. The tail is built
                // inside out: turned 180 degrees about Y, spun about its own Z axis by tailSpin,
                // pushed 3.25 units back along -Z, scaled like the boss, turned by the boss
                // rotation, then moved to the boss position. The tail stays attached and spinning
                // whatever way the boss faces.
                if (extraModelsMat.Count > 0)
                    extraModelsMat[0] = Matrix.CreateRotationY(MathHelper.ToRadians(180)) * Matrix.CreateRotationZ(tailSpin) *
                                             Matrix.CreateTranslation(new Vector3(0f, 0f, -3.25f)) *
                                                 Matrix.CreateScale(bossRef.scale) * tmp5 * Matrix.CreateTranslation(bossRef.matrix.Translation);
            }
            else if (RhythmEngine.Instance.bossDefeated)
            {
                //Slowly move away from the player.
                Vector3 tmpMovement = bossRef.matrix.Translation;
                // Only reached once the boss is defeated and note 186 is destroyed. The boss
                // drifts each frame by +0.3 in X and -0.15 in Z per unit of speed offset, and the
                // old position is kept to work out a heading.
                bossRef.matrix.Translation += new Vector3(GameEngine.GetSpeedOffset() * 0.3f, 0, -GameEngine.GetSpeedOffset() * 0.15f);
                // dir points from the new position back to the old one, which is the reverse of
                // the drift.
                Vector3 dir = tmpMovement - bossRef.matrix.Translation;
                dir.Normalize();
                Vector2 vecFront = new Vector2(1, 0);
                // The heading is taken from dir.Y and dir.X, minus the angle of the +X axis
                // (zero), minus a quarter turn. With a positive speed offset dir is roughly (-0.3,
                // 0, 0.15) before normalising. atan2(0, negative) is pi, so angle comes out as pi
                // - 0 - pi/2 = pi/2.
                double angle = Math.Atan2(dir.Y, dir.X) - Math.Atan2(vecFront.Y, vecFront.X) - MathHelper.PiOver2;

                // WrapAngle keeps the error between -pi and pi, so the boss turns the short way
                // round. Only 5 percent of it per unit of speed offset is applied each frame,
                // which eases in. For example, an error of pi/2 at speed 1 gives a step of about
                // 0.0785 rad.
                float rot = MathHelper.WrapAngle((float)(angle - bossRef.rot.Y)) * (0.05f * GameEngine.GetSpeedOffset());
                bossRef.rot.Y += rot;

                //Keep the tail turning
                if (miscEase != null)
                {
                    // After defeat the tail is detached from the boss rotation. It sits at
                    // miscEase.CurrentLocation, which case 11 sets to drift 10 units in X and Z,
                    // and it spins about Y with a 135 degree offset. miscEase is nulled in case 12
                    // just as the list is cleared, so the null check keeps this from indexing an
                    // empty list.
                    extraModelsMat[0] = Matrix.CreateRotationY(tailSpin + MathHelper.ToRadians(135)) * 
                                            Matrix.CreateTranslation(new Vector3(0f, 0f, -3.25f)) *
                                                 Matrix.CreateScale(bossRef.scale) * Matrix.CreateTranslation(miscEase.CurrentLocation);
                    // Adds to the common spin below, so a detached tail turns at 0.075 per unit of
                    // speed offset per frame instead of 0.025.
                    tailSpin -= GameEngine.GetSpeedOffset() * 0.05f;
                }
            }

            // Runs on every call in every state, so the tail keeps turning even while the state
            // machine is waiting on a time threshold.
            tailSpin -= GameEngine.GetSpeedOffset() * 0.025f;

            //State machine is used here to dynamically go through moves.
            switch (state)
            {
                // Every state waits for a song time in milliseconds, or for a note result, before
                // it sets up eases and moves on. One increment of state per trigger means each
                // ease is created only once.
                case 0: //Fly forward.
                    // Notes 176, 177, 180 and 186 are the ones later pinned to the boss position
                    // in cases 5 to 11. They are kept hidden on every frame of this opening state.
                    RhythmEngine.Instance.SongNotes.getNotes(176).hiddenNote = true;
                    RhythmEngine.Instance.SongNotes.getNotes(177).hiddenNote = true;
                    RhythmEngine.Instance.SongNotes.getNotes(180).hiddenNote = true;
                    RhythmEngine.Instance.SongNotes.getNotes(186).hiddenNote = true;

                    // At 203 seconds into the song the boss flies 17 units along +Z. X and Y are
                    // reset to zero in the target, so the boss also slides to the centre line.
                    if (RhythmEngine.Instance.getMSecIn() > 203 * 1000)
                    {
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation,
                            new Vector3(0, 0, bossRef.matrix.Translation.Z + 17), 2500, 2500, 2500,
                                            SimpleEase.EASE_TYPE.SINE);

                        state++;
                    }
                    break;

                //Fly in a circle, fire beams.
                case 1:
                    #region Circle
                    // Before 206400 ms this state does nothing except the tail work above.
                    if (RhythmEngine.Instance.getMSecIn() > 206400)
                    {
                        // A zero circleCenter means the circle has not been set up yet. The block
                        // sets it, so the angle ease, the centre and beam 0 are created on the
                        // first frame only. beamCannons[0] must already exist at this point.
                        if (circleCenter == Vector3.Zero)
                        {
                            // Only the X component of this ease is used. It sweeps one full turn
                            // in degrees, from startingAngle to startingAngle + 360.
                            miscEase = CreateNewVectorEase(new Vector3(startingAngle, 0, 0),
                                new Vector3(startingAngle + 360, 0, 0), 6000, 6000, 6000, SimpleEase.EASE_TYPE.SINE);

                            // The circle centre is 10 units ahead of the boss in +Z, so the boss
                            // starts on the rim rather than at the centre.
                            circleCenter = new Vector3(bossRef.matrix.Translation.X, 
                                bossRef.matrix.Translation.Y, bossRef.matrix.Translation.Z + 10);

                            beamCannons[0].turnOff = false;
                        }
                        // Once miscEase is null the circle is over and the state moves on. Until
                        // then the boss is placed on the rim each frame.
                        if (miscEase != null)
                        {
                            float angle = MathHelper.ToRadians(miscEase.CurrentLocation.X);

                            // The 2D circle point is scaled by circleSize. Its X and Y are then
                            // used as world X and Z, so the circle lies flat in the ground plane.
                            Vector2 pos = DPSFHelper.PointOnCircle(angle) * circleSize;

                            bossRef.matrix.Translation = circleCenter + new Vector3(pos.X, 0, pos.Y);
                            // The facing follows the angle around the circle. At angle 0 the boss
                            // faces -pi/2, and each degree travelled turns it one degree the other
                            // way, so it stays tangent as it circles.
                            bossRef.rot.Y = -angle - (float)Math.PI / 2;
                        }
                        else
                        {
                            state++;
                        }
                    }
                    #endregion
                    break;

                case 2:
                    // From 213000 ms the boss sways sideways by sin(fluff) * 0.09 per frame.
                    // Because it adds a sine, the net drift over each 2*pi of fluff is zero, so
                    // the boss wobbles in place.
                    if (RhythmEngine.Instance.getMSecIn() > 213 * 1000)
                    {
                        bossRef.matrix.Translation += new Vector3((float)Math.Sin(fluff) * 9 * 0.01f, 0, 0);
                        fluff += 0.5f * GameEngine.GetSpeedOffset();
                    }

                    // At 213600 ms the boss pushes 30 units forward in +Z and its Y is forced to
                    // 0.
                    if (RhythmEngine.Instance.getMSecIn() > 213600)
                    {
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation,
                            new Vector3(bossRef.matrix.Translation.X, 0, bossRef.matrix.Translation.Z + 30), 1300, 1300, 1300,
                                            SimpleEase.EASE_TYPE.SINE);

                        state++;
                    }
                    break;

                case 3:
                    #region Two-Wall Switch 1
                    // At 214800 ms the boss jumps 9 units in X in one frame and snaps to face 180
                    // degrees. The new ease then starts from that shifted position and pulls it 12
                    // units back in -Z.
                    if (RhythmEngine.Instance.getMSecIn() > 214800)
                    {
                        bossRef.matrix.Translation += new Vector3(9, 0, 0);
                        bossRef.rot.Y = MathHelper.ToRadians(180);

                        easePos = CreateNewVectorEase(bossRef.matrix.Translation,
                            new Vector3(bossRef.matrix.Translation.X, 0, bossRef.matrix.Translation.Z - 12), 1000, 1000, 1000,
                                            SimpleEase.EASE_TYPE.SINE);

                        state++;
                    }
                    #endregion
                    break;

                case 4:
                    // At 215250 ms the boss turns a further 90 degrees about Y and gains a second
                    // beam cannon that starts firing at this same time.
                    if (RhythmEngine.Instance.getMSecIn() > 215250)
                    {
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0, bossRef.rot.Y + MathHelper.ToRadians(90), 0), 800, 800, 800,
                                        SimpleEase.EASE_TYPE.SINE);

                        // The beam fires for 2000 ms after a 1000 ms charge.
                        BeamCannon beamGun = new BeamCannon();

                        beamGun.chargeTimer = 1000;
                        beamGun.msToStartFire = 215250;

                        beamGun.msFireLengthTime = 2000;
                        beamGun.msIntervalWaitTime = -1;

                        // The beam angle is taken from the rotation before the new 90 degree turn
                        // has progressed. With rot.Y still at 180 degrees from case 3 it comes out
                        // as -180 degrees.
                        beamGun.angle = MathHelper.ToDegrees(-bossRef.rot.Y);
                        beamGun.beamLength = 60;
                        beamGun.beamWidth = 12;

                        beamGun.angleChangeTimer = -1;
                        beamGun.angleChangeSpeed = -1;
                        beamGun.angleChangeTotalAmount = -1;

                        beamGun.oscillate = false;

                        beamGun.beamType = BeamCannon.BeamType.Beam;
                        beamGun.spread = 0;

                        // Case 6 later switches off beamCannons[1], which relies on this cannon
                        // sitting at that index.
                        AddBeamCannon(beamGun, 1);

                        // Sets where the beam starts relative to the boss.
                        SetBeamPos(new Vector3(0, 0.15f, 0.8f));

                        state++;
                    }
                    break;

                case 5:
                    #region Two-Wall Switch 2
                    // Notes 176 and 177 are pinned to the boss each frame, so the player must hit
                    // them where the boss is flying.
                    RhythmEngine.Instance.SongNotes.getNotes(176).Position = bossRef.matrix.Translation;
                    RhythmEngine.Instance.SongNotes.getNotes(177).Position = bossRef.matrix.Translation;

                    // At 216450 ms the boss retreats 26 units in -Z over the longer 3000 ms ease.
                    if (RhythmEngine.Instance.getMSecIn() > 216450)
                    {
                        
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation,
                            new Vector3(bossRef.matrix.Translation.X, 0, bossRef.matrix.Translation.Z - 26), 3000, 3000, 3000,
                                            SimpleEase.EASE_TYPE.SINE);

                        state++;
                    }
                    #endregion
                    break;

                case 6:
                    // The grade of note 176 is read before the state decides between finishing,
                    // holding position or creeping backward.
                    int hitG = RhythmEngine.Instance.SongNotes.getNotes(176).getGrade();

                    RhythmEngine.Instance.SongNotes.getNotes(176).Position = bossRef.matrix.Translation;
                    RhythmEngine.Instance.SongNotes.getNotes(177).Position = bossRef.matrix.Translation;

                    // Destroying note 176 ends the beam and sends the boss to Z = -747, keeping
                    // its X. The last duration is timed to arrive at 219450 ms, so at 217450 ms it
                    // gets 2000 ms.
                    if (RhythmEngine.Instance.SongNotes.getNotes(176).Destroyed)
                    {
                        beamCannons[1].turnOff = true;

                        easePos = CreateNewVectorEase(bossRef.matrix.Translation,
                            new Vector3(bossRef.matrix.Translation.X, 0, -747), 0, 0,
                        219450 - (int)RhythmEngine.Instance.getMSecIn(), SimpleEase.EASE_TYPE.SINE);

                        state++;
                    }
                    else if (hitG == (int)RhythmEngine.TIME_RESULT.NO_HIT ||
                        hitG == (int)RhythmEngine.TIME_RESULT.BEST)
                    {
                        // The same ease is used for a BEST grade, but only if no position ease is
                        // running and 219450 ms has not passed. If easePos is already set, the
                        // state waits for it. If there is no ease and no BEST grade before the
                        // deadline, the state moves on without moving.
                        if (easePos == null && hitG == (int)RhythmEngine.TIME_RESULT.BEST &&
                            RhythmEngine.Instance.getMSecIn() < 219450)
                        {
                            easePos = CreateNewVectorEase(bossRef.matrix.Translation,
                            new Vector3(bossRef.matrix.Translation.X, 0, -747), 0, 0,
                                                        219450 - (int)RhythmEngine.Instance.getMSecIn(),
                                SimpleEase.EASE_TYPE.SINE);

                            state++;
                        }
                        else if (easePos == null)
                        {
                            state++;
                        }
                    }
                    else
                    {
                        // Any other grade cancels the position ease. The boss creeps in -Z by 0.05
                        // per unit of speed offset each frame, and a fresh ease can be made once a
                        // BEST grade arrives.
                        easePos = null;
                        bossRef.matrix.Translation += new Vector3(0, 0, -GameEngine.GetSpeedOffset() * 0.05f);
                    }
                    break;

                case 7:
                    // Note 177 keeps following the boss until 219450 ms, when a short hop of +2 X
                    // and +4 Z plays along with a turn to 315 degrees.
                    RhythmEngine.Instance.SongNotes.getNotes(177).Position = bossRef.matrix.Translation;

                    if (RhythmEngine.Instance.getMSecIn() > 219450)
                    {
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation,
                            new Vector3(bossRef.matrix.Translation.X + 2, 0, 
                                bossRef.matrix.Translation.Z + 4), 600, 0, 600,
                                            SimpleEase.EASE_TYPE.SINE);

                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0,
                            MathHelper.ToRadians(315), 0), 600, 600, 600,
                                            SimpleEase.EASE_TYPE.SINE);

                        state++;
                    }
                    break;

                    //Start wall switch section 2.
                case 8:
                    // Second wall section: note 180 now follows the boss.
                    RhythmEngine.Instance.SongNotes.getNotes(180).Position = bossRef.matrix.Translation;
                    // From 224000 ms the boss sways diagonally by 0.03 * sin(fluff) in both X and
                    // Z.
                    if (RhythmEngine.Instance.getMSecIn() > 224000)
                    {
                        bossRef.matrix.Translation += new Vector3((float)Math.Sin(fluff) * 3 * 0.01f, 0,
                                                                    (float)Math.Sin(fluff) * 3 * 0.01f);
                        fluff += 0.5f * GameEngine.GetSpeedOffset();
                    }
                    // At 224800 ms the boss swings 20 units in -X and 22 in +Z.
                    if (RhythmEngine.Instance.getMSecIn() > 224800)
                    {
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation,
                            new Vector3(bossRef.matrix.Translation.X - 20, 
                                0, bossRef.matrix.Translation.Z + 22), 1400, 1400, 1400,
                                            SimpleEase.EASE_TYPE.SINE);
                        state++;
                    }
                    break;

                case 9:
                    RhythmEngine.Instance.SongNotes.getNotes(180).Position = bossRef.matrix.Translation;
                    // At 226500 ms the boss turns to 135 degrees and backs off 4 units in -Z.
                    if (RhythmEngine.Instance.getMSecIn() > 226500)
                    {
                        easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0,
                            MathHelper.ToRadians(135), 0), 1000, 1000, 1000,
                                            SimpleEase.EASE_TYPE.SINE);

                        easePos = CreateNewVectorEase(bossRef.matrix.Translation,
                            new Vector3(bossRef.matrix.Translation.X, 0, bossRef.matrix.Translation.Z - 4), 1000, 1000, 1000,
                                            SimpleEase.EASE_TYPE.SINE);

                        state++;
                    }
                    break;

                case 10:
                    // Both note 180 and note 186 track the boss here, so the two notes overlap at
                    // the boss position.
                    RhythmEngine.Instance.SongNotes.getNotes(180).Position = bossRef.matrix.Translation;
                    RhythmEngine.Instance.SongNotes.getNotes(186).Position = bossRef.matrix.Translation;
                    if (RhythmEngine.Instance.getMSecIn() > 230600)
                    {
                        bossRef.matrix.Translation += new Vector3((float)Math.Sin(fluff) * 3 * 0.01f, 0,
                                                                    (float)Math.Sin(fluff) * 3 * 0.01f);
                        fluff += 0.5f * GameEngine.GetSpeedOffset();
                    }

                    // At 231500 ms the boss makes the mirror of case 8's move, +20 X and -22 Z.
                    if (RhythmEngine.Instance.getMSecIn() > 231500)
                    {
                        easePos = CreateNewVectorEase(bossRef.matrix.Translation,
                            new Vector3(bossRef.matrix.Translation.X + 20, 0, bossRef.matrix.Translation.Z - 22), 1400, 1400, 1400,
                                            SimpleEase.EASE_TYPE.SINE);

                        state++;
                    }
                    break;

                case 11:
                    // Note 186 is the finishing note. Destroying it while bossDefeated is set also
                    // switches the top of this method to the defeated drift.
                    int hitG2 = RhythmEngine.Instance.SongNotes.getNotes(186).getGrade();

                    RhythmEngine.Instance.SongNotes.getNotes(186).Position = bossRef.matrix.Translation;
                    // On the kill a shockwave fires and miscEase starts carrying the detached tail
                    // from its current spot 10 units out in X and Z over 3000 ms. extraModelsMat
                    // must still hold the tail here.
                    if (RhythmEngine.Instance.SongNotes.getNotes(186).Destroyed && RhythmEngine.Instance.bossDefeated)
                    {
                        ParticleEngine.Instance.Shockwave(bossRef.matrix.Translation, Color.LightBlue, Color.LightBlue);

                        miscEase = CreateNewVectorEase(extraModelsMat[0].Translation,
                            new Vector3(extraModelsMat[0].Translation.X + 10, 0, extraModelsMat[0].Translation.Z + 10), 
                                        3000, 3000, 3000,
                                            SimpleEase.EASE_TYPE.SINE);

                        state++;
                    }
                    else if (hitG2 == (int)RhythmEngine.TIME_RESULT.NO_HIT ||
                        hitG2 == (int)RhythmEngine.TIME_RESULT.BEST)
                    {
                        // On a BEST grade that comes before the hold of note 186 ends, the boss
                        // eases to the fixed point (9, 0, -747). It arrives at 232900 ms, with the
                        // remaining time also passed as the first duration. At 232000 ms both are
                        // 900.
                        if (easePos == null && hitG2 == (int)RhythmEngine.TIME_RESULT.BEST &&
                            RhythmEngine.Instance.getMSecIn() < RhythmEngine.Instance.SongNotes.getNotes(186).MSIntoSong +
                                                                    RhythmEngine.Instance.SongNotes.getNotes(186).HoldLength )
                        {
                            easePos = CreateNewVectorEase(bossRef.matrix.Translation,
                            new Vector3(9, 0, -747), 232900 - (int)RhythmEngine.Instance.getMSecIn(), 0,
                                        232900 - (int)RhythmEngine.Instance.getMSecIn(),
                                SimpleEase.EASE_TYPE.SINE);

                            state++;
                        }
                        else if (easePos == null)
                        {
                            state++;
                        }
                    }
                    else if (RhythmEngine.Instance.SongNotes.getNotes(186).Destroyed)
                    {
                        state++;
                    }
                    else
                    {
                        // Any other grade cancels the ease and drifts the boss diagonally, +X and
                        // -Z, by 0.05 per unit of speed offset each frame.
                        easePos = null;
                        bossRef.matrix.Translation += new Vector3(GameEngine.GetSpeedOffset() * 0.05f, 0, -GameEngine.GetSpeedOffset() * 0.05f);
                    }
                    break;

                case 12:
                    if (RhythmEngine.Instance.bossDefeated)
                    {
                        // The defeated path waits until 234500 ms before the blow-up, so the tail
                        // drift started in case 11 can play for about a second or more.
                        if (RhythmEngine.Instance.getMSecIn() > 234500)
                        {
                            //Start the blow up sequence.
                            ParticleEngine.Instance.Explosion(extraModelsMat[0].Translation, 
                                                      Color.LightBlue, Color.LightBlue, true);

                            // miscEase is nulled before the tail lists are cleared, so the
                            // defeated tail branch at the top stops touching extraModelsMat[0].
                            miscEase = null;
                            extraModelsMat.Clear();
                            extraModels.Clear();

                            ShowBonusPoints();

                            // A shockwave and a central explosion at the boss are followed by a
                            // cluster of smaller explosions offset by one unit in X and Z.
                            ParticleEngine.Instance.Shockwave(bossRef.matrix.Translation, Color.LightBlue, Color.LightBlue);

                            //Blow up some.
                            ParticleEngine.Instance.Explosion(bossRef.matrix.Translation,
                                                                Color.LightBlue, Color.LightBlue, true);

                            ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(1f, 0f, 0f),
                                                            Color.LightBlue, Color.LightBlue, false);

                            ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(-1f, 0f, 0f),
                                                            Color.LightBlue, Color.LightBlue, false);

                            ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(0f, 0f, -1f),
                                                            Color.LightBlue, Color.LightBlue, false);

                            ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(0f, 0f, 1f),
                                                Color.LightBlue, Color.LightBlue, false);

                            ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(1f, 0f, 0f),
                                                Color.LightBlue, Color.LightBlue, false);

                            ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(1f, 0f, -1f),
                                                Color.LightBlue, Color.LightBlue, false);

                            ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(-1f, 0f, -1f),
                                                Color.LightBlue, Color.LightBlue, false);

                            ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(1f, 0f, 1f),
                                                Color.LightBlue, Color.LightBlue, false);

                            ParticleEngine.Instance.Explosion(bossRef.matrix.Translation + new Vector3(-1f, 0f, 1f),
                                                Color.LightBlue, Color.LightBlue, false);

                            // The boss model is hidden and the state moves to 13. With
                            // bossDefeated set, case 13 does nothing, so the defeated sequence
                            // ends here.
                            bossRef.draw = false;

                            state++;
                        }
                    }
                    else
                    {
                        // If the boss survived, at 233500 ms it turns 135 degrees back about Y
                        // over 500 ms before leaving.
                        if (RhythmEngine.Instance.getMSecIn() > 233500)
                        {
                            easeRot = CreateNewVectorEase(bossRef.rot, new Vector3(0, bossRef.rot.Y - MathHelper.ToRadians(90 + 45), 0), 500, 500, 500,
                                            SimpleEase.EASE_TYPE.SINE);

                            //Go away
                            state++;
                        }
                    }

                    break;

                    //Fly away
                case 13:
                    // The escape runs only when the boss was not defeated. At 235000 ms it flies
                    // 50 units along +Z, and state 14 matches no case, so the switch is idle
                    // afterward.
                    if (!RhythmEngine.Instance.bossDefeated)
                    {
                        if (RhythmEngine.Instance.getMSecIn() > 235000)
                        {
                            easePos = CreateNewVectorEase(bossRef.matrix.Translation,
                            new Vector3(bossRef.matrix.Translation.X, 0, bossRef.matrix.Translation.Z + 50), 2000, 2000, 2000,
                                            SimpleEase.EASE_TYPE.SINE);

                            state++;
                        }
                    }
                    break;
            }
        }
    }
}
