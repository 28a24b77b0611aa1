/*
 * A Note is a timed rhythm target that is also an enemy moving through the 3D scene. Initialize
 * copies setup from the baddy template chosen by BaddyID, so BaddyID, NoteColor and ButtonID must
 * be set before it runs. Each frame, Update waits until MSToSpawn, then activates the AI path and
 * trails, steers the note, tracks held buttons, checks player collision and retires the note once
 * it leaves the screen after its beat. setNoteRing draws the shrinking timing ring and turns any
 * grade still missing 200 ms after the beat into a MISS. Destroy then produces explosions,
 * powerups and, for hold notes, the score, using the grade fields that the grading methods stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RhythmDestruction_Windows.Source.AI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Baddy;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Baddy.BulletManagement;
using RhythmDestruction_Windows.Source.Map;
using RhythmDestruction_Windows.Source.Helper;

namespace RhythmDestruction_Windows.Source.Rhythm
{
    public class Note : BaseEntity
    {
        #region Constructor
        /// <summary>
        /// Sets per-note defaults. The hit and movement logic relies on these starting values: both
        /// grades begin as the NO_GRADE sentinel, offsets begin at 200 ms and secondButtonId is -1,
        /// which marks a single-button note.
        /// </summary>
        public Note()
        {
            Destroyed = false;
            // NO_GRADE (9999) is larger than every real grade. Checks such as grade < MISS
            // therefore treat an ungraded note the same as a missed one.
            grade = NO_GRADE;
            draw = true;
            aiPath = new AI_Path();
            iconAlpha = 0.0f;
            last20Locations = new List<Vector2>();
            secondButtonId = -1;
            // 200 equals MISS_TIMING, so a note that is never hit still carries a miss-sized
            // offset.
            msecOff = 200;
            mSecondaryOff = 200;
            secondButtonGrade = NO_GRADE;
            curHoldFrame = 0;
            shadowPos = new Vector2(18, 18);
            delayMovementTillAfterBeat = false;
            
            drawShadow = true;
            RhythmInSite = false;
        }
        #endregion constructor

        #region Methods
        /// <summary>
        /// Init funct.
        /// </summary>
        public void Initialize()
        {
            // Only the template's first model index is stored. Destroy later reads
            // ModelList[modelIndex] to place hold-note explosions.
            modelIndex = BaddyManager.Instance.getEnemyFromList(BaddyID).modelIndex[0];
            modelObject = MediaManager.Instance.ModelList[modelIndex];

            // Set the note color
            switch (noteColor)
            {
                case 0:
                    ringColor = new Color(58, 255, 2);
                    break;
                case 1:
                    ringColor = new Color(254, 19, 6);
                    break;
                case 2:
                    ringColor = Color.Purple;
                    break;
                case 3:
                    ringColor = Color.Yellow;
                    break;
            }

            // Stealth baddies start faint. Update raises alpha by 0.05 per frame from 800 ms
            // before the beat while it is below 1, so 0.2 needs about 16 frames.
            if (baddyID == BaddyManager.STEALTH_ID)
            {
                alpha = 0.2f;
            }

            // A new Gun is built from each template gun and appended to this note's list. The list
            // is never cleared here, so a second Initialize call would add the guns again.
            for (int i = 0; i < BaddyManager.Instance.getEnemyFromList(baddyID).guns.Count; i++)
            {
                Gun g = BaddyManager.Instance.getEnemyFromList(baddyID).guns[i];
                Gun newGun = new Gun(g);
                guns.Add(newGun);
            }

            // Explody bits drop their authored path nodes and chase the player. Update still runs
            // the movement branch for this ID even though its node list is empty.
            if (baddyID == BaddyManager.EXPLODYBITS_ID)
            {
                aiPath.ai_nodes.Clear();
                aiPath.SetChasePlayer(true);
            }

            // The light starts with zero color and range 15. Update moves it to the note's
            // position, and Destroy removes it from the engine.
            light = new PointLight(Vector4.Zero);
            light.Range = 15.0f;
            light.Falloff = 1.0f;
            light.Color = new Vector4(0f,0f,0f, 0f);

            // ButtonID 0 to 3 picks the trail color. Update and Destroy use the same per-button
            // table, and other IDs leave trailColor at its default.
            switch (ButtonID)
            {
                case 0:
                    trailColor = new Color(85, 225, 255);
                    break;
                case 1:
                    trailColor = new Color(15, 150, 00);
                    break;
                case 2:
                    trailColor = new Color(128, 77, 25);
                    break;
                case 3:
                    trailColor = new Color(255, 60, 0);
                    break;
            }
        }

        public int getGrade()
        {
            return grade;
        }

        public int getSecondNoteGrade()
        {
            return secondButtonGrade;
        }

        /// <summary>
        /// Fades the note's icon in or out and returns which icon should be drawn.
        /// </summary>
        /// <param name="curMsec"></param>
        /// <returns></returns>
        public IconState getCanDrawIcon(double curMsec)
        {
            if (iconVisible)
            {
                if ((curMsec >= msecIntoSong + 1300 && BaddyID != BaddyManager.HOLD_ID) || 
                    (BaddyID == BaddyManager.HOLD_ID && curMsec >= msecIntoSong + holdLength + 1300))
                {
                    // Nothing clamps the fade-out, so iconAlpha can drop below zero. The iconAlpha
                    // > 0 test below still hides the indicator once that happens.
                    iconAlpha -= 0.05f * GameEngine.GetSpeedOffset();
                }
                else if (curMsec > msecIntoSong - 1300)
                {
                    // The fade-in is capped at 1. At a speed offset of 1 it reaches 1 after about
                    // 17 calls.
                    iconAlpha = Math.Min(iconAlpha + 0.06f * GameEngine.GetSpeedOffset(), 1);
                }
            }
            else
            {
                iconAlpha = 0;
            }

            // A negative difference means the beat is already past. Such a note keeps the
            // Indicator state until its alpha fades out.
            if (msecIntoSong - curMsec <= 1300 && iconAlpha > 0)
            {
                iconState = IconState.Indicator;
            }
            else if (msecIntoSong - curMsec > 2000)
            {
                iconState = IconState.Reticle;
            }
            else
            {
                iconState = IconState.None;
            }

            return iconState;
        }

        /// <summary>
        /// This is true from the exact beat time onward, judged by the rhythm engine's current song
        /// position.
        /// </summary>
        public bool HasNoteTimingPassed()
        {
            return (RhythmEngine.Instance.getMSecIn() >= MSIntoSong);
        }

        /// <summary>
        /// Determines if the coordinates of the note are in world space or on
        /// screen space.
        /// </summary>
        /// <returns></returns>
        public bool IsWorldCoord()
        {
            // Only the value 1 counts as world space. Every other value means screen space.
            if (worldCoord == 1)
                return true;
            else
                return false;
        }

        public int getWidth()
        {
            return BaddyManager.Instance.getEnemyFromList(baddyID).width;
        }

        public int getHeight()
        {
            return BaddyManager.Instance.getEnemyFromList(baddyID).height;
        }

        /// <summary>
        /// Integer division truncates odd sizes, so a width of 35 gives an origin X of 17.
        /// </summary>
        public Vector2 getOrigin()
        {
            return new Vector2(getWidth() / 2, getHeight() / 2);
        }

        /// <summary>
        /// This holds the position from the previous moved frame. Update passes it to aiPath.Update
        /// and uses it to work out forwardNormal.
        /// </summary>
        private Vector3 lastPosition = new Vector3(0, 0, 0);

        /// <summary>
        /// aiPath.Update receives this by reference. setNoteRing clears it when the ring appears,
        /// unless movement is delayed, and Update clears it 500 ms after the beat for delayed
        /// notes.
        /// </summary>
        private bool stopMoving = false;

        private bool indicatorDrawn = false;

        public static int MAX_PROX_BONUS = 25;

        /// <summary>
        /// This static value is shared by every note and multiplies the steering strength in
        /// Update.
        /// </summary>
        public static float TURNSPEEDMOD = 1f;
        
        private float scale = 1;

        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        /// <summary>
        /// Filled in Initialize with this note's own Gun objects and advanced by GunUpdate.
        /// </summary>
        private List<Gun> guns = new List<Gun>();

        /// <summary>
        /// When this is nonzero, Draw offsets the model by the camera target minus this value. When
        /// it is zero, no offset is added.
        /// </summary>
        private Vector3 scrollWithScreenOffset = Vector3.Zero;

        /// <summary>
        /// While this list holds walls, the note acts through them. Update skips light, collision
        /// and movement, Draw skips the model, and hold-note completion and Destroy use the first
        /// wall's position.
        /// </summary>
        public List<Wall> attackWallOnRhythm = new List<Wall>();
        public List<int> wallToAttackID = new List<int>();

        public int chainDelay = 0;
        public bool AsteroidNotePassed = false;

        /// <summary>
        /// This is the initial push for explody bits. Update moves the bits by it and makes it
        /// decay while more than 250 ms remain before the beat.
        /// </summary>
        public Vector3 forcedVelocity = Vector3.Zero;

        public int noteScore = 0; //used for hyper combos/notes.
        public int numInGroup = 0; //used for hyper combos/notes.
        public bool lastInGroup = false;

        public bool hyperNoteSeen = false;
        /// <summary>
        /// This is the heading locked by explody bits in the last 500 ms before the beat. Once it
        /// is set, it replaces the computed direction every frame.
        /// </summary>
        private Vector3 forwardNormalFixed = Vector3.Zero;

        public Vector2 ForwardNormal
        {
            get { return forwardNormal; }
        }

        public Vector2 PrevForwardNormal
        {
            get { return prevForwardNormal; }
        }

        private Vector2 ringPosition = new Vector2();

        public bool hiddenNote = false;

        /// <summary>
        /// A value of -1 means no laser beam. Draw creates the beam lazily for graded hold notes,
        /// and the retire and miss paths disable it.
        /// </summary>
        public int beamID = -1;

        public AI_Path AI_Path
        {
            get { return aiPath; }
        }

        /// <summary>
        /// The hold animation frame runs from 0 to 15. Reaching 15 completes the hold and stops
        /// further hold checks.
        /// </summary>
        public int curHoldFrame = 0;
        public bool isAPartOfBoss = false;

        public Vector2 asteroidIndicator = Vector2.Zero;
        public Vector2 asteroidIcon = Vector2.Zero;

        /// <summary>
        /// A value of -1 means no particle trail. Update assigns trails when the note spawns,
        /// depending on the baddy type.
        /// </summary>
        private int leftTrail = -1;
        private int rightTrail = -1;
        public int proximityBonus = -1;

        /// <summary>
        /// This is the accumulated steering velocity. Its length is clamped to finalSpeed each
        /// frame before it moves the note.
        /// </summary>
        private Vector3 appliedVector = new Vector3();

        private Vector2 forwardNormal = new Vector2();
        private Vector2 prevForwardNormal = new Vector2();
        /// <summary>
        /// This is the bank amount, kept within about ±0.4 and applied as a Z rotation in Draw.
        /// </summary>
        private float turnAmount = 0;

        private bool doFullRot = true;
        public bool iconVisible = true;

        /// <summary>
        /// Set to the first attacked wall's position when a hold note with walls completes.
        /// </summary>
        public Vector3 gradePosition = Vector3.Zero;

        /// <summary>
        /// In the NoteList, this note is [idx]...
        /// </summary>
        public int noteIndex = 0;

        /// <summary>
        /// If this note is in a group of notes, this is
        /// that group's index.
        /// </summary>
        public int groupIndex = 0; //used for hyper combos/notes.

        /// <summary>
        /// If anything but 0, upon destroying this note,
        /// drop a powerup.
        /// </summary>
        public int powerupToDrop = 0;

        public float alpha = 1.0f;
        /// <summary>
        /// Stores Environment.TickCount at the moment the note spawns.
        /// </summary>
        int forceRotTimer = 0;
        #endregion

        #region Properties
        
        /// <summary>
        /// Piece of data that holds the model index.
        /// </summary>
        private int modelIndex;
        
        /// <summary>
        /// The default model. Stored for comparison and faster rendering since
        /// we no longer have to call the MediaManager class to get this model.
        /// </summary>
        private ModelObject modelObject;
        
        private float msecIntoSong;

        /// <summary>
        /// The amount of msec into the song for this note to hit.
        /// </summary>
        public float MSIntoSong
        {
            get { return msecIntoSong; }
            set { msecIntoSong = value; }
        }

        private float msecToSpawn;

        /// <summary>
        /// The amount of msec into the song for this note to spawn.
        /// </summary>
        public float MSToSpawn
        {
            get { return msecToSpawn; }
            set { msecToSpawn = value; }
        }

        private int buttonID;

        /// <summary>
        /// The ID number for this note. 4 notes in total. A, B, X, Y
        /// </summary>
        public int ButtonID
        {
            get { return buttonID; }
            set { buttonID = value; }
        }

        private int uniqueID;

        /// <summary>
        /// the unique id for this note. all number sequentially
        /// </summary>
        public int UniqueID
        {
            get { return uniqueID; }
            set { uniqueID = value; }
        }
        
        private int baddyID;

        /// <summary>
        /// The id of the baddy that will be spawned when this note spawns.
        /// </summary>
        public int BaddyID
        {
            get { return baddyID; }
            set { baddyID = value; }
        }

        public double MSecOffRelative = 0;

        private bool onStage;

        public bool OnStage
        {
            get { return onStage; }
            set { onStage = value; }
        }

        public bool Destroyed { get; set; }

        public bool Hit { get; set; }

        public bool RhythmInSite { get; set; }

        private Vector3 position;

        /// <summary>
        /// Where in 3d space this note spawns at.
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        private int worldCoord;

        /// <summary>
        /// Set this note in the world
        /// </summary>
        public int WorldCoord
        {
            get { return worldCoord; }
            set { worldCoord = value; }
        }

        /// <summary>
        /// Kept as a double for the trigonometry in Update. The Rotation property narrows it to
        /// float when read.
        /// </summary>
        private double rotation;

        /// <summary>
        /// the current rotation
        /// </summary>
        public float Rotation
        {
            get { return (float)rotation; }
            set { rotation = value; }
        }

        private Vector3 leftTrailPos = Vector3.Zero;
        private Vector3 rightTrailPos = Vector3.Zero;

        private int secondButtonId;

        /// <summary>
        /// The second button that has to be hit for this note, or -1 if there is none.
        /// </summary>
        public int SecondButtonId
        {
            get { return secondButtonId; }
            set { secondButtonId = value; }
        }

        /// <summary>
        /// A hold note's required hold time in ms. It divides the elapsed time to give hold
        /// progress and extends the icon fade in getCanDrawIcon.
        /// </summary>
        private float holdLength;

        /// <summary>
        /// Hit the button following the note for this many milliseconds to destroy the note!
        /// </summary>
        public float HoldLength
        {
            get { return holdLength; }
            set { holdLength = value; }
        }

        

        private String movementType;

        /// <summary>
        /// The movement type of this note.
        /// </summary>
        public String MovementType
        {
            get { return movementType; }
            set { movementType = value; }
        }

        /// <summary>
        /// Recomputed each moving frame from the current node speed. It caps the steering velocity
        /// and scales the displacement.
        /// </summary>
        private float finalSpeed;

        bool delayMovementTillAfterBeat;

        /// <summary>
        /// Holds the note still until shortly after its beat.
        /// </summary>
        public bool DelayMovementTillAfterBeat
        {
            get { return delayMovementTillAfterBeat; }
            set { delayMovementTillAfterBeat = value; }
        }
        #endregion

        #region Privd
        float curSpeed;
        double lastRot;
        double targetRotation;
        int noteColor;
        #endregion

        public int NoteColor
        {
            get { return noteColor; }
            set { noteColor = value; }
        }

        /// <summary>
        /// Set in Initialize from NoteColor. Nothing in this class reads it.
        /// </summary>
        public Color ringColor;
        private Color trailColor;

        private AI_Path aiPath;

        private bool draw;
        private bool drawShadow;
        IconState iconState = IconState.None;

        public enum IconState
        {
            None = 0,
            Indicator = 1,
            Reticle = 2,
        }

        private Vector2 shadowPos;

        private float iconAlpha;

        /// <summary>
        /// The current alpha of the note's icon.
        /// </summary>
        public float IconAlpha
        {
            get { return iconAlpha; }
        }

        public double MSecOff
        {
            get { return msecOff; }
        }

        public double SecondaryOff
        {
            get { return mSecondaryOff; }
        }

        List<Vector2> last20Locations;

        /// <summary>
        /// Returns a far-off sentinel point when num is at or beyond the number of stored
        /// locations, rather than throwing.
        /// </summary>
        public Vector2 GetPastLocation(int num)
        {
            if (num >= last20Locations.Count)
                return new Vector2(9999999999, 999999999999);

            return last20Locations[num];
        }

        #region GRADING
        /// <summary>
        /// Lower grades are better: 1 is FANTASTIC and 4 is MISS. NO_GRADE marks a note that has
        /// not been graded yet.
        /// </summary>
        public const int NO_GRADE = 9999;
        public const int FANTASTIC = 1;
        public const int EXCELLENT = 2;
        public const int DECENT = 3;
        public const int MISS = 4;

        /// <summary>
        /// Timing windows in ms. setNoteRing uses MISS_TIMING to decide when an unhit note becomes
        /// a miss.
        /// </summary>
        public const int FANTASTIC_TIMING = 35;
        public const int EXCELLENT_TIMING = 120;
        public const int DECENT_TIMING = 200;
        public const int MISS_TIMING = 200;

        private int grade;
        private double msecOff;

        public static int DEFAULT_UNIT_SPEED = -1;

        public static int ROTATION_NOT_SET = -99999;

        /// <summary>
        /// Sets up a grade based on how close you were to hitting the note. This
        /// is used to determine the end grade based on all of the song.
        /// </summary>
        /// <param name="newGrade"></param>
        public void setGrading(int newGrade, double msecOffNoteBeat)
        {
            // When this list is not empty, it must hold at least two entries. Entry 0 is read as
            // the section start and entry 1 as its end.
            if (RhythmEngine.Instance.SongNotes.dangerousSections.Count > 0)
            {
                if (msecIntoSong > RhythmEngine.Instance.SongNotes.dangerousSections[0].msIntoSong &&
                    msecIntoSong < RhythmEngine.Instance.SongNotes.dangerousSections[1].msIntoSong)
                {
                    // DECENT and MISS are both above EXCELLENT. A note strictly inside the section
                    // with either grade shows the missed-note effect and counts an asteroid miss.
                    if (newGrade > Note.EXCELLENT)
                    {
                        RhythmEngine.Instance.m_AsteroidField.ShowMissedNoteEffect();
                        GameEngine.Instance.GetPlayer().AsteroidSectionMiss();
                    }
                }
            }

            // Forcing perfect scores replaces both the grade and the offset, so the note scores as
            // FANTASTIC with 0 ms error.
            if (Game1.FORCE_PERFECT_SCORES)
            {
                msecOff = 0;
                grade = FANTASTIC;
            }
            else
            {
                msecOff = msecOffNoteBeat;
                grade = newGrade;
            }
        }

        double mSecondaryOff;
        int secondButtonGrade;

        /// <summary>
        /// Unlike setGrading, forcing perfect scores here replaces only the grade. The given offset
        /// is still stored.
        /// </summary>
        public void setSecondNoteGrading(int newGrade, double msecOffNoteBeat)
        {
            if (Game1.FORCE_PERFECT_SCORES)
            {
                secondButtonGrade = FANTASTIC;
            }
            else
            {
                secondButtonGrade = newGrade;
            }

            mSecondaryOff = msecOffNoteBeat;
        }

        /// <summary>
        /// Is the AI path active?
        /// </summary>
        /// <returns></returns>
        public bool getIsAiActive()
        {
            return aiPath.Active;
        }

        #endregion

        /// <summary>
        /// Spawns the note when its time has come, handles held notes and
        /// moves the note along its AI path.
        /// </summary>
        public void Update()
        {
            // Once draw is false, the note no longer spawns, moves, collides or tracks holds.
            if (!draw)
                return;

            if (!aiPath.Active)
            {
                // Until the song reaches MSToSpawn, the note stays inactive and Update does
                // nothing else. The spawn frame itself falls through to the code below.
                if (RhythmEngine.Instance.getMSecIn() < MSToSpawn)
                    return;

                aiPath.ActivateAI();
                iconVisible = true;

                // Trail offsets are in the note's local space, with X to the side and Z behind.
                // The rotation code further down turns them into world offsets each frame.
                if (baddyID == BaddyManager.BADGUY1_ID && !hiddenNote)
                {
                    leftTrail = ParticleEngine.Instance.AddTrail(trailColor);
                    rightTrail = ParticleEngine.Instance.AddTrail(trailColor);
                    leftTrailPos.X = -0.3f;
                    leftTrailPos.Z = -0.9f;
                    rightTrailPos.X = 0.3f;
                    rightTrailPos.Z = -0.9f;
                }
                else if (baddyID == BaddyManager.TWOHIT_ID && !hiddenNote)
                {
                    // The left trail takes the first button's color. trailColor is then
                    // overwritten with the second button's color for the right trail and keeps
                    // that value afterward.
                    leftTrail = ParticleEngine.Instance.AddTrail(trailColor);

                    switch (SecondButtonId)
                    {
                        case 0:
                            trailColor = new Color(85, 225, 255);
                            break;
                        case 1:
                            trailColor = new Color(15, 150, 0);
                            break;
                        case 2:
                            trailColor = new Color(128, 77, 25);
                            break;
                        case 3:
                            trailColor = new Color(255, 60, 0);
                            break;
                    }

                    rightTrail = ParticleEngine.Instance.AddTrail(trailColor);
                    leftTrailPos.X = -0.7f;
                    leftTrailPos.Z = -1.1f;
                    rightTrailPos.X = 0.7f;
                    rightTrailPos.Z = -1.1f;
                }
                else if (baddyID == BaddyManager.EXPLODY_ID && !hiddenNote)
                {
                    leftTrail = ParticleEngine.Instance.AddTrail(trailColor);
                    rightTrail = ParticleEngine.Instance.AddTrail(trailColor);
                    leftTrailPos.X = -0.7f;
                    leftTrailPos.Z = -1.8f;
                    rightTrailPos.X = 0.7f;
                    rightTrailPos.Z = -1.8f;
                }
                else if (baddyID == BaddyManager.EXPLODYBITS_ID && !hiddenNote)
                {
                    leftTrail = ParticleEngine.Instance.AddTrail(trailColor);
                    leftTrailPos.X = 0f;
                    leftTrailPos.Z = -0.9f;
                    // Explody bits never show an icon. Because iconVisible is false,
                    // getCanDrawIcon keeps their alpha at 0 and setNoteRing returns early.
                    iconVisible = false;
                }

                forceRotTimer = Environment.TickCount;
            }
            else if (HasNoteTimingPassed())
            {
                // Delayed notes stay held until 500 ms after their beat. setNoteRing does not
                // release them, so this is the only place that does.
                if (DelayMovementTillAfterBeat && RhythmEngine.Instance.getMSecIn() > msecIntoSong + 500)
                {
                    stopMoving = false;
                }

                // Once the note has left the screen by this many pixels, it is finished.
                int offScreenMargin = 350;
                Vector2 screenPos = Engine3D.Instance.Point3DToScreen2D(position);

                // Example on a 1280×720 screen: the note is retired once its projected X is below
                // -350 or above 1630, or its Y is below -350 or above 1070.
                if (screenPos.X < -offScreenMargin || screenPos.X > Program.game.Res.ScreenWidth + offScreenMargin ||
                    screenPos.Y < -offScreenMargin || screenPos.Y > Program.game.Res.ScreenHeight + offScreenMargin)
                {
                    // A note with attached walls keeps draw set so that its wall logic can
                    // continue. Only its trails and beam are shut down.
                    if (attackWallOnRhythm.Count == 0)
                    {
                        draw = false;
                    }

                    if (beamID != -1)
                    {
                        ParticleEngine.Instance.DisableLazer(beamID);
                    }

                    SetFinished();
                    return;
                }
            }

            bool holding = false;

            // Hold tracking runs only for hold notes graded FANTASTIC, EXCELLENT or DECENT whose
            // hold is not yet complete. An ungraded or missed note does nothing here.
            if (baddyID == BaddyManager.HOLD_ID && grade < Note.MISS && curHoldFrame != 15)
            {
                holding = true;
                bool buttonHeld = true;

                // Button IDs map to pad buttons as 0 to X, 1 to A, 2 to Y and 3 to B. An ID
                // outside 0 to 3 counts as held.
                switch (buttonID)
                {
                    case 0:
                        if (!GameEngine.Instance.IsXPressed(false))
                            buttonHeld = false;
                        break;
                    case 1:
                        if (!GameEngine.Instance.IsAPressed(false))
                            buttonHeld = false;
                        break;
                    case 2:
                        if (!GameEngine.Instance.IsYPressed(false))
                            buttonHeld = false;
                        break;
                    case 3:
                        if (!GameEngine.Instance.IsBPressed(false))
                            buttonHeld = false;
                        break;
                }

                if (buttonHeld && GameEngine.Instance.GetPlayer().GetIsAlive() && !GameEngine.Instance.GetPlayer().isDead)
                {
                    // Progress is the time since the beat divided by holdLength. For example, 400
                    // ms into a 1000 ms hold gives 0.4, which scales NUM_HOLD_FRAMES. Before the
                    // beat, progress is negative and the frame is clamped to 0.
                    float heldFor = (float)RhythmEngine.Instance.getMSecIn() - msecIntoSong;
                    float holdProgress = heldFor / holdLength;

                    curHoldFrame = (int)Math.Floor(BaddyManager.NUM_HOLD_FRAMES * holdProgress);

                    if (curHoldFrame >= 15)
                    {
                        curHoldFrame = 15;
                        Destroy(Vector3.Zero);

                        if (attackWallOnRhythm.Count > 0)
                        {
                            if (beamID != -1)
                            {
                                ParticleEngine.Instance.DisableLazer(beamID);
                            }

                            gradePosition = attackWallOnRhythm[0].matrix.Translation;
                            attackWallOnRhythm[0].Destroy(true);
                            attackWallOnRhythm.RemoveAt(0);

                            // The remaining walls are staggered from now by their chain delays.
                            // Example at 5000 ms with a chainDelay of 100: they start at 5100,
                            // 5200 and so on.
                            for (int i = 0; i < attackWallOnRhythm.Count; i++)
                            {
                                attackWallOnRhythm[i].chainStart = (int)(RhythmEngine.Instance.getMSecIn() +
                                    attackWallOnRhythm[i].chainDelay * (i + 1));
                            }

                            MapManager.Instance.QueueUpWallsToDestroy(attackWallOnRhythm);
                        }
                    }
                    else if (curHoldFrame < 0)
                    {
                        curHoldFrame = 0;
                    }
                }
                else
                {
                    // Releasing the button or dying turns the note into a MISS, scored once with a
                    // 200 ms offset. The new grade stops this block from running again.
                    grade = Note.MISS;
                    RhythmEngine.Instance.UpdateScore(grade, 200f, 0f, this);

                    if (beamID != -1)
                    {
                        ParticleEngine.Instance.DisableLazer(beamID);
                    }
                }
            }

            // Notes acting through walls and hidden notes skip their light, collision, trails and
            // movement.
            if (attackWallOnRhythm.Count != 0 || hiddenNote)
                return;

            light.Position = new Vector4(position.X, position.Y, position.Z, 1.0f);

            if (!RhythmEngine.Instance.m_AsteroidField.GetIsActive())
            {
                Vector3 playerPos = GameEngine.Instance.GetPlayer().GetCollisionPosition();
                float hitRadius = GameEngine.Instance.GetPlayer().boundingSphere.Radius * 0.5f;

                // The player is destroyed when the note comes within half the player's bounding
                // radius plus 1 unit. This check is skipped while the asteroid field is active.
                if (Vector3.Distance(playerPos, position) < hitRadius + 1f)
                {
                    GameEngine.Instance.DestroyPlayer();
                }
            }

            if (leftTrail != -1)
            {
                Vector3 trailOffset = Vector3.Zero;
                // This rotates the local trail offset in the XZ plane by rotation. Example: at
                // rotation π/2, the offset (-0.3, -0.9) becomes (0.9, -0.3).
                trailOffset.X = (float)(Math.Cos(rotation) * leftTrailPos.X - Math.Sin(rotation) * leftTrailPos.Z);
                trailOffset.Z = (float)(Math.Cos(rotation) * leftTrailPos.Z + Math.Sin(rotation) * leftTrailPos.X);
                ParticleEngine.Instance.UpdateTrail(leftTrail, position + trailOffset);
            }

            if (rightTrail != -1)
            {
                Vector3 trailOffset = Vector3.Zero;
                trailOffset.X = (float)(Math.Cos(rotation) * rightTrailPos.X - Math.Sin(rotation) * rightTrailPos.Z);
                trailOffset.Z = (float)(Math.Cos(rotation) * rightTrailPos.Z + Math.Sin(rotation) * rightTrailPos.X);
                ParticleEngine.Instance.UpdateTrail(rightTrail, position + trailOffset);
            }

            // The note fades in from 800 ms before the beat. This matters for stealth notes, which
            // start at alpha 0.2.
            if (alpha < 1.0f && RhythmEngine.Instance.getMSecIn() >= msecIntoSong - 800)
            {
                alpha += 0.05f;
            }

            // Movement runs when the path has nodes. Explody bits are the exception and move on an
            // empty node list.
            if ((aiPath.ai_nodes != null && aiPath.ai_nodes.Count > 0) || baddyID == BaddyManager.EXPLODYBITS_ID)
            {
                Vector3 direction = aiPath.Update(position, ref stopMoving, lastPosition);

                // Node speed 10 gives a steering value of 0.65. A node speed of 0 falls back to 1,
                // so the note never stalls.
                float steering = aiPath.GetNodeSpeed() * 0.065f;
                if (steering == 0f)
                {
                    steering = 1f;
                }

                finalSpeed = steering;

                // Checking Count first avoids indexing currentNodeIdx on the emptied node list of
                // explody bits. Within 3.5 units of the current node, steering is stronger (0.08
                // instead of 0.05).
                if (aiPath.ai_nodes.Count > 0 &&
                    Vector3.Distance(position, aiPath.ai_nodes[aiPath.currentNodeIdx].Position) < 3.5f)
                {
                    steering *= 0.08f * GameEngine.GetSpeedOffset() * TURNSPEEDMOD;
                }
                else
                {
                    steering *= 0.05f * GameEngine.GetSpeedOffset() * TURNSPEEDMOD;
                }

                if (!stopMoving)
                {
                    bool chasing = false;

                    // While more than 250 ms remain before the beat, explody bits coast on
                    // forcedVelocity. Its X decays by 0.015 per frame and snaps to 0 inside ±0.15.
                    // Its Z rises by 0.01 but is capped at 0, so only a negative Z push decays.
                    if (baddyID == BaddyManager.EXPLODYBITS_ID && forcedVelocity != Vector3.Zero &&
                        msecIntoSong - RhythmEngine.Instance.getMSecIn() > 250)
                    {
                        // Resetting the accumulated velocity means that steering starts from rest
                        // once the push phase ends.
                        appliedVector = Vector3.Zero;
                        chasing = true;

                        if (forcedVelocity.X > 0.15f)
                            forcedVelocity.X -= 0.015f * GameEngine.GetSpeedOffset();
                        else if (forcedVelocity.X < -0.15f)
                            forcedVelocity.X += 0.015f * GameEngine.GetSpeedOffset();
                        else
                            forcedVelocity.X = 0f;

                        forcedVelocity.Z += 0.01f * GameEngine.GetSpeedOffset();
                        if (forcedVelocity.Z > 0f)
                            forcedVelocity.Z = 0f;

                        position += forcedVelocity * finalSpeed * GameEngine.GetSpeedOffset();
                    }
                    else
                    {
                        if (aiPath.GetChasePlayerOnX() && aiPath.GetChasePlayerOnY())
                        {
                            chasing = true;

                            // The chase target is the ship position minus 2.25 times the player's
                            // GetVector. The normalized direction to it replaces the path
                            // direction.
                            Vector3 chaseTarget = GameEngine.Instance.GetPlayer().shipWorldPos -
                                GameEngine.Instance.GetPlayer().GetVector() * 2.25f;
                            Vector3 toTarget = chaseTarget - position;
                            toTarget.Normalize();

                            bool steer = true;
                            float steerAmount = 0.1f;

                            // Explody bits ignore the chase direction until 250 ms before the beat
                            // and then steer harder, at 0.35 instead of 0.1.
                            if (baddyID == BaddyManager.EXPLODYBITS_ID)
                            {
                                if (msecIntoSong - RhythmEngine.Instance.getMSecIn() > 250)
                                    steer = false;
                                else
                                    steerAmount = 0.35f;
                            }

                            if (steer)
                            {
                                direction.X = toTarget.X * steerAmount;
                                direction.Z = toTarget.Z * steerAmount;
                            }
                        }
                        else if (aiPath.GetChasePlayerOnX())
                        {
                            // Chasing only on X replaces the path direction with a tiny forward Z
                            // drift. The sideways nudge below then handles X.
                            direction = new Vector3(0f, 0f, 0.001f * finalSpeed);
                        }

                        // The note is nudged sideways by a full unit toward the player's X. This
                        // happens only when the gap is more than twice the current steering value,
                        // which avoids jitter when the note is nearly aligned.
                        if (!chasing && aiPath.GetChasePlayerOnX() &&
                            Math.Abs(GameEngine.Instance.GetPlayersPosition().X - position.X) > steering * 2f)
                        {
                            if (GameEngine.Instance.GetPlayersPosition().X > position.X)
                                direction.X += 1f;
                            else
                                direction.X -= 1f;
                        }

                        // Lock the heading shortly before the beat.
                        if (forwardNormalFixed == Vector3.Zero && baddyID == BaddyManager.EXPLODYBITS_ID &&
                            RhythmEngine.Instance.getMSecIn() > msecIntoSong - 500)
                        {
                            // The lock only takes effect once direction is nonzero. A zero
                            // direction leaves forwardNormalFixed unset, so the lock is retried
                            // the next frame.
                            forwardNormalFixed = direction;
                        }

                        if (forwardNormalFixed != Vector3.Zero)
                        {
                            direction = forwardNormalFixed;
                        }

                        if (holding)
                        {
                            // While a hold is in progress, a random X jitter of up to ±6 units
                            // makes the note shake.
                            direction.X += Helper.Helper.RandomBetween(-6f, 6f);
                        }

                        appliedVector += direction * steering;

                        // The velocity length is clamped to finalSpeed, so the displacement per
                        // frame is at most finalSpeed squared times the speed offset. For example,
                        // 0.65 gives at most about 0.42.
                        if (appliedVector.Length() > finalSpeed)
                        {
                            appliedVector.Normalize();
                            appliedVector *= finalSpeed;
                        }

                        position += appliedVector * finalSpeed * GameEngine.GetSpeedOffset();
                    }

                    // Banking follows the change in heading. turnAmount steps by 0.05 toward about
                    // ±0.4 while the note turns by more than 0.025 radians, and otherwise relaxes
                    // back toward 0.
                    if (!holding)
                    {
                        // Movement is measured on the XZ plane, so the vector's Y holds the world
                        // Z component. A zero movement is left unnormalized to avoid a division by
                        // zero.
                        forwardNormal = new Vector2(position.X - lastPosition.X, position.Z - lastPosition.Z);
                        if (forwardNormal != Vector2.Zero)
                            forwardNormal.Normalize();

                        double headingChange = Math.Atan2(prevForwardNormal.Y, prevForwardNormal.X) -
                            Math.Atan2(forwardNormal.Y, forwardNormal.X);
                        float turnStep = 0.05f;

                        if (headingChange < -0.025f && turnAmount < 0.4f)
                            turnAmount += turnStep;
                        else if (headingChange > 0.025f && turnAmount > -0.4f)
                            turnAmount -= turnStep;
                        else if (turnAmount > 0.01f)
                            turnAmount -= turnStep;
                        else if (turnAmount < -0.01f)
                            turnAmount += turnStep;
                    }

                    // Updated only on frames where the note moves. The next frame's heading and
                    // banking compare against these values.
                    lastPosition = position;
                    prevForwardNormal = forwardNormal;

                    if (chasing && forwardNormal == Vector2.Zero)
                    {
                        Vector3 toPlayer = GameEngine.Instance.GetPlayer().shipWorldPos - position;
                        toPlayer.Normalize();
                        // A chasing note that did not move this frame faces the player directly.
                        // 270 degrees are added to match the model's facing.
                        rotation = Math.Atan2(toPlayer.Z, toPlayer.X) + MathHelper.ToRadians(270f);
                    }
                    else
                    {
                        double wantedRotation = Math.Atan2(forwardNormal.Y, forwardNormal.X) - MathHelper.PiOver2;
                        // WrapAngle keeps the shortest turn, and each frame covers 20% of it
                        // scaled by the speed offset. Example: wanted 1.0 and current 0 give a
                        // step of 0.2 at offset 1.
                        float rotationStep = MathHelper.WrapAngle((float)(wantedRotation - rotation)) *
                            (0.2f * GameEngine.GetSpeedOffset());
                        rotation += rotationStep;
                    }
                }
            }
        }

        /// <summary>
        /// Draw the note.
        /// </summary>
        public void Draw()
        {
            // Hold notes graded better than MISS show a beam to the note, or to its first attacked
            // wall. The beam is created once and then only retargeted. This also runs for hidden
            // notes.
            if (baddyID == BaddyManager.HOLD_ID)
            {
                if (grade < Note.MISS)
                {
                    if (beamID == -1)
                    {
                        beamID = ParticleEngine.Instance.LazerBeam(
                            attackWallOnRhythm.Count == 0 ? position :
                            attackWallOnRhythm[0].matrix.Translation);
                    }
                    
                    ParticleEngine.Instance.UpdateLazerDestination(attackWallOnRhythm.Count == 0 ? position :
                            attackWallOnRhythm[0].matrix.Translation, beamID);
                    GameEngine.Instance.DrawBeamFromPlayerToEnemy(this);
                }
            }
            
            if (hiddenNote)
                return;

            if (draw && aiPath.Active && attackWallOnRhythm.Count == 0)
            {
                NPC npc = BaddyManager.Instance.getEnemyFromList(BaddyID);

                // This local shadows the field. Only BADGUY1 picks its model by ButtonID, which
                // requires the template to list at least ButtonID+1 models. Every other baddy uses
                // its first model.
                int modelIndex = 0;

                if (baddyID == BaddyManager.BADGUY1_ID)
                {
                    modelIndex = ButtonID;
                }

                RDTexture tex = (RDTexture)MediaManager.Instance.RDTextures[npc.texture];
                Vector3 pos = (scrollWithScreenOffset == Vector3.Zero) ? Vector3.Zero :
                    Engine3D.Instance.GetCamera().Target - scrollWithScreenOffset;

                Matrix m = Matrix.CreateTranslation(new Vector3(position.X, position.Y, position.Z) + pos);
                // The transforms apply in order: bank roll around Z, uniform scale, yaw by the
                // negated rotation, then translation to the note's position plus any screen-scroll
                // offset.
                Matrix matrix = Matrix.CreateRotationZ(turnAmount) * Matrix.CreateScale(scale) *
                    Matrix.CreateRotationY((float)(-rotation)) * m;

                Engine3D.Instance.DrawModel(npc.modelIndex[modelIndex], tex.material, matrix, alpha,
                    false,
                    false);
            }
        }

        public void GunUpdate(Vector3 pos, double rot)
        {
            for (int i = 0; i < guns.Count; i++)
            {
                guns[i].Update(pos, rot);
            }
        }

        /// <summary>
        /// Draws the timing ring for the note and grades it as a miss once
        /// its timing window has passed.
        /// </summary>
        public void setNoteRing(SpriteBatch sb, Vector2 pos, double curMsec)
        {
            // The ring is skipped once both grades are set, when the song time is -1, when the
            // note is still at the origin, or when its icon is hidden. A single-button note keeps
            // NO_GRADE as its second grade, so only the other conditions apply to it.
            if ((grade != NO_GRADE && getSecondNoteGrade() != NO_GRADE) || curMsec == -1 || 
                position == Vector3.Zero || !iconVisible)
            {
                return;
            }

            // The ring frame shrinks as the beat nears. At the beat it is 11.5, and below zero it
            // is clamped to 0. The ring appears once the remaining ms times RING_SPEED is 38.5 or
            // less, and it is drawn at frame × 0.01 scale, which is 0.115 at the beat.
            double spawnXthFrame = (msecIntoSong - curMsec) * GameEngine.RING_SPEED + 11.5;

            if (spawnXthFrame < 0)
                spawnXthFrame = 0.0f;

            // The ring is drawn 19 pixels right of and below the given screen point.
            ringPosition.X = pos.X + 19;
            ringPosition.Y = pos.Y + 19;

            // More than MISS_TIMING (200 ms) past the beat, any grade still missing becomes a MISS.
            // It scores only once, because the grade is no longer NO_GRADE afterwards.
            if ((msecIntoSong - curMsec) < -MISS_TIMING)
            {
                if (grade == NO_GRADE)
                {
                    setGrading(Note.MISS, 200);
                    RhythmEngine.Instance.UpdateScore(grade, 200f, 0f, this);
                }

                // Only two-button notes get a second-button miss. A note with SecondButtonId -1
                // never grades its second button here.
                if (SecondButtonId != -1)
                {
                    if (getSecondNoteGrade() == NO_GRADE)
                    {
                        setSecondNoteGrading(Note.MISS, 200);
                        RhythmEngine.Instance.UpdateScore(getSecondNoteGrade(), 200f, 0f, this);
                    }
                }
            }

            if (grade == NO_GRADE && spawnXthFrame <= 50)
            {
                // RhythmInSite is true only while the ring is visible and the note is ungraded.
                // Any other frame sets it back to false.
                RhythmInSite = true;

                if (!DelayMovementTillAfterBeat)
                {
                    stopMoving = false;
                }

                indicatorDrawn = true;
                
                // The ring sprite is chosen by NoteColor, so NoteColor must be a valid index into
                // RING_IDS.
                Image note_ring = MediaManager.Instance.ContentList[GameEngine.Instance.RING_IDS[noteColor]];

                note_ring.spriteContainer.Draw(GameEngine.Instance.getMainSpriteBatch(),
                        ringPosition, Color.White, 0, new Vector2(200, 200), (float)spawnXthFrame * 0.01f);
            }
            else
            {
                RhythmInSite = false;
            }
        }

        public void SetChasePlayer()
        {
            aiPath.SetChasePlayer(true);
        }

        /// <summary>
        /// For metal notes.
        /// </summary>
        /// <param name="force"></param>
        public void ApplyImpulse(Vector2 force)
        {

        }

        /// <summary>
        /// Kills whichever trails this note created. The stored IDs keep their values afterward.
        /// </summary>
        public void SetFinished()
        {
            if (leftTrail != -1)
            {
                ParticleEngine.Instance.KillTrail(leftTrail);
            }

            if (rightTrail != -1)
            {
                ParticleEngine.Instance.KillTrail(rightTrail);
            }
        }

        /// <summary>
        /// Same as the full Destroy but without forcing the explosion, so two-hit misses are still
        /// ignored.
        /// </summary>
        public void Destroy(Vector3 forceToApply)
        {
            Destroy(forceToApply, false);
        }

        /// <summary>
        /// Destroys the note, drops any earned powerup and sets off its explosion.
        /// </summary>
        /// <param name="forceToApply"></param>
        /// <param name="forceExplosion"></param>
        public void Destroy(Vector3 forceToApply, bool forceExplosion)
        {
            // A two-hit note outside a boss ignores destruction while either of its grades is
            // MISS, unless the caller forces the explosion.
            if (BaddyID == BaddyManager.TWOHIT_ID && !isAPartOfBoss)
            {
                if (!forceExplosion && (getGrade() == Note.MISS || getSecondNoteGrade() == Note.MISS))
                {
                    return;
                }
            }

            if (isAPartOfBoss)
            {
                // Each boss part adds its worth. Example: with a worth of 0.1, the tenth part
                // brings the remaining value to 0 or below. If this note is also the last in the
                // song list, the boss's final hit is marked as the deciding one.
                RhythmEngine.Instance.bossPartsDestroyed++;

                if (!RhythmEngine.Instance.bossDefeated &&
                    (1.0f - (RhythmEngine.Instance.SongNotes.bossNotesWorth * RhythmEngine.Instance.bossPartsDestroyed)) <= 0)
                {
                    if (RhythmEngine.Instance.SongNotes.GetNotesCount() - 1 == noteIndex)
                    {
                        MapManager.Instance.GetCurrentBoss().lastHitDecidedVictory = true;
                    }
                }
            }

            if (this.lastInGroup && this.powerupToDrop > 0)
            {
                bool anotherGotHit = true;               
                // This assumes the group's notes occupy consecutive indexes ending at this note.
                // Example: noteIndex 12 with numInGroup 4 checks notes 9, 10 and 11. A group size
                // of 0 or 1 checks nothing and always drops the powerup.
                for (int i = noteIndex - (this.numInGroup - 1); i < noteIndex; i++)
                {
                    if (!RhythmEngine.Instance.SongNotes.getNotes(i).Destroyed)
                    {
                        anotherGotHit = false;
                        break;
                    }
                }

                if (anotherGotHit)
                {
                    PointsPowerup powerup = new PointsPowerup();

                    // The powerup appears at the note, or at the first attacked wall when walls
                    // are attached.
                    if (attackWallOnRhythm.Count == 0)
                    {
                        powerup.matrix = Matrix.CreateTranslation(position);
                    }
                    else
                    {
                        powerup.matrix = attackWallOnRhythm[0].matrix;
                    }

                    powerup.rot = 0;
                    powerup.scale = 1;
                    
                    int shockWaveId = 0;
                    // Values other than 1, 2 or 3 add the powerup with shockwave ID 0 and the
                    // default Points.
                    switch (powerupToDrop)
                    { 
                        case 1:
                            shockWaveId = ParticleEngine.Instance.PowerupShockwave(position,PointsPowerup.color0,PointsPowerup.color0);
                            powerup.Points = 1000;
                            break;
                        case 2:
                            shockWaveId = ParticleEngine.Instance.PowerupShockwave(position, PointsPowerup.color1, PointsPowerup.color1);
                            powerup.Points = 3000;
                            break;
                        case 3:
                            shockWaveId = ParticleEngine.Instance.PowerupShockwave(position, PointsPowerup.color2, PointsPowerup.color2);
                            powerup.Points = 5000;
                            break;
                    }

                    powerup.shockWaveID = shockWaveId;

                    PowerupManager.Instance.AddPowerup(powerup);
                }
            }
            
            // Set before the effects below. A two-hit note reaches this line only when neither
            // grade is MISS, or when its explosion is forced.
            Destroyed = true;
            
            Vector2 screenPosition = Engine3D.Instance.Point3DToScreen2D(Position);

            Color col = Color.White;
            Color col2 = Color.White;

            // Each button has a primary and a secondary explosion color. ButtonIDs outside 0 to 3
            // explode in white.
            switch (ButtonID)
            {
                case 0:
                    col = new Color(85, 225, 255);
                    col2 = new Color(31, 129, 205);
                    break;
                case 1:
                    col = new Color(15, 150, 00);
                    col2 = new Color(122, 255, 106);
                    break;
                case 2:
                    col = new Color(128, 77, 25);
                    col2 = new Color(255, 215, 0);
                    break;
                case 3:
                    col = new Color(255, 60, 0);
                    col2 = new Color(255, 0, 155);
                    break;
            }

            if (attackWallOnRhythm.Count == 0)
            {
                if (BaddyID == BaddyManager.HOLD_ID)
                {
                    draw = false;

                    if (beamID != -1)
                    {
                        ParticleEngine.Instance.DisableLazer(beamID);
                    }
                }
                else if (BaddyID == BaddyManager.TWOHIT_ID)
                {
                    Vector2 force = new Vector2(forceToApply.X, forceToApply.Z);
                    ApplyImpulse(force * 10);
                    
                    // A two-hit note stays visible until both buttons are graded, and neither
                    // grade is MISS.
                    if ((getSecondNoteGrade() != Note.NO_GRADE && getGrade() != Note.NO_GRADE) &&
                        (getSecondNoteGrade() != Note.MISS && getGrade() != Note.MISS))
                    {
                        draw = false;
                    }
                }
                else if (BaddyID == BaddyManager.EXPLODY_ID)
                {
                    // Explody notes hand their position to the rhythm engine to spawn the
                    // follow-up bits before hiding.
                    RhythmEngine.Instance.SpawnExplodyBits(this);
                    draw = false;
                }
                else
                {
                    draw = false;
                }

                ModelObject m = MediaManager.Instance.ModelList[modelIndex];

                // Only the first explosion of an ungrouped note receives true for the first-hit
                // flag. Grouped notes always pass false.
                bool firstHit = (numInGroup == 0);

                if (BaddyID == BaddyManager.HOLD_ID)
                {
                    for (int i = 0; i < m.collisionGroups.Count; i++)
                    {
                        // Hold notes explode at every second collision piece of their model. Each
                        // piece is placed by its own matrix, rotated by the note's yaw and moved
                        // to the note's position.
                        for (int n = 0; n < m.collisionGroups[i].Count; n += 2)
                        {
                            Matrix transform = m.collisionGroups[i][n].matrix *
                                Matrix.CreateRotationY(-(float)rotation) * Matrix.CreateTranslation(Position);
                            
                            ParticleEngine.Instance.Explosion(transform.Translation, col, col2, firstHit);
                            firstHit = false;
                        }
                    }
                }
                else
                {
                    Matrix transform = Matrix.CreateRotationY((float)rotation) * Matrix.CreateTranslation(Position);
                    ParticleEngine.Instance.Explosion(transform.Translation, col, col2, firstHit);
                }

                GameEngine.Instance.RippleThatBitch(screenPosition);

                Engine3D.Instance.RemoveLight(ref light);
                SetFinished();
            }

            // Hold notes report their own score from here. The distance is measured from the ship
            // to the note or first wall, with the target's height flattened to 0.
            if (BaddyID == BaddyManager.HOLD_ID)
            {
                Vector3 scorePosition = attackWallOnRhythm.Count == 0 ? Position : attackWallOnRhythm[0].matrix.Translation;
                scorePosition.Y = 0f;

                float distanceToPlayer = Vector3.Distance(GameEngine.Instance.GetPlayer().shipWorldPos, scorePosition);
                RhythmEngine.Instance.UpdateScore(grade, (float)msecOff, distanceToPlayer, this);

                ParticleEngine.Instance.Shockwave(attackWallOnRhythm.Count > 0 ?
                    attackWallOnRhythm[0].matrix.Translation : position, col, col2);
                GameEngine.Instance.AddCameraShake(0.25f);
            }
        }        
    }
}
