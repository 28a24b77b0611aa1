/*
 * Holds the shared state of the current level's boss and runs the steps that every boss level has
 * in common. Setup goes in order: AddTurret and AddBeamCannon record a gun type for each slot,
 * then SetBoss hands each of the boss model's turret positions to either the turret list or the
 * beam list by that slot's type. Each frame, Update decides defeat and deactivation, drives the
 * eases and the light, checks extra-model hits and then calls the routine for the loaded level by
 * its file name. Draw places the turrets and beam cannons on the boss's current transform and
 * ticks them, and Shutdown releases them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Baddy.BulletManagement;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Map;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.Player;
using RhythmDestruction_Windows.Source.Menu;
using RhythmDestruction_Windows.Source.UI;

namespace RhythmDestruction_Windows.Source.Baddy
{
    public partial class BossManager
    {
        VectorEase easeRot;
        VectorEase easePos;
        VectorEase miscEase;
        VectorEase miscEase2;
        /// <summary>
        /// Null means no boss is set, so Update and Draw return at once. SetBoss assigns it only
        /// while it is still null.
        /// </summary>
        public Wall bossRef = null;
        public bool active = false;
        bool destroyed = false;
        Vector3 rotation = new Vector3();
        List<Turret> turrets = new List<Turret>();
        public List<Turret> extraTurrets = new List<Turret>();
        /// <summary>
        /// One entry per slot of the boss model's turretPositions, saying whether that slot holds a
        /// beam cannon or a surrounding turret.
        /// </summary>
        List<BulletManagement.Turret.GunType> turretTypes;
        /// <summary>
        /// Filled by SetBoss in slot order. Draw pairs turrets[i] with turretPos[i] by index, so
        /// the i-th turret added takes the i-th non-beam slot.
        /// </summary>
        List<Vector3> turretPos = new List<Vector3>();
        List<BeamCannon> beamCannons = new List<BeamCannon>();
        /// <summary>
        /// extraModels and extraModelsMat are parallel lists. AddExtraModel appends to both so that
        /// index j refers to the same model in each.
        /// </summary>
        List<int> extraModels = new List<int>();
        List<Matrix> extraModelsMat = new List<Matrix>();
        List<Vector3> beamCannonsPos = new List<Vector3>();
        public List<BeamCannon> extraBeamCannons = new List<BeamCannon>();
        PointLight light;
        VectorEase pipesEase;
        int state = 0;
        /// <summary>
        /// Stays -1 until the boss is destroyed. It then holds an Environment.TickCount deadline in
        /// milliseconds.
        /// </summary>
        int timer = -1;
        int state2 = 0;
        Vector3 lightPosition = new Vector3(0, 3, 0);
        bool alwaysForwardFacing = false;
        /// <summary>
        /// Milliseconds after the last boss note before the boss may go inactive.
        /// </summary>
        float bossDeactivationTimer = 4500f;
        float fluff = 0f;
        bool setupBallPositions = true;
        float ballRotater = 0, tailSpin = 0;
        bool ballExploded = false;
        float circleSize = 10f;
        float startingAngle = 270f;
        Vector3 circleCenter = Vector3.Zero;
        public bool lastHitDecidedVictory = false;
        bool hidingDupe = false;
        float targetSpinAngle = 0f;
        float startSpinningTime = -1f;
        /// <summary>
        /// Angles are converted to radians once, when the object is built.
        /// </summary>
        float[] spinDirection =
        {
            MathHelper.ToRadians(320), MathHelper.ToRadians(75), MathHelper.ToRadians(230),
            MathHelper.ToRadians(100), MathHelper.ToRadians(330), MathHelper.ToRadians(140),
            MathHelper.ToRadians(0)
        };
        int curSpin = 0;
        List<Flame> flames = new List<Flame>();
        Matrix armMat1 = Matrix.CreateTranslation(0, 0, -1.25f);
        Matrix armMat2 = Matrix.CreateTranslation(0, 0, 1.25f);
        float lastRot1 = 0;
        public bool stayedCloseToBoss = false;
        public bool diedDuringBoss = false;
        float ybtrArm1Rot = 30, ybtrArm2Rot = -30;
        //machinerhythm boss
        int MACHINE_EYE_INDEX = 0;
        Vector3 machineEyePosition = new Vector3(0, 0, -19), machineEyeRot = new Vector3(0, 0, 0);
        bool pipesMoving = false;
        bool pipesRetracting = false;
        float pipeRetractVal1 = 0f, pipeRetractVal2 = 0f;
        float rad60 = MathHelper.ToRadians(60);

        public BossManager()
        {
            turretTypes = new List<BulletManagement.Turret.GunType>();

        }

        //used to clear up anything
        public void Shutdown()
        {
            // Beam cannons are shut down and flame particle systems destroyed before their lists
            // are cleared. Turret lists are only cleared.
            turrets.Clear();
            for (int i = 0; i < extraBeamCannons.Count; i++)
            {
                extraBeamCannons[i].Shutdown();
            }
            extraBeamCannons.Clear();
            extraTurrets.Clear();
            for (int i = 0; i < beamCannons.Count; i++)
            {
                beamCannons[i].Shutdown();
                
            }
            beamCannons.Clear();
            for (int i = 0; i < flames.Count; i++)
            {
                flames[i].firePS.Destroy();
                flames[i].firePS = null;
            }
            flames.Clear();
        }

        public void AddExtraModel(int modelIndex)
        {
            // Every model index gets an identity matrix alongside it, so the two lists keep the
            // same length.
            extraModels.Add(modelIndex);
            extraModelsMat.Add(Matrix.Identity);
        }

        //adds a new turret
        public void AddTurret(Turret turret, int index)
        {
            // With -1 the type is appended as the next slot. Otherwise the list is padded with
            // SURROUNDING up to the index and that slot is set. For example, with Count 1 and
            // index 3, entries 1 to 3 are added and slot 3 is set. The turret itself is always
            // appended to turrets, whatever the index.
            if (index == -1)
            {
                turretTypes.Add(BulletManagement.Turret.GunType.SURROUNDING);
            }
            else
            {
                while (index >= turretTypes.Count)
                {
                    turretTypes.Add(BulletManagement.Turret.GunType.SURROUNDING);
                }
                turretTypes[index] = BulletManagement.Turret.GunType.SURROUNDING;
            }
            
            turrets.Add(turret);
        }

        //adds a turret pos
        public void SetTurretPos(Vector3 pos)
        {
            turretPos.Add(pos);
        }

        //adds a beam pos
        public void SetBeamPos(Vector3 pos)
        {
            beamCannonsPos.Add(pos);
            
        }

        //adds a new beamcannon
        public void AddBeamCannon(BeamCannon bc, int index)
        {
            if (index == -1)
            {
                turretTypes.Add(BulletManagement.Turret.GunType.BEAMCANNON);
            }
            else
            {
                // Gaps below the index are filled with SURROUNDING before the slot is marked
                // BEAMCANNON.
                while (index >= turretTypes.Count)
                {
                    turretTypes.Add(BulletManagement.Turret.GunType.SURROUNDING);
                }
                turretTypes[index] = BulletManagement.Turret.GunType.BEAMCANNON;
            }
            beamCannons.Add(bc);
            
        }

        //set the boss
        public void SetBoss(ref Wall bossReference)
        {
            // Runs only for the first boss given. Types must already be registered, because model
            // slots at or past turretTypes.Count receive no position.
            if (bossRef == null)
            {
                bossRef = bossReference;
                for (int i = 0; i < MediaManager.Instance.ModelList[bossRef.modelIndex].turretPositions.Count; i++)
                {
                    if (i < turretTypes.Count)
                    {
                        if (turretTypes[i] == Turret.GunType.BEAMCANNON)
                        {
                            SetBeamPos(MediaManager.Instance.ModelList[bossRef.modelIndex].turretPositions[i]);
                        }
                        else
                        {
                            SetTurretPos(MediaManager.Instance.ModelList[bossRef.modelIndex].turretPositions[i]);
                        }
                    }
                }
            }
        }

        //updates the boss
        public void Update()
        {
            if (bossRef == null)
                return;
            // The boss counts as defeated once destroyed parts and shots together use up a budget
            // of 1. For example, a worth of 0.25 with 3 parts destroyed leaves 0.25, and shots
            // adding 0.25 bring it to 0, which is defeat.
            RhythmEngine.Instance.bossDefeated = (1 - RhythmEngine.Instance.SongNotes.bossNotesWorth * RhythmEngine.Instance.bossPartsDestroyed
                - RhythmEngine.Instance.bossPartsShot * RhythmEngine.Instance.GetBossShotAmount()) <= 0;
            // Once the last boss note has passed, the player's automatic fire is switched off.
            if (RhythmEngine.Instance.getMSecIn() > RhythmEngine.Instance.SongNotes.lastBossNoteMS)
            {
                GameEngine.Instance.GetPlayer().CAN_FIRE_AUTO = false;
                if (RhythmEngine.Instance.getMSecIn() > RhythmEngine.Instance.SongNotes.lastBossNoteMS + bossDeactivationTimer)
                {
                    // The boss goes inactive only after the extra delay and only once every ease
                    // has finished and been nulled below.
                    if (easeRot == null && easePos == null && miscEase == null && miscEase2 == null)
                    {
                        active = false;
                        return;
                    }
                }
            }
            // Handles destruction once: it needs a defeat and at least 50 ms past the last boss
            // note. The light is removed, and the timer is set 100 to 1200 ms ahead.
            if (!destroyed && RhythmEngine.Instance.bossDefeated && RhythmEngine.Instance.getMSecIn()
                > RhythmEngine.Instance.SongNotes.lastBossNoteMS + 50)
            {
                Engine3D.Instance.RemoveLight(ref light);
                light = null;
                destroyed = true;
                //set up timer
                timer = Environment.TickCount + (int)Helper.Helper.RandomBetween(100, 1200);
            }
            // Creates the light on the first frame with a boss, or again if it is missing while
            // the boss still stands. The destroyed flag stops it from coming back after defeat.
            if (!destroyed && light == null)
            {
                light = new PointLight(Vector4.Zero);
                light.Range = 18;
                light.Falloff = 1.5f;
                light.Color = Color.LightBlue.ToVector4();
                Engine3D.Instance.AddLight(ref light);
            }
            for (int i = 0; i < flames.Count; i++)
            {
                flames[i].Update();
            }
            // Each ease is advanced and dropped to null when it finishes. Those nulls are what the
            // deactivation check above waits for.
            if (easeRot != null)
            {
                easeRot.Update();
                if (!easeRot.IsRunning)
                    easeRot = null;
            }
            if (easePos != null)
            {
                easePos.Update();
                if (!easePos.IsRunning)
                    easePos = null;
            }
            if (miscEase != null)
            {
                miscEase.Update();
                if (!miscEase.IsRunning)
                    miscEase = null;
            }
            if (miscEase2 != null)
            {
                miscEase2.Update();
                if (!miscEase2.IsRunning)
                    miscEase2 = null;
            }
            // Only eases still running after their update are copied onto the boss's position and
            // rotation.
            if (easePos != null)
            {
                bossRef.matrix.Translation = easePos.CurrentLocation;
            }
            if (easeRot != null)
            {
                bossRef.rot = easeRot.CurrentLocation;
            }
            if (light != null)
            {
                // Keeps the light at the boss's translation plus lightPosition, which is 3 units
                // above it by default.
                light.Position = new Vector4(bossRef.matrix.Translation.X + lightPosition.X,
                    bossRef.matrix.Translation.Y + lightPosition.Y,
                    bossRef.matrix.Translation.Z + lightPosition.Z, 1);
            }
            // Extra-model hits are checked before the level routine runs, on the matrices left
            // from the previous frame.
            CheckForExtraModelCollisions();
            // Any level name not listed here gets only the shared logic above.
            switch (LevelManager.Instance.loadedLevel.fileName)
            {
                case "Supremacy":
                    UpdateSupremacyBoss();
                    break;
                case "Dynamo":
                    UpdateDynamoBoss();
                    break;
                case "Esperanza":
                    EsperanzaBoss();
                    break;
                case "LandOfTheLost":
                    LandOfTheLostBoss();
                    break;
                case "Oasis":
                    OasisBoss();
                    break;
                case "Tempo":
                    TempoBoss();
                    break;
                case "TheMessage":
                    TheMessageBoss();
                    break;
                case "Who":
                    WhoBoss();
                    break;
                case "YouBringTheRain":
                    YBTRBoss();
                    break;
                case "MachineRhythm":
                    MachineRhythmBoss();
                    break;
            }
        }

        //returns Vector3.Zero, or an upward offset if pos collides with the boss
        public Vector3 CheckForCollision(Vector3 pos)
        {
            // Needs bossRef to be set. A hit returns an upward push of 2 units.
            Wall check = bossRef;
            Matrix mat = check.matrix;
            int modelToCheck = check.modelIndex;
            Vector3 toReturn = new Vector3(0, 2, 0);
            // On this level the test uses the first extra model instead of the boss. Its height is
            // flattened to 0 for the test and added to the push instead.
            if (LevelManager.Instance.loadedLevel.fileName == "MachineRhythm")
            {
                mat = extraModelsMat[0];
                mat.Translation = new Vector3(mat.Translation.X, 0, mat.Translation.Z);
                toReturn = new Vector3(0, extraModelsMat[0].Translation.Y + 2, 0);
                modelToCheck = extraModels[0];
            }
            //get rotation of wall 
            Matrix rot = Matrix.Identity;
            // Builds the same Z, then X, then Y rotation order that Draw uses for the turrets.
            rot = Matrix.CreateRotationZ(check.rot.Z);
            rot *= Matrix.CreateRotationX(check.rot.X);
            rot *= Matrix.CreateRotationY(check.rot.Y);
            //create matrix for whole model
            for (int i = 0; i < MediaManager.Instance.ModelList[modelToCheck].collisionGroups.Count; i++)
            {
                // Each group's first sphere is a coarse test. Its center is the origin carried
                // through the sphere scale, the group matrix, the boss rotation and the boss
                // scale, then moved to the model's position.
                Matrix temp = MediaManager.Instance.ModelList[modelToCheck].collisionGroups[i][0].matrix;
                temp = Matrix.CreateScale(MediaManager.Instance.ModelList[modelToCheck].collisionGroups[i][0].radius) * temp
                * rot * Matrix.CreateScale(check.scale);
                temp.Translation += mat.Translation;
                Vector3 transform = Vector3.Transform(Vector3.Zero, temp);
                // The hit radius scales with the boss. For example, radius 1.5 at scale 2 hits
                // within 3 units.
                if (Vector3.Distance(pos, transform) < MediaManager.Instance.ModelList[modelToCheck].collisionGroups[i][0].radius
                    * check.scale)
                {
                    // A group with one sphere counts as a hit on the coarse test. Otherwise one of
                    // its remaining spheres must also contain the point.
                    if (MediaManager.Instance.ModelList[modelToCheck].collisionGroups[i].Count == 1)
                    {
                        return toReturn;
                    }
                    else
                    {
                        for (int j = 1; j < MediaManager.Instance.ModelList[modelToCheck].collisionGroups[i].Count; j++)
                        {

                            Matrix temp2 = Matrix.CreateScale(MediaManager.Instance.ModelList[modelToCheck].collisionGroups[i][j].radius) *
                                MediaManager.Instance.ModelList[modelToCheck].collisionGroups[i][j].matrix * rot * Matrix.CreateScale(check.scale);
                            temp2.Translation += mat.Translation;
                            transform = Vector3.Transform(Vector3.Zero, temp2);
                            if (Vector3.Distance(pos, transform) < MediaManager.Instance.ModelList[modelToCheck].collisionGroups[i][j].radius
                                * check.scale)
                            {
                                return toReturn;
                            }
                        }
                    }
                }
            }
            return Vector3.Zero;
        }

        public void CheckForExtraModelCollisions()
        {
            // Tests the player ship against each extra model's own matrix, without the boss
            // rotation or scale.
            Vector3 shipPos = GameEngine.Instance.GetPlayer().shipWorldPos;
            for (int j = 0; j < extraModels.Count; j++)
            {
                ModelObject toCheck = MediaManager.Instance.ModelList[extraModels[j]];
                for (int i = 0; i < toCheck.collisionGroups.Count; i++)
                {

                    Matrix temp = toCheck.collisionGroups[i][0].matrix;
                    temp = Matrix.CreateScale(toCheck.collisionGroups[i][0].radius) * temp
                        * extraModelsMat[j];
                    // The threshold adds the ship size to the sphere radius, so a sphere of radius
                    // 2 hits when the ship's center is within SIZE + 2.
                    if (Vector3.Distance(shipPos, temp.Translation) < PlayerContainer.SIZE + toCheck.collisionGroups[i][0].radius)
                    {
                        if (toCheck.collisionGroups[i].Count == 1)
                        {
                            GameEngine.Instance.DestroyPlayer();
                        }
                        else
                        {
                            for (int k = 1; k < toCheck.collisionGroups[i].Count; k++)
                            {

                                Matrix temp2 = Matrix.CreateScale(toCheck.collisionGroups[i][k].radius) *
                                    toCheck.collisionGroups[i][k].matrix * extraModelsMat[j];
                                if (Vector3.Distance(shipPos, temp2.Translation) < PlayerContainer.SIZE +
                                    toCheck.collisionGroups[i][k].radius)
                                {
                                    GameEngine.Instance.DestroyPlayer();
                                    // The break ends only the inner sphere loop, so later groups
                                    // and models are still tested and can call DestroyPlayer
                                    // again.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        //creates a new vector ease thing and sets it up to run
        public VectorEase CreateNewVectorEase(Vector3 curPos, Vector3 newPos, float timeX, float timeY, float timeZ, SimpleEase.EASE_TYPE easeType)
        {
            // The ease starts at once, with a separate duration for each axis.
            VectorEase toReturn = new VectorEase();
            toReturn.easeType = easeType;
            toReturn.Start(curPos, newPos, timeX, timeY, timeZ);
            return toReturn;
        }

        //draws the boss
        public void Draw()
        {
            if (bossRef == null)
                return;
            for (int i = 0; i < extraModels.Count; i++)
            {
                // Looks up each extra model's material through the texture list, using the model's
                // materialIndex, and draws the model at its stored matrix.
                RDTexture texture = (RDTexture)MediaManager.Instance.RDTextures[MediaManager.Instance.ModelList[extraModels[i]].materialIndex];
                Engine3D.Instance.DrawModel(extraModels[i], texture.material, extraModelsMat[i], 1f, false, false);
            }
            for (int i = 0; i < flames.Count; i++)
            {
                flames[i].Draw();
            }
            for (int i = 0; i < turrets.Count; i++)
            {
                // Turrets without a matching slot position are skipped.
                if (turrets[i].draw && i < turretPos.Count)
                {
                    // The slot offset is scaled, rotated Z, X, Y with the boss and then moved to
                    // the boss's position, so turrets follow the boss as it turns.
                    Matrix mat = Matrix.CreateTranslation(turretPos[i]) * Matrix.CreateScale(bossRef.scale)
                        * Matrix.CreateRotationZ(bossRef.rot.Z) * Matrix.CreateRotationX(bossRef.rot.X)
                        * Matrix.CreateRotationY(bossRef.rot.Y) * Matrix.CreateTranslation(bossRef.matrix.Translation);
                    turrets[i].matrix = mat;
                    for (int j = 0; j < turrets[i].guns.Count; j++)
                    {
                        // Guns take the boss's yaw in whole degrees. Beam cannons below take the
                        // negative yaw in radians.
                        turrets[i].guns[j].angleOffset = (int)MathHelper.ToDegrees(bossRef.rot.Y);
                    }
                    turrets[i].Update(true);
                }
            }
            if (beamCannons != null)
            {
                for (int i = 0; i < beamCannons.Count; i++)
                {
                    
                    if (beamCannons[i].draw && i < beamCannonsPos.Count)
                    {
                        Matrix mat = Matrix.CreateTranslation(beamCannonsPos[i]) * Matrix.CreateScale(bossRef.scale)
                        * Matrix.CreateRotationZ(bossRef.rot.Z) * Matrix.CreateRotationX(bossRef.rot.X)
                        * Matrix.CreateRotationY(bossRef.rot.Y) * Matrix.CreateTranslation(bossRef.matrix.Translation);
                        beamCannons[i].matrix = mat;
                        beamCannons[i].angleOffset = -bossRef.rot.Y;
                        beamCannons[i].Update(true);
                    }
                }
            }
            // Extra beam cannons and extra turrets are not placed on the boss here. They keep
            // whatever matrices they already have.
            if (extraBeamCannons != null)
            {
                for (int i = 0; i < extraBeamCannons.Count; i++)
                {
                    if (extraBeamCannons[i].draw && i < extraBeamCannons.Count)
                    {
                        extraBeamCannons[i].Update(true);
                    }
                }
            }
            if (extraTurrets != null)
            {
                for (int i = 0; i < extraTurrets.Count; i++)
                {
                    if (extraTurrets[i].draw && i < extraTurrets.Count)
                    {
                        extraTurrets[i].Update(true);
                    }
                }
            }
        }

        void ShowBonusPoints()
        {
            // Awards 10000 points and shows them at the boss's screen position, moved 70 pixels
            // left.
            RhythmEngine.Instance.AddPoints(10000);
            Hud.Instance.ShowBonusPoints(Engine3D.Instance.Point3DToScreen2D(
                Vector3.Transform(Vector3.Zero, bossRef.matrix)) - new Vector2(70, 0), 10000);
        }
    }
}
