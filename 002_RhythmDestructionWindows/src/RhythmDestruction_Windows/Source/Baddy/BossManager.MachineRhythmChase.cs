/*
 * Runs the machine boss's chase sequence as a state machine keyed to song time, and draws the
 * boss's eye model with the turrets and beam cannons attached to it. Each update rebuilds the
 * eye's world matrix from machineEyeRot and machineEyePosition, then pins notes 205 to 211, the
 * turrets and the cannons to that matrix. A switch on state2 moves one step forward each time
 * RhythmEngine's elapsed milliseconds pass a threshold, and starts eases in miscEase and miscEase2
 * whose CurrentLocation later states copy into the eye's position or rotation. The draw method
 * reuses extraModelsMat, so the update should run before it each frame.
 */
using System;
using System.Linq;

using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Audio;
using RhythmDestruction_Windows.Source.Map;
using RhythmDestruction_Windows.Source.Baddy.BulletManagement;
using RhythmDestruction_Windows.Source.Rhythm;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using DPSF;

namespace RhythmDestruction_Windows.Source.Baddy
{   
    public partial class BossManager
    {
        //Machine Boss Attack Functions
        public void MachineRhythmBossChaseUpdate()
        {
            // Rotation is applied around Z, then X, then Y, followed by translation. The Z term,
            // -(StartingPosition - target.Z), moves the eye by however far the camera target has
            // travelled from the engine's starting position. For example, StartingPosition 0 and
            // target Z -100 give a Z offset of -100, which keeps the eye at a fixed distance ahead
            // of the camera.
            extraModelsMat[MACHINE_EYE_INDEX] = Matrix.CreateRotationZ(machineEyeRot.Z) * Matrix.CreateRotationX(machineEyeRot.X) * Matrix.CreateRotationY(machineEyeRot.Y) *
                Matrix.CreateTranslation(machineEyePosition + new Vector3(0, 0, -(Engine3D.Instance.StartingPosition - Engine3D.Instance.GetCamera().Target.Z)));

            // Collision checks and note placement begin only once the chase has started, that is,
            // after state 0 has been passed.
            if(state2 > 0)
            { 
                CheckForExtraModelCollisions();

                //Update Note Matrix Positions
                Note tempNote = RhythmEngine.Instance.SongNotes.getNotes(205);
                // Note 205 is hidden and placed 2 units along +Z from the eye's translation, the
                // same spot used for the cannons and turrets below.
                tempNote.hiddenNote = true;
                tempNote.Position = extraModelsMat[MACHINE_EYE_INDEX].Translation + new Vector3(0, 0, 2);
                
                //First Laser Comes From Right
                tempNote = RhythmEngine.Instance.SongNotes.getNotes(206);
                // In each of these six blocks, the eye matrix is multiplied by a translation on
                // the right. In XNA's row-vector order this adds the offset in world axes after
                // the eye's rotation. The offset therefore does not spin with the eye. The Count
                // check skips notes that have no attack wall.
                if (tempNote.attackWallOnRhythm.Count > 0) { tempNote.attackWallOnRhythm[0].matrix = extraModelsMat[MACHINE_EYE_INDEX] * Matrix.CreateTranslation(new Vector3(-2, 0, 0)); }
                
                //Second Laser Comes From Middle
                tempNote = RhythmEngine.Instance.SongNotes.getNotes(207);
                if (tempNote.attackWallOnRhythm.Count > 0) { tempNote.attackWallOnRhythm[0].matrix = extraModelsMat[MACHINE_EYE_INDEX] * Matrix.CreateTranslation(new Vector3(0, 0, -1)); }
                
                //Third Laser Comes From Left
                tempNote = RhythmEngine.Instance.SongNotes.getNotes(208);
                if (tempNote.attackWallOnRhythm.Count > 0) { tempNote.attackWallOnRhythm[0].matrix = extraModelsMat[MACHINE_EYE_INDEX] * Matrix.CreateTranslation(new Vector3(2, 0, 0)); }
                
                //Fourth Laser Comes From Right
                tempNote = RhythmEngine.Instance.SongNotes.getNotes(209);
                if (tempNote.attackWallOnRhythm.Count > 0) { tempNote.attackWallOnRhythm[0].matrix = extraModelsMat[MACHINE_EYE_INDEX] * Matrix.CreateTranslation(new Vector3(-2, 0, 0)); }

                //Fifth Laser Comes From Middle
                tempNote = RhythmEngine.Instance.SongNotes.getNotes(210);
                if (tempNote.attackWallOnRhythm.Count > 0) { tempNote.attackWallOnRhythm[0].matrix = extraModelsMat[MACHINE_EYE_INDEX] * Matrix.CreateTranslation(new Vector3(0, 0, -1)); }

                //Sixth Laser Comes From Left
                tempNote = RhythmEngine.Instance.SongNotes.getNotes(211);
                if (tempNote.attackWallOnRhythm.Count > 0) { tempNote.attackWallOnRhythm[0].matrix = extraModelsMat[MACHINE_EYE_INDEX] * Matrix.CreateTranslation(new Vector3(2, 0, 0)); }
            }
            
            // Both eases are ticked before the switch, so each state reads this frame's value. A
            // finished ease is set to null, which states 2 and 17 treat as the signal that the
            // move is done.
            if (miscEase != null)
            {
                miscEase.Update();
                if (!miscEase.IsRunning) { miscEase = null; }
            }

            if (miscEase2 != null)
            {
                miscEase2.Update();
                if (!miscEase2.IsRunning) { miscEase2 = null; }
            }

            // Every cannon and turret gets the same matrix, 2 units along +Z from the eye, so they
            // all move with it.
            if (extraBeamCannons != null)
            {
                for (int i = 0; i < extraBeamCannons.Count; i++)
                {
                    extraBeamCannons[i].matrix = extraModelsMat[MACHINE_EYE_INDEX] * Matrix.CreateTranslation(new Vector3(0, 0, 2));
                }
            }

            if (extraTurrets != null)
            {
                for (int i = 0; i < extraTurrets.Count; i++)
                {
                    extraTurrets[i].matrix = extraModelsMat[MACHINE_EYE_INDEX] * Matrix.CreateTranslation(new Vector3(0, 0, 2));
                }
            }
            
            switch (state2)
            {
                case 0:
                    // State 0 waits until 154000 ms, turns off the map's bullet collision, and
                    // eases the eye 9.6 units forward along Z.
                    if (RhythmEngine.Instance.getMSecIn() > 154000)
                    {
                        Map.Map.bulletCollisionEnabled = false;
                        miscEase = CreateNewVectorEase(machineEyePosition, machineEyePosition + new Vector3(0, 0, 9.6f), 2500, 2500, 2500, SimpleEase.EASE_TYPE.QUADRIC_OUT);
                        state2++;
                    }
                    break;
                case 1:
                    // The eye follows the forward ease until 158825 ms. At that point one full
                    // turn around Y is started in miscEase2.
                    if (miscEase != null) { machineEyePosition = miscEase.CurrentLocation; }

                    if (RhythmEngine.Instance.getMSecIn() > 158825)
                    {
                        miscEase2 = CreateNewVectorEase(new Vector3(0, 0, 0), new Vector3(0, MathHelper.ToRadians(360), 0), 600, 600, 600, SimpleEase.EASE_TYPE.QUADRIC_OUT);
                        state2++;
                    }
                    break;
                case 2:
                    // This state has no time check. It advances only after miscEase2 finishes and
                    // has been set to null by the tick above.
                    if (miscEase2 != null) { machineEyeRot.Y = miscEase2.CurrentLocation.Y; }
                    else { state2++; }
                    break;
                case 3:
                    if (RhythmEngine.Instance.getMSecIn() > 161500)
                    {
                        // The spin ended at 360 degrees, which looks the same as 0. Resetting Y to
                        // 0 means later eases do not start from a full turn.
                        machineEyeRot.Y = 0;
                        // States 3 to 7 sweep the eye sideways by +4, -8, +8 and -4 on X, which
                        // sums to zero. Starting at x 0, the eye goes to 4, -4, 4 and back to 0.
                        // Each new ease starts from the current position, so a sweep that is cut
                        // short shifts every later point.
                        miscEase2 = CreateNewVectorEase(machineEyePosition, machineEyePosition + new Vector3(4, 0, 0), 500, 500, 500, SimpleEase.EASE_TYPE.SINE);
                        state2++;
                    }
                    break;
                case 4:
                    if (miscEase2 != null) { machineEyePosition = miscEase2.CurrentLocation; }

                    if (RhythmEngine.Instance.getMSecIn() > 162000)
                    {
                        miscEase2 = CreateNewVectorEase(machineEyePosition, machineEyePosition + new Vector3(-8, 0, 0), 700, 700, 700, SimpleEase.EASE_TYPE.SINE);
                        state2++;
                    }
                    break;
                case 5:
                    if (miscEase2 != null) { machineEyePosition = miscEase2.CurrentLocation; }

                    if (RhythmEngine.Instance.getMSecIn() > 162700)
                    {
                        miscEase2 = CreateNewVectorEase(machineEyePosition, machineEyePosition + new Vector3(8, 0, 0), 700, 700, 700, SimpleEase.EASE_TYPE.SINE);
                        state2++;
                    }
                    break;
                case 6:
                    if (miscEase2 != null) { machineEyePosition = miscEase2.CurrentLocation; }
                    
                    if (RhythmEngine.Instance.getMSecIn() > 163400)
                    {
                        miscEase2 = CreateNewVectorEase(machineEyePosition, machineEyePosition + new Vector3(-4, 0, 0), 400, 400, 400, SimpleEase.EASE_TYPE.SINE);
                        state2++;
                    }
                    break;
                case 7:
                    if (miscEase2 != null) { machineEyePosition = miscEase2.CurrentLocation; }

                    if (RhythmEngine.Instance.getMSecIn() > 163800)
                    {
                        // Unlike the sweeps, this ease targets the absolute position x = 16 while
                        // Y and Z are kept. At the same time, miscEase rolls the eye a full turn
                        // backwards around Z.
                        miscEase2 = CreateNewVectorEase(machineEyePosition, new Vector3(16, machineEyePosition.Y, machineEyePosition.Z), 1000, 1000, 1000, SimpleEase.EASE_TYPE.SINE);
                        miscEase = CreateNewVectorEase(new Vector3(0, 0, 0), new Vector3(0, 0, -MathHelper.ToRadians(360)), 1000, 1000, 1000, SimpleEase.EASE_TYPE.SINE);
                        state2++;
                    }
                    break;
                case 8:
                    // Only the Z component of the roll ease is copied, so the X and Y rotation
                    // stay as they are.
                    if (miscEase2 != null) { machineEyePosition = miscEase2.CurrentLocation; }
                    if (miscEase != null) { machineEyeRot.Z = miscEase.CurrentLocation.Z; }
                    
                    if (RhythmEngine.Instance.getMSecIn() > 166200)
                    {
                        // The move back is relative, -16 on X, so the eye returns to x 0 only if
                        // it reached 16. The roll eases from its current value back to zero.
                        miscEase2 = CreateNewVectorEase(machineEyePosition, machineEyePosition + new Vector3(-16, 0, 0), 1000, 1000, 1000, SimpleEase.EASE_TYPE.SINE);
                        miscEase = CreateNewVectorEase(machineEyeRot, new Vector3(0, 0, 0), 1000, 1000, 1000, SimpleEase.EASE_TYPE.SINE);
                        state2++;
                    }
                    break;
                case 9:
                    if (miscEase2 != null) { machineEyePosition = miscEase2.CurrentLocation; }
                    if (miscEase != null) { machineEyeRot.Z = miscEase.CurrentLocation.Z; }
                    
                    if (RhythmEngine.Instance.getMSecIn() > 168500)
                    {
                        // States 9 to 11 sweep the eye by +4, -8 and +4 on X, which again sums to
                        // zero.
                        miscEase2 = CreateNewVectorEase(machineEyePosition, machineEyePosition + new Vector3(4, 0, 0), 500, 500, 500, SimpleEase.EASE_TYPE.SINE);
                        state2++;
                    }
                    break;
                case 10:
                    if (miscEase2 != null) { machineEyePosition = miscEase2.CurrentLocation; }

                    if (RhythmEngine.Instance.getMSecIn() > 169000)
                    {
                        miscEase2 = CreateNewVectorEase(machineEyePosition, machineEyePosition + new Vector3(-8, 0, 0), 700, 700, 700, SimpleEase.EASE_TYPE.SINE);
                        state2++;
                    }
                    break;
                case 11:
                    if (miscEase2 != null) { machineEyePosition = miscEase2.CurrentLocation; }

                    if (RhythmEngine.Instance.getMSecIn() > 169700)
                    {
                        miscEase2 = CreateNewVectorEase(machineEyePosition, machineEyePosition + new Vector3(4, 0, 0), 500, 500, 500, SimpleEase.EASE_TYPE.SINE);
                        state2++;
                    }
                    break;
                case 12:
                    if (miscEase2 != null) { machineEyePosition = miscEase2.CurrentLocation; }

                    if (RhythmEngine.Instance.getMSecIn() > 170500)
                    {
                        // This starts another backward roll. State 13 copies the whole vector into
                        // machineEyeRot, so X and Y are set to the ease's zeros too, not only Z.
                        miscEase = CreateNewVectorEase(new Vector3(0, 0, 0), new Vector3(0, 0, -MathHelper.ToRadians(360)), 800, 800, 800, SimpleEase.EASE_TYPE.SINE);
                        state2++;
                    }
                    break;
                case 13:
                    if (miscEase != null) { machineEyeRot = miscEase.CurrentLocation; }

                    if (RhythmEngine.Instance.getMSecIn() > 173400)
                    {
                        // The eye moves to the absolute position x = -13 while rolling forward
                        // around Z. State 14 then moves it +13 on X and eases the roll back to
                        // zero.
                        miscEase2 = CreateNewVectorEase(machineEyePosition, new Vector3(-13, machineEyePosition.Y, machineEyePosition.Z), 700, 700, 700, SimpleEase.EASE_TYPE.SINE);
                        miscEase = CreateNewVectorEase(new Vector3(0, 0, 0), new Vector3(0, 0, MathHelper.ToRadians(360)), 700, 700, 700, SimpleEase.EASE_TYPE.SINE);
                        state2++;
                    }
                    break;
                case 14:
                    if (miscEase2 != null) { machineEyePosition = miscEase2.CurrentLocation; }
                    if (miscEase != null) { machineEyeRot.Z = miscEase.CurrentLocation.Z; }
                    
                    if (RhythmEngine.Instance.getMSecIn() > 174900)
                    {
                        miscEase2 = CreateNewVectorEase(machineEyePosition, machineEyePosition + new Vector3(13, 0, 0), 700, 700, 700, SimpleEase.EASE_TYPE.SINE);
                        miscEase = CreateNewVectorEase(machineEyeRot, new Vector3(0, 0, 0), 700, 700, 700, SimpleEase.EASE_TYPE.SINE);
                        state2++;
                    }
                    break;
                case 15:
                    if (miscEase2 != null) { machineEyePosition = miscEase2.CurrentLocation; }
                    if (miscEase != null) { machineEyeRot.Z = miscEase.CurrentLocation.Z; }
                    
                    if (RhythmEngine.Instance.getMSecIn() > 176400)
                    {
                        // This is a final backward roll, applied through Z only in state 16.
                        miscEase = CreateNewVectorEase(new Vector3(0, 0, 0), new Vector3(0, 0, -MathHelper.ToRadians(360)), 800, 800, 800, SimpleEase.EASE_TYPE.SINE);
                        state2++;
                    }
                    break;
                case 16:
                    if (miscEase != null) { machineEyeRot.Z = miscEase.CurrentLocation.Z; }

                    if (RhythmEngine.Instance.getMSecIn() > 178000)
                    {
                        // Removing the beam cannons means neither the positioning loop nor the
                        // draw loop handles them after this point. The eye then eases 16 units
                        // back along Z with a quadric-in curve.
                        extraBeamCannons.Clear();
                        miscEase2 = CreateNewVectorEase(machineEyePosition, machineEyePosition + new Vector3(0, 0, -16.0f), 2000, 2000, 2000, SimpleEase.EASE_TYPE.QUADRIC_IN);
                        state2++;
                    }
                    break;
                case 17:
                    if (miscEase2 != null) 
                    { 
                        machineEyePosition = miscEase2.CurrentLocation; 
                    }
                    else
                    {
                        // After the retreat, the eye snaps to a fixed spot, pending rhythm events
                        // are cleared, and state2 becomes 18. No case matches 18, so the switch
                        // stops acting. The matrix update and note pinning above keep running,
                        // because state2 is still above 0.
                        machineEyePosition = new Vector3(0.25f, 0, -695);
                        RhythmEngine.Instance.ClearEvents();
                        state2++;
                    }
                    break;
            }
        }

