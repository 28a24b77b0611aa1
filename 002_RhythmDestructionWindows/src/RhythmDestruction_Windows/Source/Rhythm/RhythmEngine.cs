/*
 * Runs one song's gameplay from a single shared instance. It reads song time from the playing
 * audio, walks an ordered note list with a moving index, grades button presses against note times,
 * and turns grades into score, combo and multiplier. It also draws note icons, connector lines and
 * grade points. Initialize and LoadContent build the helper objects and images once; start resets
 * per-song state, begins the song muted and registers per-frame callbacks that Update, Draw and
 * Draw2D invoke. Update follows game pause and focus, advances the note index, and ends the level
 * through a held escape, player death or a timed exit sequence; ExitLevel and ExitTutorial then
 * stop the song and reset notes, bullets and powerups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RhythmDestruction_Windows.Source.Helper;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using RhythmDestruction_Windows.Source.Audio;
using RhythmDestruction_Windows.Source.UI;
using RhythmDestruction_Windows.Source.Baddy;
using RhythmDestruction_Windows.Source.Map;
using RhythmDestruction_Windows.Source.Baddy.BulletManagement;
using RhythmDestruction_Windows.Source.Menu;

namespace RhythmDestruction_Windows.Source.Rhythm
{        
    /// <summary>
    /// Only one instance exists, made by the static field initializer and reached through Instance.
    /// The private constructor does nothing, so Initialize must run before LoadContent, because
    /// LoadContent uses the DanceModeIndicators and AsteroidField objects that Initialize creates.
    /// </summary>
    public sealed class RhythmEngine
    {
        /// <summary>
        /// Note grades (Note.getGrade()) read as timing results.
        /// </summary>
        public enum TIME_RESULT
        {
            /// <summary>
            /// BEST takes the value of Note.FANTASTIC and NO_HIT the value of Note.NO_GRADE, so
            /// casting a value from getGrade() to this enum gives these names for those two grades.
            /// </summary>
            BEST = Note.FANTASTIC,
            NO_HIT = Note.NO_GRADE
        }

        /// <summary>
        /// start adds this to Environment.TickCount when it records m_iMilliSecondsAtStart; the
        /// song clock in Update comes from the sound position instead.
        /// </summary>
        private static int DEBUG_MUSIC_OFFSET = 400;
        private static readonly RhythmEngine m_RhythmEngineInstance = new RhythmEngine();
        /// <summary>
        /// start adds this to each level's own offset to form m_fOffset, and Update adds m_fOffset
        /// to the sound position, so a larger value makes the song clock read that many
        /// milliseconds ahead of the audio.
        /// </summary>
        public static int AUDIO_OFFSET = 0;

        /// <summary>
        /// Update sets this to false on entry and to true only once the focus and pause checks
        /// pass, including frames spent in the 200 ms resume wait.
        /// </summary>
        public bool IsRunning = false;
        public int Combo { get { return combo; } set { combo = value; } }
        public int HighestCombo { get; set; }

        /// <summary>
        /// When false, CheckGrading returns null at once, so presses are neither graded nor scored.
        /// </summary>
        public bool noteGradingEnabled = true;

        public int currentScrollSpeed = 0;
        public List<ScrollSpeedObject> scrollSpeedChanges = new List<ScrollSpeedObject>();
        /// <summary>
        /// TickCount stamp taken when paused music resumes; Update skips frames until 200 ms have
        /// passed since it. The starting value of -1 makes that difference large, so the wait does
        /// not apply before the first resume.
        /// </summary>
        int mWaitTimer = -1;
        private SongNotes m_SongNotes = new SongNotes();
        public SongNotes SongNotes { get { return m_SongNotes; } }

        public int CurrentScore { get { return curScore; } }

        public void AddPoints(int points)
        {
            curScore += points;
        }

        public int Multiplier { get { return multiplier; } set { multiplier = value; } }

        #region Music/Gameplay Vars
        //time variables
        double m_iMilliSecondsSinceStart; // Music Offset in MS (post audio offsets)
        double m_iMilliSecondsAtStart; // TimeTick when song started + audio offset
        float m_fSongLength; // song length in ms
        double m_iLastBeatMilliSeconds; // last beat in ms
        double m_LosingFocusOffset; // Time from full pause to next game tick
        double m_WhenWasFocusLost; // Time when we actually lost focus
        public int playTime = 0;
        double m_msOfLastGoodOffset; //The msec of the last good offset
        double m_curSongOffset; // current, not resized, song offset
        //grading data
        double curScorePercent; //% of highest possible score
        /// <summary>
        /// Copied from the current level's data in start.
        /// </summary>
        public float hyperScrollRate = 1f;

        int curScore; //our actual score
        int multiplier; //our actual score multiplier
        int combo; //the current combo
        /// <summary>
        /// A triangle wave recomputed every Update: 0 at each beat, 1 at the half beat, back to 0
        /// at the next beat.
        /// </summary>
        public static float RHYTHM_PULSE = 0;

        float m_iBPM; // beats per minute
        float m_fOffset; // song offset
        float m_fStopOffset; // timeing stop
        int escapePressedTimer = -1;

        int m_nPrevBeat; // last played beat

        //note bitmap data
        int m_iNoteBMPID; //which note type we will use
        /// <summary>
        /// SetNewDeathTimer sets this to the song time 2000 ms ahead; Initialize resets it to 0.
        /// </summary>
        double m_DeathNoIconShowTimer;

        /// <summary>
        /// Replaced by a new instance on each Initialize. While it is active, grading scans every
        /// note from index 0, A-button notes become Y-button notes, proximity bonus is zero and
        /// UpdateMultiplier uses its doubled values.
        /// </summary>
        public AsteroidField m_AsteroidField;
        /// <summary>
        /// Percent gathered only from notes graded while the asteroid field is active, with a step
        /// of 1 / getNumAsteroidSectionNotes; start resets it to 0.
        /// </summary>
        public double asteroidSectionGrade = 0;
        public int bossPartsDestroyed = 0;
        public int bossPartsShot = 0;
        public bool bossDefeated = false;

        /// <summary>
        /// Notes below this index are treated as finished. Update moves it forward at most one note
        /// per frame, and note updates, indicator drawing and grading outside the asteroid field
        /// all start from it.
        /// </summary>
        public int currentNoteIndex; //index of the note we are currently checking for

        public bool bossActive = false;

        /// <summary>
        /// Holds the last grade judged by CheckGrading; Initialize sets it to -1, meaning nothing
        /// judged yet.
        /// </summary>
        int m_iLastJudgmentP1; //used for above the grading receptors.
        /// <summary>
        /// Initialize sets -1; changeSpeedMod either replaces it or adds a change to it.
        /// </summary>
        float m_SpeedMod; //multiply rate

        //graphic IDs
        int FlawlessIconID;
        int ExcellentIconID;
        int GoodIconID;
        int BadIconID;
        int MissIconID;
        int Phenomenal;
        int Impressive;
        int Acceptable;
        int Poor;
        int Atrocious;

        DanceModeIndicators danceModeIndicators;

        public static float NOTE_SPEED = .000245f;

        #endregion

        /// <summary>
        /// Parameterless per-frame callbacks kept in the three lists below, which start rebuilds
        /// for every song.
        /// </summary>
        private delegate void rhythmEvent();
        public Tutorial tutorial; 

        /// <summary>
        /// UpdateRhythmEvents runs these at the very top of Update, before the pause check, so they
        /// run on paused frames too.
        /// </summary>
        List<rhythmEvent> eventsUpdate;
        List<rhythmEvent> eventsDraw;
        List<rhythmEvent> eventsDraw2D;

        int reticalImage;
        int phenomenalIndicator;
        int acceptableIndicator;
        int poorIndicator;
        /// <summary>
        /// -1 until LoadContent stores the image id.
        /// </summary>
        int lineConnector = -1;
        int circleConnector = -1;
        public int lastProximityBonus = 0;
        bool playedShipJumpSound = false;

        /// <summary>
        /// -1 while no exit sequence runs; otherwise the TickCount at which ShowExitSequence began,
        /// and Update times the jump sound, boost and final exit from it.
        /// </summary>
        int exitSequenceTimer = -1;
        bool exitSequenceBoostAway = false;
        int currentNoteState = 0;

        
        /// <summary>
        /// Empty; all setup happens in Initialize, LoadContent and start.
        /// </summary>
        private RhythmEngine()
        {

        }

        /// <summary>
        /// The single shared engine used by the rest of the game.
        /// </summary>
        public static RhythmEngine Instance
        {
            get { return m_RhythmEngineInstance; }
        }

        #region Music Functions
        #region MsecGetter_Functions

        /// <summary>
        /// Song length in milliseconds; getTotalBeats, getMilliSecondsPerBeat and Update's
        /// end-of-song check all read it.
        /// </summary>
        public void SetSongLength(float value)
        {
            m_fSongLength = value;
        }

        #endregion

        #endregion


        #region Load_Content
        /// <summary>
        /// Resets timing, note index and grading state, and makes a new asteroid field and new
        /// dance-mode indicators. It always returns true.
        /// </summary>
        public bool Initialize()
        {
            m_iLastJudgmentP1 = -1;

            //set current note index 
            currentNoteIndex = 0;
            m_SpeedMod = -1; //we will set it later

            //reset time vars
            m_iMilliSecondsSinceStart = -1;
            m_iMilliSecondsAtStart = -1;
            m_DeathNoIconShowTimer = 0;
            m_LosingFocusOffset = 0;
            m_WhenWasFocusLost = -1;
            m_msOfLastGoodOffset = 0;
            m_curSongOffset = 0;

            //create a new asteroid field
            m_AsteroidField = new AsteroidField();

            noteGradingEnabled = true;

            //reset boss stuff
            bossPartsDestroyed = 0; //no parts destroyed
            
            danceModeIndicators = new DanceModeIndicators();
            danceModeIndicators.Initialize();


            return true;
        }
        #region Image_Loading

        /// <summary>
        /// Each LoadImage call returns an id into MediaManager.ContentList, which the draw methods
        /// later index. Requires Initialize first, since it loads content for danceModeIndicators
        /// and m_AsteroidField.
        /// </summary>
        public void LoadContent()
        {
            danceModeIndicators.LoadContent();//load content for this
            
            // GetNoteGradeIcon maps grades 1 to 4 onto these four ids.
            FlawlessIconID = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Grades\\phenomenalbutton", 1, 50, 50, .75f);
            ExcellentIconID = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Grades\\acceptablebutton", 1, 50, 50, .75f);
            BadIconID = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Grades\\poorbutton", 1, 50, 50, .75f);
            MissIconID = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Grades\\atrociousbutton", 1, 50, 50, .75f);
            
            // DrawIndicatorsClassic picks one of these three by grade and draws it beside a note's
            // point total.
            phenomenalIndicator = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud\\phenomenalIndicator", 1, 50, 50, .75f);
            acceptableIndicator = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud\\acceptableIndicator", 1, 50, 50, .75f);
            poorIndicator = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Hud\\poorIndicator", 1, 50, 50, .75f);
            
            Phenomenal = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Grades\\phenomenal", 1, 130, 50, 1f);
            Impressive = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Grades\\impressive", 1, 130, 50, 1f);
            Acceptable = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Grades\\acceptable", 1, 130, 50, 1f);
            Poor = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Grades\\poor", 1, 130, 50, 1f);
            Atrocious = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Grades\\atrocious", 1, 130, 50, 1f);

            // lineConnector is stretched between close notes in DrawIndicatorsClassic; both images
            // load at a 1 by 1 frame size.
            lineConnector = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "hud\\lineConnector", 1, 1, 1, 1f);
            circleConnector = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "hud\\circle", 1, 1, 1, 1f);

            reticalImage = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "Buttons\\retical", 1, 1, 1, 1f);

            m_AsteroidField.LoadContent();
        }



        #endregion
        #endregion
        /// <summary>
        /// Example: with the song clock at 30000, the timer becomes 32000.
        /// </summary>
        public void SetNewDeathTimer()
        {
            m_DeathNoIconShowTimer = (m_iMilliSecondsSinceStart + 2000);
        }

        /// <summary>
        /// Song minutes times BPM. Example: length 180000 ms at 120 BPM gives 180000 / 1000 / 60 =
        /// 3 minutes, times 120 = 360 beats.
        /// </summary>
        public float getTotalBeats()
        {
            float msClearSong = m_fSongLength / 1000 / 60; //how long the song in mins
            msClearSong *= m_iBPM; //how many beats in that time
            return msClearSong;
        }

        /// <summary>
        /// Continuing the example, 180000 / 360 = 500 ms per beat, which works out to 60000 / BPM
        /// whatever the length. A song length of 0 makes getTotalBeats return 0, and 0 / 0 gives
        /// float NaN here.
        /// </summary>
        public float getMilliSecondsPerBeat()
        {
            //we want total ms of the songs devided by the total number of beats
            return m_fSongLength / getTotalBeats();
        }

        /// <summary>
        /// Resets score, combo and multiplier, starts the song muted, then reads the current level
        /// for offset, hyper scroll rate and length. It sets ring speed by tier, rebuilds the
        /// callback lists, and picks the boss shot amount and extra callbacks by song name. Call it
        /// after the notes for the song are loaded into SongNotes, since it reads the file name and
        /// boss length from them.
        /// </summary>
        public void start()
        {
            Map.Map.bulletCollisionEnabled = true;
            
            m_iMilliSecondsSinceStart = 0;
            lastProximityBonus = 0;
            playedShipJumpSound = false;
            asteroidSectionGrade = 0;
            m_AsteroidField.ZPosAsteroidSectionStart = -1;
            curScorePercent = 0;
            curScore = 0;
            combo = 0;
            HighestCombo = 0;
            multiplier = 1;

            string songName = m_SongNotes.getFileName();
            // The song plays and is set to volume 0 straight away; FadeInMusic, registered below,
            // raises it each frame.
            SoundEngine.Instance.PlaySound(songName);
            SoundEngine.Instance.ModifyMusicVolume(m_SongNotes.getFileName(), 0);

            Hud.Instance.Init();

            // Level data is fetched by the current level and tier index; its length is multiplied
            // by 1000 before SetSongLength, so a level length of 150 gives 150000 ms.
            LevelObj temp = LevelManager.Instance.GetLevel(LevelManager.Instance.GetCurrentLevelIndex(), LevelManager.Instance.GetCurrentTierIndex());
            // A level offset of 50 with AUDIO_OFFSET 20 gives m_fOffset = 70, which Update adds to
            // every sound position it reads.
            m_fOffset = temp.offset + AUDIO_OFFSET;
            hyperScrollRate = temp.hyperScrollRate;
            m_iMilliSecondsAtStart = System.Environment.TickCount + DEBUG_MUSIC_OFFSET; //adjust for a bit more ms since the music is off

            GameEngine.Instance.ScrollWorld = true; //scroll the world
            GameEngine.Instance.cameraPanningEnabled = true;

            escapePressedTimer = -1;

            //lets grab total number of beats and set it to total length of that beat
            SetSongLength(temp.length * 1000);


            bossPartsDestroyed = 0; //no parts destroyed
            bossPartsShot = 0; //no parts shot

            // Tiers 1 to 5 raise ring speed by .005 each step; any other tier index leaves
            // GameEngine.RING_SPEED at whatever it held before.
            switch (LevelManager.Instance.GetCurrentTierIndex())
            {
                case 1: GameEngine.RING_SPEED = .04f; break;
                case 2: GameEngine.RING_SPEED = .045f; break;
                case 3: GameEngine.RING_SPEED = .05f; break;
                case 4: GameEngine.RING_SPEED = .055f; break;
                case 5: GameEngine.RING_SPEED = .06f; break;
            }
            
            // New lists each start, so callbacks from the previous song do not carry over.
            eventsUpdate = new List<rhythmEvent>();
            eventsDraw = new List<rhythmEvent>();
            eventsDraw2D = new List<rhythmEvent>();

            // Boss length in ms times 3.1e-08; for a 60000 ms boss this gives 0.00186. Three
            // songs, matched by lower-cased file name below, then scale it by 0.75, 0.30 or 0.50.
            curStageBossShotAmount = SongNotes.bossLengthMS * 3.1e-08f;

            musicVolumeAdjust = 0;
            eventsUpdate.Add(FadeInMusic);

            tutorial = null;
            // A tutorial song turns off camera panning and registers tutorial update and 2D draw
            // callbacks. A non-null tutorial also makes Update ignore a held escape and makes
            // ExitLevel hand off to ExitTutorial.
            if (songName.ToLower() == "tutorial")
            {
                GameEngine.Instance.cameraPanningEnabled = false;
                tutorial = new Tutorial();

                eventsUpdate.Add(UpdateTutorial);
                eventsDraw2D.Add(DrawTutorial);
            }
            else if (songName.ToLower() == "machinerhythm")
            {
                curStageBossShotAmount *= .75f;
                // The current boss's chase update and draw methods run every frame through the
                // event lists for this song only.
                eventsUpdate.Add(MapManager.Instance.GetCurrentBoss().MachineRhythmBossChaseUpdate);
                eventsDraw.Add(MapManager.Instance.GetCurrentBoss().MachineRhythmBossChaseDraw);
            }
            else if (songName.ToLower() == "landofthelost") {
                curStageBossShotAmount *= .30f;
            }
            else if (songName.ToLower() == "tempo")
            {
                curStageBossShotAmount *= .50f;
            }
        }

        /// <summary>
        /// Current music volume during the fade-in, from 0 up to at least 1.
        /// </summary>
        float musicVolumeAdjust = 0f;
        float curStageBossShotAmount = 0f;

        /// <summary>
        /// Returns the value computed in start, including any per-song scaling.
        /// </summary>
        public float GetBossShotAmount()
        {
            return curStageBossShotAmount;
        }

        /// <summary>
        /// Adds GetSpeedOffset() * 0.01 each frame, so with a speed offset of 1 the volume reaches
        /// 1 after 100 frames. At that point the method finds and removes its own entry from
        /// eventsUpdate, ending the fade.
        /// </summary>
        private void FadeInMusic()
        {
            musicVolumeAdjust += GameEngine.GetSpeedOffset() * 0.01f;
            SoundEngine.Instance.ModifyMusicVolume(m_SongNotes.getFileName(), musicVolumeAdjust);

            if (musicVolumeAdjust >= 1)
            {
                for (int i = 0; i < eventsUpdate.Count; i++)
                {
                    // Delegate equality compares both the method and the target instance, so this
                    // matches the entry start added for this engine.
                    if (eventsUpdate[i] == FadeInMusic)
                    {
                        eventsUpdate.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        private void UpdateTutorial()
        {
            tutorial.Update();
        }

        private void DrawTutorial()
        {
            tutorial.Draw();
        }

        /// <summary>
        /// Song time minus the stored last-beat time.
        /// </summary>
        public double getOffsetFromBeat()
        {
            return m_iMilliSecondsSinceStart - m_iLastBeatMilliSeconds;
        }

        //call this during update cycle
        private void UpdateRhythmEvents()
        {
            // Invokes callbacks by index in the order they were registered.
            for (int i = 0; i < eventsUpdate.Count; i++)
            {
                eventsUpdate[i].Invoke();
            }
        }

        private void DrawRhythmEvents()
        {
            for (int i = 0; i < eventsDraw.Count; i++)
            {
                eventsDraw[i].Invoke();
            }
        }

        private void DrawRhythmEvents2D()
        {
            for (int i = 0; i < eventsDraw2D.Count; i++)
            {
                eventsDraw2D[i].Invoke();
            }
        }

        /// <summary>
        /// Pauses the song and sets UPDATING false, which keeps Update on its paused branch until
        /// the game sets it back.
        /// </summary>
        public void PauseRhythmEngine()
        {
            SoundEngine.Instance.PauseSound(m_SongNotes.getFileName());
            Program.game.UPDATING = false;
        }

        public void ResumeRhythmEngine()
        {
            SoundEngine.Instance.ResumeSound(m_SongNotes.getFileName());
        }


        /// <summary>
        /// Returns -1 for a skipped frame (unfocused, paused, just resumed or within the resume
        /// wait), 1 when the level was exited this frame, and 0 otherwise.
        /// </summary>
        public int Update()
        {
            IsRunning = false;
            UpdateRhythmEvents();
            #region Check for state to run Rhythm game

            //check for when the game is NOT focused
            if (!Program.game.UPDATING || GameEngine.Instance.isGamePaused)
            {
                // Pauses the song on every such frame and returns before the song clock or notes
                // change.
                PauseRhythmEngine();
                return -1;
            }
            else if (Program.game.UPDATING && SoundEngine.Instance.GetIsPaused(m_SongNotes.getFileName()))
            {
                //if the game was paused, store the current time so we can wait
                //a moment before resuming music
                if (GameEngine.Instance.isGamePaused)
                {
                    mWaitTimer = System.Environment.TickCount;
                }
                else
                {
                    mWaitTimer = System.Environment.TickCount;
                }

                //Resume music being played
                ResumeRhythmEngine();

                // Returns right after resuming, so the next frames fall into the 200 ms wait
                // before the song clock is read again.
                return -1;
            }
            //the resume wait here is only because there are up to 8 secs in the intro where no notes are played,
            // so a user could create a "pause" exploit
            else if (System.Environment.TickCount - mWaitTimer < 200)
            {
                IsRunning = true;
                //if we are waiting to start the rhythem again, just ignore this frame
                return -1;
            }
            // From here on the frame runs gameplay.
            IsRunning = true;
            #endregion

            // Uses the song time stored by the previous Update, since the clock is refreshed
            // further down. Example at 500 ms per beat: time 1125 gives 1125 % 500 = 125, divided
            // by 250 = 0.5; time 1375 gives 375 / 250 = 1.5, folded below to 0.5.
            RHYTHM_PULSE = (((float)getMSecIn()) % getMilliSecondsPerBeat()) / (getMilliSecondsPerBeat() * .5f);
            if (RHYTHM_PULSE > 1)
            {
                RHYTHM_PULSE = 1 - (RHYTHM_PULSE - 1);
            }
            // Maps the pulse range 0 to 1 onto a bullet size change from -0.15 to 0.15.
            Bullet.SIZE_PULSE = RHYTHM_PULSE * .3f - .15f;

            // Each time a dangerous-section boundary is reported, the asteroid field flips between
            // started and stopped and the dance-mode indicators are shown or hidden.
            if (this.SongNotes.CheckForDangerousSection())
            {
                if (!m_AsteroidField.GetIsActive())
                {
                    m_AsteroidField.StartAsteroidField(m_iMilliSecondsSinceStart);
                }
                else
                {
                    m_AsteroidField.StopAsteroidField();
                }

                danceModeIndicators.ShowHide();
            }

            //get the current song acosutic offset
            m_iMilliSecondsSinceStart = (SoundEngine.Instance.GetSoundOffset(this.SongNotes.FileName) - 153) + m_fOffset;


            // The clock just read is the sound position minus a fixed 153 plus m_fOffset; position
            // 10000 with offset 70 gives 9917. Note updates and index advancing are skipped while
            // the song is paused or when the clock equals the song length exactly.
            if (!SoundEngine.Instance.GetIsPaused(this.SongNotes.FileName) && m_iMilliSecondsSinceStart != m_fSongLength)
            {

                // Every note from the current index to the end is updated each frame.
                for (int i = currentNoteIndex; i < m_SongNotes.GetNotesCount(); i++)
                {
                    var note = m_SongNotes.getNotes(i);
                    note.Update();
                }

                #region Should we wait for a note?
                // A destroyed note is kept 2500 ms plus its hold length past its time; any other
                // note 500 ms plus hold length, and then only once it is outside X -30..30 or more
                // than 14 units from the camera target in Z. Example: a destroyed note at 10000
                // with HoldLength 0 is passed once the clock exceeds 12500.
                if (currentNoteIndex < m_SongNotes.GetNotesCount())
                {
                    var note = m_SongNotes.getNotes(currentNoteIndex);
                    bool moveToNextNote = false;
                    int waitTimeToMove;
                    if (note.Destroyed)
                    {
                        waitTimeToMove = 2500 + (int)note.HoldLength;
                        if (m_iMilliSecondsSinceStart > note.MSIntoSong + waitTimeToMove)
                        {
                            moveToNextNote = true;
                        }
                    }
                    else
                    {
                        waitTimeToMove = 500 + (int)note.HoldLength;
                        if (m_iMilliSecondsSinceStart > note.MSIntoSong + waitTimeToMove)
                        {
                            float zPos = note.Position.Z - Engine3D.Instance.GetCamera().Target.Z;
                            if (note.Position.X < -30 || note.Position.X > 30 || zPos < -14 || zPos > 14)
                            {
                                moveToNextNote = true;
                                
                                // Only notes leaving by position release their light here.
                                Engine3D.Instance.RemoveLight(ref note.light);
                            }
                        }
                    }

                    if (moveToNextNote)
                    {
                        // At most one note is finished per frame, so several overdue notes are
                        // passed over successive frames.
                        note.SetFinished();
                        currentNoteIndex = currentNoteIndex + 1;
                    }
                }
                #endregion
            }

            // The timer is stamped on the first frame escape or Start is held and cleared as soon
            // as it is released, so only a continuous hold counts.
            if (Input.Keyboard.IsKeyDown(Keys.Escape) || Input.GamePadStartPressed)
            {
                if (escapePressedTimer == -1)
                {
                    escapePressedTimer = System.Environment.TickCount;
                }
            }
            else
            {
                escapePressedTimer = -1;
            }

            // With SKIP_TO_RESULTS the song ends once the clock passes 100 ms; otherwise length
            // plus 500, for example 180000 becomes 180500.
            int endSongTimer = Game1.SKIP_TO_RESULTS ? 100 : (int)m_fSongLength + 500;//songs don't begin at time zero, so we need like 500 ms extra to account for the time before
            // Counts only after a hold of more than 2000 ms, and only while the player has lives
            // left.
            bool escapePressed = escapePressedTimer != -1 && System.Environment.TickCount - escapePressedTimer > 2000 && GameEngine.Instance.GetPlayer().GetNumLives() > 0;

            // Play continues while unfocused or paused, before the end time, or while an exit
            // sequence runs, unless the player is dead or escape was held; inside a tutorial a
            // held escape does not stop play.
            bool keepPlaying = (!Program.game.UPDATING || SoundEngine.Instance.GetIsPaused(m_SongNotes.getFileName()) || m_iMilliSecondsSinceStart <= endSongTimer
                || exitSequenceTimer != -1)
                && !GameEngine.Instance.GetPlayer().isDead && (!escapePressed || tutorial != null);

            //when the song is done playing back
            if (!keepPlaying)
            {
                // Death or a held escape exits at once. Escaping a challenge records -999 for all
                // six challenge scores, and escape sends exitToResults false while death sends
                // true.
                if (escapePressed || GameEngine.Instance.GetPlayer().isDead)
                {
                    bool leftAChallenge = ProfileManager.Instance.CurrentChallenge != -1;

                    if (leftAChallenge)
                    {
                        if (escapePressed)
                        {//when the player does not fail out, this is us controlling their results
                            ProfileManager.Instance.SetChallengeScore(-999, -999, -999, -999, -999, -999);
                        }
                    }

                    ExitLevel(!escapePressed, leftAChallenge && !GameEngine.Instance.GetPlayer().isDead); //this will exit the level entirely
                    return 1;
                }

                // Reached when the song time runs out. Once exitSequenceTimer is set, keepPlaying
                // stays true, so the sequence starts only once and the else branch below takes
                // over.
                ShowExitSequence();
            }
            else
            {
                // Timeline from the sequence start: past 2050 ms the jump sound plays once, past
                // 2700 ms the ship boosts away with a shockwave, past 4000 ms the level exits.
                if (exitSequenceTimer != -1)
                {
                    if (!playedShipJumpSound && !exitSequenceBoostAway && System.Environment.TickCount - exitSequenceTimer > 2050)
                    {
                        playedShipJumpSound = true;
                        SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.PLAYER_JUMP);
                    }

                    if (System.Environment.TickCount - exitSequenceTimer > 2700)
                    {
                        if (System.Environment.TickCount - exitSequenceTimer > 4000)
                        {
                            ExitLevel(!escapePressed, false);
                            escapePressedTimer = -1;
                            return 1;
                        }

                        if (!exitSequenceBoostAway)
                        {
                            ParticleEngine.Instance.Shockwave(GameEngine.Instance.GetPlayer().shipWorldPos, Color.LightBlue, Color.LightBlue);
                            exitSequenceBoostAway = true;
                            GameEngine.Instance.GetPlayer().MoveToLocation(new Vector3(0, 0, -30));
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Clears the boost flag, stamps the start time, turns off player input and moves the ship
        /// to z -0.5 while the 3D engine shows its own exit sequence.
        /// </summary>
        private void ShowExitSequence()
        {
            exitSequenceBoostAway = false;
            exitSequenceTimer = System.Environment.TickCount;

            GameEngine.Instance.GetPlayer().EnableInput(false);
            GameEngine.Instance.GetPlayer().MoveToLocation(new Vector3(0, 0, -.5f));
            Engine3D.Instance.ShowExitSequence();
        }

        /// <summary>
        /// A running tutorial hands off to ExitTutorial and returns. Otherwise it records play time
        /// from the song clock, reports stage completion, and, when results are skipped, checks
        /// level goals and leaves the results screen before resetting song, camera, lights,
        /// bullets, notes, powerups, particles and map.
        /// </summary>
        public void ExitLevel(bool exitToResults, bool leftAChallenge)
        {
            if (tutorial != null)
            {
                Instance.ExitTutorial();
                return;
            }


            // Song clock at exit, cut to whole milliseconds.
            playTime = (int) getMSecIn();

            //call level stats
            GameEngine.Instance.StageComplete(exitToResults, leftAChallenge);

            if (!exitToResults)
            {
                LevelGoalManager.Instance.CheckForEndOfLevelGoals();
                GameEngine.Instance.ExitResultsScreen(); //exit the game
            }

            //reset a few data fields
            SoundEngine.Instance.StopSound(m_SongNotes.FileName);
            // Resetting these lets the next start begin from clean timing and exit-sequence state.
            playedShipJumpSound = false;
            bossActive = false;
            m_iMilliSecondsAtStart = -1;
            m_iMilliSecondsSinceStart = -1;

            exitSequenceTimer = -1;

            GameEngine.Instance.GetPlayer().EnableInput(true);

            //reset playing area
            Engine3D.Instance.GetCamera().Target = new Vector3(0, 0, 0);
            Engine3D.Instance.RemoveLights();

            BulletManager.Instance.DestroyBullets();//reset bullets
            m_SongNotes.shutDown(); //reset the note info
            PowerupManager.Instance.Shutdown();
            ParticleEngine.Instance.Shutdown();

            MapManager.Instance.ShutdownCurrentMap();

        }

        /// <summary>
        /// Returns to the main menu and tears down player, song, notes, bullets, powerups and
        /// callbacks, then drops the tutorial and sets SHOW_TUTORIAL to 0.
        /// </summary>
        public void ExitTutorial()
        {
            MenuManager.Instance.GoToScreenId((int)MenuManager.SCREEN_IDS.MAIN_MENU_SCREEN_ID);
            GameEngine.Instance.ExitResultsScreen(); //exit the game
            GameEngine.Instance.GetPlayer().Shutdown();

            SoundEngine.Instance.StopSound(m_SongNotes.FileName);
            m_iMilliSecondsAtStart = -1; m_iMilliSecondsSinceStart = -1;
            exitSequenceTimer = -1;

            //reset playing area
            Engine3D.Instance.GetCamera().Target = new Vector3(0, 0, 0);
            Engine3D.Instance.RemoveLights();
            BulletManager.Instance.DestroyBullets();//reset bullets
            m_SongNotes.shutDown(); //reset the note info
            PowerupManager.Instance.Shutdown();
            ClearEvents();
            tutorial.Shutdown(); tutorial = null; Game1.SHOW_TUTORIAL = 0;
        }

        /// <summary>
        /// Goes to the main menu and sets SHOW_CALIBRATION to 0; no song or note state is touched.
        /// </summary>
        public void ExitCalibration()
        {
            MenuManager.Instance.GoToScreenId((int)MenuManager.SCREEN_IDS.MAIN_MENU_SCREEN_ID);
            

            Game1.SHOW_CALIBRATION = 0;
        }

        /// <summary>
        /// Clears the update and 3D draw lists; eventsDraw2D keeps its entries until the next start
        /// rebuilds it.
        /// </summary>
        public void ClearEvents()
        {
            eventsDraw.Clear();
            eventsUpdate.Clear();
        }

        //when it is time to draw
        public void Draw()
        {

            drawNotes(); //must draw notes first for white wiggle/red laser to appear ABOVE them

            DrawRhythmEvents();

            //show warning before asteroid field starts
            if (this.SongNotes.CheckForDangerousSectionWarning())
            {
                // While the warning shows, the asteroid field's transition-in is advanced on each
                // draw.
                if (m_AsteroidField.IsTransitioningIn())
                {
                    m_AsteroidField.TransitionIn();
                }

                Hud.Instance.DrawWarning();

            }
            else if (this.SongNotes.CheckForDangerousSectionResults())//show asteroid field results
            {
                Hud.Instance.DrawHyperResults();
            }
        }

        

        public void Draw2D()
        {
            DrawRhythmEvents2D();
        }


        /// <summary>
        /// Rounds to two decimals with ties to the even digit: 87.125 becomes 87.12.
        /// </summary>
        public float GetScorePercentage()
        {
            return (float)Math.Round(curScorePercent, 2, MidpointRounding.ToEven);
        }

        public int GetScore()
        {
            return curScore;
        }

        /// <summary>
        /// This method gives points based on accuracy. First is perfect accurate, 
        /// second is close, third is still accurate but more off, 
        /// and fourth is wrong button or off rhythm completely. 
        /// There is no middle ground between close and perfect on sequence/acuracy. 
        /// You either missed the note or were accurate enough to hit it.
        /// </summary>
        /// <param name="grade"></param>
        public void UpdateScore(int grade, float msecOff, float proximity, Note curNote)
        {
            // An ungraded result changes nothing: no score, combo or HUD update.
            if (grade == Note.NO_GRADE)
            {
            }
            else
            {
                // Bonus is MAX_PROX_BONUS minus floor((proximity - 3.85) * 3), capped at
                // MAX_PROX_BONUS and floored at 0. Example: proximity 5.85 gives floor(6) = 6
                // below the cap; any proximity under 3.85 gives the cap.
                int proximityBonus = Math.Min(Note.MAX_PROX_BONUS, Note.MAX_PROX_BONUS - (int)Math.Floor((proximity - 3.85f) * 3));
                proximityBonus = Math.Max(0, proximityBonus);

                // Bonus values 21 to 25 are stretched to 25, 30, 35, 40 and 50, so the closest
                // passes are worth more; lower values pass through unchanged.
                switch (proximityBonus)
                {
                    case 21: proximityBonus = 25; break;
                    case 22: proximityBonus = 30; break;
                    case 23: proximityBonus = 35; break;
                    case 24: proximityBonus = 40; break;
                    case 25: proximityBonus = 50; break;
                }

                // step size = 1/number of notes, depends on number of notes so if you have more 
                // notes you can make mistakes and have a higher grade
                double scoreStepSize = (1f / m_SongNotes.getNumNotes());
                // Grades 1, 2 and 3 add 100%, 75% and 50% of one note's share to the score
                // percent. With 200 notes the step is 0.005, so grade 2 adds 0.375. Grades 3 and 4
                // reset combo and drop any multiplier above 1, and grade 4 also clears the
                // proximity bonus.
                int timingBonus = 0;
                switch (grade)
                {
                    case 1:
                        curScorePercent += scoreStepSize * 100;
                        timingBonus = 150;
                        combo++;
                        break;

                    case 2:
                        curScorePercent += (scoreStepSize * .75) * 100;
                        timingBonus = 115;
                        combo++;
                        break;

                    case 3:
                        curScorePercent += (scoreStepSize * .5) * 100;
                        timingBonus = 50;
                        combo = 0;
                        if (multiplier > 1) multiplier = 1;
                        break;

                    case 4: //4 miss
                        curScorePercent += 0 * 100;
                        combo = 0;
                        proximityBonus = 0;
                        if (multiplier > 1) multiplier = 1;
                        break;
                }

                // In the asteroid field the proximity bonus is zeroed and the section grade
                // accumulates with the same weights; only outside the field is the bonus stored on
                // the note.
                if (m_AsteroidField.GetIsActive())
                {
                    proximityBonus = 0;

                    scoreStepSize = (1f / m_SongNotes.getNumAsteroidSectionNotes());
                    switch (grade)
                    {
                        case 1:
                            asteroidSectionGrade += scoreStepSize * 100;
                            break;
                        case 2:
                            asteroidSectionGrade += (scoreStepSize * .75) * 100;
                            break;
                        case 3:

                            asteroidSectionGrade += (scoreStepSize * .5) * 100;

                            break;
                        case 4: //4 miss

                            asteroidSectionGrade += 0 * 100;

                            break;
                    }
                }
                else
                    curNote.proximityBonus = proximityBonus;

                // The multiplier is recomputed after combo changed, so this hit is already scored
                // with the new multiplier.
                Hud.Instance.ShowGrade(grade);
                UpdateMultiplier();

                // Example: grade 1 with proximity bonus 30 at multiplier 2 gives (150 + 30) * 2 =
                // 360.
                int gradeScore = (timingBonus + proximityBonus) * multiplier;

                int msecBonus = 0;
                // Timing bonus is added after the multiplier, so it is never multiplied: 22 ms off
                // adds 70, turning 360 into 430; more than 35 ms adds nothing.
                if (msecOff <= 20)
                {
                    msecBonus = 125;
                }
                else if (msecOff <= 25)
                {
                    msecBonus = 70;
                }
                else if (msecOff <= 30)
                {
                    msecBonus = 35;
                }
                else if (msecOff <= 35)
                {
                    msecBonus = 15;
                }

                gradeScore += msecBonus;

                curScore += gradeScore;
                curNote.noteScore += gradeScore;

                Hud.Instance.AnimateScore();

                // The running combo after this note replaces the best combo when higher.
                if (combo > HighestCombo)
                {
                    HighestCombo = combo;
                }

                lastProximityBonus = proximityBonus;
            }
        }

        /// <summary>
        /// Combo 4, 8 and 12 give multipliers 2, 3 and 4, doubled to 4, 6 and 8 while the asteroid
        /// field or a boss is active; below 4 it is 1.
        /// </summary>
        public void UpdateMultiplier()
        {
            if (combo >= 12)
            {
                //dependent on if asteroid field or boss is going on
                multiplier = (GetIsAsteroidFieldActive() || bossActive) ? 8 : 4;
            }
            else if (combo >= 8)
            {
                multiplier = (GetIsAsteroidFieldActive() || bossActive) ? 6 : 3;
            }
            else if (combo >= 4)
            {
                multiplier = (GetIsAsteroidFieldActive() || bossActive) ? 4 : 2;
            }
            else
            {
                multiplier = 1;
            }
        }

        /// <summary>
        /// Every ungraded note due within the next 2000 ms of song time is marked MISS with 200 ms,
        /// on both buttons when it has two, and destroyed. These grades are set directly, not
        /// through UpdateScore, so score and combo stay as they are.
        /// </summary>
        public void KillActiveEnemies()
        {
            int curMillisecond = (int)Instance.getMSecIn();
            for (int i = 0; i < m_SongNotes.GetNotesCount(); i++)
            {
                var note = m_SongNotes.getNotes(i);

                if (note.getGrade() == Note.NO_GRADE)
                {
                    // Example: at clock 5000 notes from 5000 through 7000 inclusive are affected.
                    if (note.MSIntoSong >= curMillisecond && note.MSIntoSong <= curMillisecond + 2000)
                    {
                        note.setGrading(Note.MISS, 200);

                        if (note.SecondButtonId != -1)
                            note.setSecondNoteGrading(Note.MISS, 200);

                        note.Destroy(Vector3.Zero, true);

                        // The first attached wall is destroyed at once and removed; the remaining
                        // walls are handed to MapManager to be destroyed on a staggered schedule.
                        if (note.attackWallOnRhythm.Count > 0)
                        {
                            note.Destroyed = true;
                            note.attackWallOnRhythm[0].Destroy(true);
                            note.attackWallOnRhythm.RemoveAt(0);

                            for (int j = 1; j < note.attackWallOnRhythm.Count; j++)
                            {
                                // Example: clock 5000, chainDelay 100, index 1 gives chainStart
                                // 5000 + 100 * 2 = 5200.
                                note.attackWallOnRhythm[j].chainStart = (int)(Instance.getMSecIn() + (note.attackWallOnRhythm[j].chainDelay * (j + 1)));
                            }

                            MapManager.Instance.QueueUpWallsToDestroy(note.attackWallOnRhythm);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Grades the press against the current song clock.
        /// </summary>
        public Note CheckGrading(int buttonIndicator)
        {
            return CheckGrading(buttonIndicator, m_iMilliSecondsSinceStart);
        }

        /// <summary>
        /// This is what recieves the player input
        /// </summary>
        /// <param name="buttonIndicator"></param>
        /// <param name="msecIn"></param>
        public Note CheckGrading(int buttonIndicator, double msecIn)
        {
            Note noteResult = null;

            // No grading while the player avatar is hidden or grading is disabled; both cases
            // return null.
            if (GameEngine.Instance.GetPlayer().drawAvatar == false)
                return noteResult;

            if (!noteGradingEnabled)
                return noteResult;

            // The scan starts at the current note index, or at 0 while the asteroid field is
            // active, and stops after the first note that yields a result; that same note's second
            // button is still checked first.
            int start = 0;
            int judgedGrade = -1;

            #region Check For Beat Note
            if (m_AsteroidField.GetIsActive())
            {
                start = 0;
            }
            else
            {
                start = currentNoteIndex;
            }

            for (int j = start; j < m_SongNotes.GetNotesCount(); ++j)
            {
                if (noteResult != null) break;

                var note = m_SongNotes.getNotes(j);

                //if we are in an unusual play mode, just change the button to "DANCE,"
                if (m_AsteroidField.GetIsActive())
                {
                    // This rewrite changes the note itself, so it stays a Y note after the field
                    // ends.
                    if (note.ButtonID == GameEngine.A_Button)
                    {
                        note.ButtonID = GameEngine.Y_Button; //dance note
                    }
                }

                //This loop continues as long as we haven't hit a beat or go through the entire note stack
                if (note.getGrade() == Note.NO_GRADE && note.ButtonID == buttonIndicator)
                {
                    // Positive means the press came early: a note at 10000 pressed at 9970 gives
                    // +30, and its absolute value 30 is what the timing windows test.
                    note.MSecOffRelative = note.MSIntoSong - msecIn;

                    //We want an absolute value of the msecOff for grading parsing only
                    double msecOffAbs = Math.Abs(note.MSecOffRelative);

                    // Windows are tested tightest first. A press outside every window leaves the
                    // grade NO_GRADE, so the UpdateScore call below does nothing and the scan
                    // moves on to later notes.
                    if(msecOffAbs <= Note.FANTASTIC_TIMING)
                    {
                        noteResult = note;
                        judgedGrade = Note.FANTASTIC;
                        note.setGrading(Note.FANTASTIC, msecOffAbs);
                        note.Hit = true;

                    }
                    else if (msecOffAbs <= Note.EXCELLENT_TIMING)
                    {
                        noteResult = note;
                        judgedGrade = Note.EXCELLENT;
                        note.setGrading(Note.EXCELLENT, msecOffAbs);
                        note.Hit = true;
                    }
                    else if (msecOffAbs <= Note.DECENT_TIMING)
                    {
                        noteResult = note;
                        judgedGrade = Note.DECENT;
                        note.setGrading(Note.DECENT, msecOffAbs);
                        note.Hit = true;
                    }

                    //we want to update the score before we check for second button in the note
                    //this is so the wall position is calculated properly for showing point total
                    Vector3 wallPos = note.attackWallOnRhythm.Count == 0 ? note.Position : note.attackWallOnRhythm[0].matrix.Translation;

                    // The wall's Y is zeroed before measuring the ship's distance to it.
                    wallPos.Y = 0f;
                    float proximity = Vector3.Distance(GameEngine.Instance.GetPlayer().shipWorldPos, wallPos);

                    // Only notes without a hold (HoldLength -1) are scored here.
                    if (note.HoldLength == -1)
                    {
                        UpdateScore(note.getGrade(), (float)msecOffAbs, proximity, note);
                    }
                }

                // The second button is graded on its own, with the same windows and scoring, and
                // writes its own grade; it also overwrites MSecOffRelative.
                if (note.getSecondNoteGrade() == Note.NO_GRADE && note.SecondButtonId != -1)
                {
                    if (note.SecondButtonId == buttonIndicator)
                    {
                        note.MSecOffRelative = note.MSIntoSong - msecIn;

                        //We want an absolute value of the msecOff for grading parsing only
                        double msecOffAbs = Math.Abs(note.MSecOffRelative);

                        if (msecOffAbs <= Note.FANTASTIC_TIMING)
                        {
                            noteResult = note;
                            judgedGrade = Note.FANTASTIC;
                            note.setSecondNoteGrading(Note.FANTASTIC, msecOffAbs);
                        }
                        else if (msecOffAbs <= Note.EXCELLENT_TIMING)
                        {
                            noteResult = note;
                            judgedGrade = Note.EXCELLENT;
                            note.setSecondNoteGrading(Note.EXCELLENT, msecOffAbs);
                        }
                        else if (msecOffAbs <= Note.DECENT_TIMING)
                        {
                            noteResult = note;
                            judgedGrade = Note.DECENT;
                            note.setSecondNoteGrading(Note.DECENT, msecOffAbs);
                        }

                        //this is so the wall position is calculated properly for showing point total
                        Vector3 wallPos = note.attackWallOnRhythm.Count == 0 ? note.Position : note.attackWallOnRhythm[0].matrix.Translation;

                        wallPos.Y = 0f;
                        float proximity = Vector3.Distance(GameEngine.Instance.GetPlayer().shipWorldPos, wallPos);

                        if (note.HoldLength == -1)
                        {
                            UpdateScore(note.getSecondNoteGrade(), (float)msecOffAbs, proximity, note);
                        }
                    }

                }
            }

            // Only a press that produced a grade replaces the last judgment.
            if (judgedGrade != -1) { m_iLastJudgmentP1 = judgedGrade; }

            // Hold-type notes are graded above but reported to the caller as null.
            if (noteResult != null && noteResult.BaddyID == BaddyManager.HOLD_ID) return null;

            #endregion

            return noteResult;
        }

        public bool GetIsAsteroidFieldActive()
        {
            return m_AsteroidField.GetIsActive();
        }

        /// <summary>
        /// The asteroid field draws its own indicators in place of the per-note ones.
        /// </summary>
        public void DrawIndicators(SpriteBatch theSpriteBatch)
        {
            if (m_AsteroidField.GetIsActive())
            {
                m_AsteroidField.Draw();
            }
            else
            {
                DrawIndicatorsClassic(theSpriteBatch);
            }
        }

        /// <summary>
        /// For each note from the current index, picks the button or miss icon, places it on screen
        /// near the note, draws a connector to a close next note and the second-button icon, then
        /// draws icons and point totals only in the Indicator state; the note ring is drawn for
        /// every note.
        /// </summary>
        public void DrawIndicatorsClassic(SpriteBatch theSpriteBatch)
        {
            int start = 0;
            if (m_AsteroidField.GetIsActive())
                start = 0;
            else
                start = currentNoteIndex;

            for (int i = start; i < m_SongNotes.GetNotesCount(); i++)
            {
                var note = m_SongNotes.getNotes(i);

                if (m_AsteroidField.GetIsActive())
                {
                    continue;
                }

                // Notes timed strictly between the first two dangerous-section marks get no icons,
                // rings or connectors.
                if (this.SongNotes.dangerousSections.Count > 0)
                {
                    if (note.MSIntoSong > this.SongNotes.dangerousSections[0].msIntoSong && note.MSIntoSong < this.SongNotes.dangerousSections[1].msIntoSong)
                    {
                        continue; //don't show hints during harmful sections
                    }
                }

                Sprite iconToDraw = null;

                int adjustForXboxOffSet = 0;

                // Without gamepad icons the sprite id is shifted by 4 within ContentList, so
                // ButtonID 2 reads entry 6.
                if (!GameEngine.USE_GAMEPAD_ICONS)
                {
                    adjustForXboxOffSet = 4;
                }

                // Ungraded notes, and undestroyed hold notes not graded MISS, show their button;
                // MISS notes show the miss icon; other graded notes get no icon.
                if (note.getGrade() == Note.NO_GRADE || (note.BaddyID == BaddyManager.HOLD_ID && !note.Destroyed && note.getGrade() != Note.MISS))
                {
                    iconToDraw = MediaManager.Instance.ContentList[note.ButtonID + adjustForXboxOffSet].spriteContainer;
                }
                else if (note.getGrade() == Note.MISS)
                {
                    iconToDraw = MediaManager.Instance.ContentList[GetNoteGradeIcon(note.getGrade())].spriteContainer; //grab the right icon
                }

                int frameOffset = 0;
                int frameOffsetY = 0;

                switch (note.BaddyID)
                {
                    case BaddyManager.HOLD_ID:
                        frameOffset = -80;
                        frameOffsetY = 20;
                        break;
                    case BaddyManager.EXPLODYBITS_ID:
                        frameOffset = 35;
                        frameOffsetY = 45;
                        break;
                }

                if (note.SecondButtonId != -1)
                {
                    frameOffset = 45;
                    frameOffsetY = -10;
                }

                // Screen position comes from gradePosition when set, else the first attached wall,
                // else the note; the frame is then clamped to X 20..1200 and Y 20..650.
                Vector2 noteScreen = note.gradePosition != Vector3.Zero ? Engine3D.Instance.Point3DToScreen2D(note.gradePosition) : Engine3D.Instance.Point3DToScreen2D(note.attackWallOnRhythm.Count == 0 ? note.Position : note.attackWallOnRhythm[0].matrix.Translation);
                Vector2 framePosition = new Vector2(noteScreen.X + 29f - (note.getWidth() / 2) - frameOffset, noteScreen.Y - 25f - frameOffsetY);

                if (framePosition.X < 20f)
                {
                    framePosition.X = 20f;
                }
                else if (framePosition.X > 1200f)
                {
                    framePosition.X = 1200f;
                }

                if (framePosition.Y < 20f)
                {
                    framePosition.Y = 20f;
                }
                else if (framePosition.Y > 650f)
                {
                    framePosition.Y = 650f;
                }

                Vector2 noteVectorPos = framePosition;

                // A connector is drawn when the next note is closer than 500 * 100 / BPM ms; at
                // 120 BPM that is about 416.7 ms. The null check covers the last note.
                Note nextNote = m_SongNotes.getNotes(i + 1);
                if (nextNote != null && nextNote.MSIntoSong - note.MSIntoSong < 500 * (100 / (m_iBPM + .001f))
                    && note.IconAlpha > 0 && (note.HasNoteTimingPassed() || note.RhythmInSite))
                {
                    Vector2 nextNoteScreen = nextNote.gradePosition != Vector3.Zero ? Engine3D.Instance.Point3DToScreen2D(nextNote.gradePosition) : Engine3D.Instance.Point3DToScreen2D(nextNote.attackWallOnRhythm.Count == 0 ? nextNote.Position : nextNote.attackWallOnRhythm[0].matrix.Translation);
                    Vector2 nextFramePos = new Vector2(nextNoteScreen.X, nextNoteScreen.Y);
                    Vector2 nextNoteVectorPos = framePosition + new Vector2(20, 20);

                    switch (nextNote.BaddyID)
                    {
                        case BaddyManager.HOLD_ID:
                            nextFramePos.X += 0;
                            nextFramePos.Y -= 20;
                            break;
                        case BaddyManager.EXPLODYBITS_ID:
                            nextFramePos.X += 0;
                            nextFramePos.Y -= 45;
                            break;
                    }

                    if (nextNote.SecondButtonId != -1)
                    {
                        nextFramePos.X -= 45;
                        nextFramePos.Y += 10;
                    }

                    Sprite lineConnectorSprite = MediaManager.Instance.ContentList[lineConnector].spriteContainer;

                    // The line runs from 20 px right of and below this frame to the next note's
                    // adjusted screen point.
                    float lineDistance = Vector2.Distance(nextFramePos, nextNoteVectorPos);

                    Rectangle lineDrawRect = new Rectangle((int)nextNoteVectorPos.X, (int)nextNoteVectorPos.Y, (int)lineDistance, 27);

                    Vector2 v = nextFramePos - nextNoteVectorPos;
                    v.Normalize();
                    // Subtracting atan2(0, 1), which is 0, leaves the angle of the line from the
                    // positive X axis; the 27 px tall rectangle with origin Y 13 centres the line
                    // on it.
                    float lineRotation = (float)Math.Atan2(v.Y, v.X) - (float)Math.Atan2(0, 1);

                    lineConnectorSprite.DrawWholeImageToDestinationRect(Program.game.SpriteBatch, lineDrawRect, new Color(Color.White, note.IconAlpha), lineRotation, new Vector2(0, 13));

                }

                //setup second note
                Vector2 secondNoteVectorPos = Vector2.Zero;
                Sprite secondIconToDraw = null;
                if (note.SecondButtonId != -1)
                {
                    if (note.getSecondNoteGrade() == Note.NO_GRADE || (note.BaddyID == BaddyManager.HOLD_ID && !note.Destroyed && note.getSecondNoteGrade() != Note.MISS))
                    {
                        secondIconToDraw = MediaManager.Instance.ContentList[note.SecondButtonId + adjustForXboxOffSet].spriteContainer;
                    }
                    else if (note.getSecondNoteGrade() == Note.MISS)
                    {
                        secondIconToDraw = MediaManager.Instance.ContentList[GetNoteGradeIcon(note.getSecondNoteGrade())].spriteContainer; //grab the right icon
                    }

                    // The second icon sits 50 px to the right of the first, with its own ring.
                    secondNoteVectorPos = new Vector2(framePosition.X + 50f, framePosition.Y);
                    note.setNoteRing(theSpriteBatch, secondNoteVectorPos, m_iMilliSecondsSinceStart);
                }


                // Icons, the hold indicator and point totals appear only when the note reports the
                // Indicator state for the current clock.
                Note.IconState canDrawIcon = note.getCanDrawIcon(m_iMilliSecondsSinceStart);
                if (canDrawIcon == Note.IconState.Indicator)
                {
                    if (note.BaddyID == BaddyManager.HOLD_ID)
                    {
                        MediaManager.Instance.ContentList[BaddyManager.holdIndicator[note.curHoldFrame]].spriteContainer.Draw
                            (theSpriteBatch, new Vector2(framePosition.X - 16f, framePosition.Y - 7f), new Color(Color.White, note.IconAlpha), 0, Vector2.Zero, 1.0f);
                    }

                    if (iconToDraw != null)
                    {
                        iconToDraw.DrawWholeImage(theSpriteBatch, noteVectorPos, new Color(Color.White, note.IconAlpha));
                    }

                    if (note.SecondButtonId != -1)
                    {
                        if (secondIconToDraw != null)
                        {
                            secondIconToDraw.DrawWholeImage(theSpriteBatch, secondNoteVectorPos, new Color(Color.White, note.IconAlpha));
                        }

                    }

                    if (note.noteScore != 0)
                    {
                        if (note.SecondButtonId != -1)
                        {
                            noteVectorPos.X += 20;
                        }

                        int gradePointsGradeToShow = 0;

                        // Points are coloured by the first button's grade when it was hit,
                        // otherwise by the second button's grade.
                        if ((note.getGrade() == Note.NO_GRADE || note.getGrade() == Note.MISS))
                        {
                            gradePointsGradeToShow = note.getSecondNoteGrade();
                        }
                        else
                        {
                            gradePointsGradeToShow = note.getGrade();
                        }

                        Color c = Color.White;
                        int grader = phenomenalIndicator;
                        switch (gradePointsGradeToShow)
                        {
                            case 1:
                                grader = phenomenalIndicator;
                                c = new Color((byte)3, (byte)255, (byte)0); break;
                            case 2:
                                grader = acceptableIndicator;
                                c = new Color((byte)215, (byte)240, (byte)0); break;
                            case 3:
                                grader = poorIndicator;
                                c = new Color((byte)235, (byte)150, (byte)0); break;
                        }

                        // An early press by more than 10 ms gives -1, which draws one indicator
                        // left of the points; a late press gives 1, one indicator on the right;
                        // within 10 ms gives 0, indicators on both sides.
                        int msecOffsetDirection = note.MSecOffRelative > 10 ? -1 : (note.MSecOffRelative < -10 ? 1 : 0);

                        // The text Y is -40 + 50 * alpha, so at alpha 1 it sits 10 px below the
                        // icon and rises 50 px as alpha falls to 0.
                        Game1.gradePointsFont.DrawString((int)noteVectorPos.X - 63, (int)noteVectorPos.Y - 40 + (int)(50 * note.IconAlpha), new Color(c, note.IconAlpha), note.noteScore.ToString());

                        if (msecOffsetDirection == 0)
                        {
                            MediaManager.Instance.ContentList[grader].spriteContainer.Draw(Program.game.SpriteBatch, noteVectorPos + new Vector2(-1f * Game1.gradePointsFont.MeasureString(note.noteScore.ToString()) + 23, (-40 + (int)(50 * note.IconAlpha))), new Color(Color.White, note.IconAlpha), 0, Vector2.Zero, 1f);
                            MediaManager.Instance.ContentList[grader].spriteContainer.Draw(Program.game.SpriteBatch, noteVectorPos + new Vector2(Game1.gradePointsFont.MeasureString(note.noteScore.ToString()) + 8, (-40 + (int)(50 * note.IconAlpha))), new Color(Color.White, note.IconAlpha), 0, Vector2.Zero, 1f);
                        }
                        else
                        {
                            int directionOffset = msecOffsetDirection == 1 ? 8 : 23;

                            MediaManager.Instance.ContentList[grader].spriteContainer.Draw(Program.game.SpriteBatch, noteVectorPos + new Vector2((float)(msecOffsetDirection) * Game1.gradePointsFont.MeasureString(note.noteScore.ToString()) + directionOffset, (-40 + (int)(50 * note.IconAlpha))), new Color(Color.White, note.IconAlpha), 0, Vector2.Zero, 1f);
                        }



                    }
                }

                // noteVectorPos may have been shifted 20 px right above for two-button notes with
                // points.
                note.setNoteRing(theSpriteBatch, noteVectorPos, m_iMilliSecondsSinceStart);
            }
        }

        public void DrawIndicatorsHalfWayPoint(SpriteBatch theSpriteBatch)
        {
        }

        public void DrawIndicatorsScrolling(SpriteBatch theSpriteBatch)
        {
        }

        /// <summary>
        /// Draws notes from the current index, skipping destroyed ones and all of them while the
        /// asteroid field is active; stealth notes are gathered and drawn last, whatever their
        /// state.
        /// </summary>
        public void drawNotes()
        {
            int start = currentNoteIndex;
            List<Note> drawOnSpinningBoss = new List<Note>();

            for (int i = m_SongNotes.GetNotesCount(), j = start; j < i; j++)
            {
                var note = m_SongNotes.getNotes(j);
                // Stealth notes are held back for the second loop so they draw after everything
                // else.
                if (note.BaddyID == BaddyManager.STEALTH_ID)
                {
                    drawOnSpinningBoss.Add(note);
                    continue;
                }

                if (!m_AsteroidField.GetIsActive() && !note.Destroyed)
                {
                    note.Draw();
                }
            }

            for (int i = 0; i < drawOnSpinningBoss.Count; i++)
            {
                drawOnSpinningBoss[i].Draw(); //these notes with link connectors spinning to them need to be drawn over the boss so the lines show up
            }
        }

        
        /// <summary>
        /// Finds note n from the current index, then takes the unbroken run of EXPLODYBITS notes
        /// right after it, activates their AI, sets them to chase the player and stamps their spawn
        /// time. Each one starts at n's position with a fanned velocity scaled by .25.
        /// </summary>
        public void SpawnExplodyBits(Note n)
        {
            bool startSpawning = false;
            List<Note> spawning = new List<Note>();
            int count = m_SongNotes.getNumNotes();
            for (int i = currentNoteIndex; i < count; i++)
            {
                if (startSpawning)
                {
                    if (m_SongNotes.getNotes(i).BaddyID != BaddyManager.EXPLODYBITS_ID)
                        break;

                    Note corner = m_SongNotes.getNotes(i);
                    spawning.Add(corner);
                    corner.AI_Path.ActivateAI();
                    corner.SetChasePlayer();
                    corner.MSToSpawn = (float)Instance.getMSecIn();
                }
                else
                {
                    if (m_SongNotes.getNotes(i) == n)
                    {
                        startSpawning = true;
                    }
                }
            }

            // Counts 1 to 4 get a fan of directions; for any other count the array keeps its
            // default zero vectors.
            Vector3[] velocity = new Vector3[spawning.Count];

            switch (spawning.Count)
            {
                case 1:
                    velocity[0] = new Vector3(0,0,-1);
                    break;
                case 2:
                    velocity[0] = new Vector3(-1.4f, 0, -1);
                    velocity[1] = new Vector3(1.4f, 0, -1);
                    break;
                case 3:
                    velocity[0] = new Vector3(-1.4f, 0, -1);
                    velocity[1] = new Vector3(0f, 0, -1.4f);
                    velocity[2] = new Vector3(1.4f, 0, -1);
                    break;
                case 4:
                    velocity[0] = new Vector3(-2f, 0, -1);
                    velocity[1] = new Vector3(-1f, 0, -1.4f);
                    velocity[2] = new Vector3(1f, 0, -1.4f);
                    velocity[3] = new Vector3(2f, 0, -1);
                    break;
            }

            for (int i = 0; i < spawning.Count; i++ )
            {
                Note corner = spawning[i];
                corner.iconVisible = true;
                corner.Position = n.Position;
                // Example: a velocity of (-1.4, 0, -1) becomes (-0.35, 0, -0.25).
                corner.forcedVelocity = velocity[i] * .25f;
            }
        }

        /// <summary>
        /// Grades 1 to 4 map to their icon ids; any other grade gives 9999.
        /// </summary>
        private int GetNoteGradeIcon(int grade)
        {
            switch (grade)
            {
                case 1:
                    return FlawlessIconID;
                case 2:
                    return ExcellentIconID;
                case 3:
                    return BadIconID;
                case 4:
                    return MissIconID;
                default: 
                    return 9999;
            }
        }

        /// <summary>
        /// Returns 9999 for every grade.
        /// </summary>
        private int GetGradeWordIcon(int grade)
        {
            //no more word grades
            return 9999;
        }

        public void shutDown()
        {

        }

        #region Shut_Downs
        public void shutdownGamePlay()
        {
            shutDownMusic();
        }

        public void shutDownMusic()
        {
        }
        #endregion
        #region Misc_Functions

        /// <summary>
        /// A first argument of -1 means add the change: from 1.0, (-1, 0.25) gives 1.25, while (2,
        /// x) sets 2.
        /// </summary>
        public void changeSpeedMod(float fSpeed, float fSpeedChange)
        {
            if (fSpeed == -1)
            {
                m_SpeedMod = m_SpeedMod + fSpeedChange;
            }
            else
            {
                m_SpeedMod = fSpeed;
            }
        }

        /// <summary>
        /// -1 after Initialize or an exit until start sets 0; after that, the value read from the
        /// sound position in Update.
        /// </summary>
        public double getMSecIn()
        {
            return m_iMilliSecondsSinceStart;
        }

        public void setBPM(float bpm)
        {
            m_iBPM = bpm;
        }

        public float getBPM()
        {
            return m_iBPM;
        }

        public int getNoteBMPID()
        {
            return m_iNoteBMPID;
        }

        /// <summary>
        /// Example: 180 degrees gives π.
        /// </summary>
        public double getRadians(double degrees)
        {
            return degrees * (Math.PI / 180);
        }

        /// <summary>
        /// Returns the position of the first carrier note, from the current index on, timed after
        /// the given note; Vector3.Zero when there is none.
        /// </summary>
        public Vector3 GetNextCarrierPosition(Note note)
        {
            Vector3 pos = new Vector3();
            for (int i = currentNoteIndex; i < m_SongNotes.getNumNotes(); i++)
            {
                if (m_SongNotes.getNotes(i).BaddyID == BaddyManager.CARRIER_ID && note.MSIntoSong < m_SongNotes.getNotes(i).MSIntoSong)
                {
                    pos = m_SongNotes.getNotes(i).Position;
                    break;
                }
            }

            return pos;
        }


        #endregion
    }//end class
}//end namespace