        public void MachineRhythmBossChaseDraw()
        {
            // The eye's texture is found through its model's materialIndex in MediaManager's lists
            // and is cast to RDTexture to get its material.
            RDTexture temp = (RDTexture)MediaManager.Instance.RDTextures[MediaManager.Instance.ModelList[extraModels[MACHINE_EYE_INDEX]].materialIndex];
            // This draws the eye with the matrix built by the chase update.
            Engine3D.Instance.DrawModel(extraModels[MACHINE_EYE_INDEX], temp.material, extraModelsMat[MACHINE_EYE_INDEX], 1, false, false);

            if (extraTurrets != null)
            {
                for (int i = 0; i < extraTurrets.Count; i++)
                {
                    // Turrets are handled in the draw pass by calling Update(true), and only those
                    // whose draw flag is set.
                    if (extraTurrets[i].draw && i < extraTurrets.Count) { extraTurrets[i].Update(true); }
                }
            }

            if (extraBeamCannons != null)
            {
                for (int i = 0; i < extraBeamCannons.Count; i++)
                {
                    // Beam cannons follow the same rule. After state 16 clears the list, this loop
                    // does nothing.
                    if (extraBeamCannons[i].draw && i < extraBeamCannons.Count) { extraBeamCannons[i].Update(true); }
                }
            }
        }
    }
}
