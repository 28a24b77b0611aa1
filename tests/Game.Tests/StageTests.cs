using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows;
using RhythmDestruction_Windows.Source.Audio;
using RhythmDestruction_Windows.Source.Baddy;
using RhythmDestruction_Windows.Source.Baddy.BulletManagement;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Map;
using RhythmDestruction_Windows.Source.Menu;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Offline play from level select to results, driven by the game's keys and menus. The song
    /// clock is the song stream's position, so a stage is moved on by moving that position.
    /// </summary>
    [Collection("Game")]
    public class StageTests
    {
        private readonly GameFixture fixture;

        public StageTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        void Frames(int n)
        {
            fixture.Frames(n);
        }

        void Press(Keys key)
        {
            fixture.Press(key);
        }

        /// <summary>The key that plays a note's button.</summary>
        static Keys KeyOf(int button)
        {
            return button == GameEngine.A_Button ? Keys.Down : button == GameEngine.B_Button ? Keys.Right :
                button == GameEngine.X_Button ? Keys.Left : Keys.Up;
        }

        /// <summary>Holds a key for ms of real time.</summary>
        void Hold(Keys key, int ms)
        {
            GameFixture.HeldKeys.Add(key);
            for (int end = Environment.TickCount + ms; Environment.TickCount < end && InGame; )
                Frames(1);
            GameFixture.HeldKeys.Remove(key);
            Frames(1);
        }

        static bool InGame { get { return GameEngine.Instance.currentGameState == GameEngine.GameState.IN_GAME; } }
        static double SongMs { get { return RhythmEngine.Instance.getMSecIn(); } }

        /// <summary>Moves the song, and with it the stage, on to ms.</summary>
        void SkipTo(double ms)
        {
            Step(ms);
            Frames(1);
        }

        /// <summary>Moves the song on to ms and runs the one frame that reads it.</summary>
        void Step(double ms)
        {
            string song = RhythmEngine.Instance.SongNotes.FileName;
            foreach (object container in (IEnumerable)Private.Get(SoundEngine.Instance, "mSoundList"))
                foreach (SoundFile file in (List<SoundFile>)Private.Get(container, "soundFiles"))
                    if (file.FileName == song)
                        SoundEngine.Instance.SetSoundOffset(song, (ms - SongMs) * file.WaveFormat.AverageBytesPerSecond / 1000);
            Frames(1);
        }

        /// <summary>Play offline, then Play on the main menu.</summary>
        void ToLevelSelect()
        {
            Frames(1);
            Game1.SHOW_CALIBRATION = 0;
            Game1.SHOW_TUTORIAL = 0;
            ProfileManager.Instance.SetOnlineMode(false);
            MenuManager.Instance.GoToScreenId(0);
            Frames(1);

            // What other tests leave open on the main menu is closed as a player closes it: the
            // tutorial prompt with Escape, the audio calibration with pad B, a popup by its button.
            if (MainMenuScreen.showingTutorialPop)
                Press(Keys.Escape);
            if (((AutoAudioOffset)Private.Get(MenuManager.Instance, "autoAudioOffset")).IsActive())
            {
                Private.SetStatic(typeof(Input), "gamePadState", new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(Buttons.B), new GamePadDPad()));
                MenuManager.Instance.Update();
                Private.SetStatic(typeof(Input), "gamePadState", new GamePadState());
            }
            if (MenuManager.Instance.GetPopup() != null)
                MenuManager.Instance.ClosePopup();
            MenuManager.Instance.GoToScreenId(MenuManager.LEVEL_SELECT_ID);
            Frames(1);
        }

        static LevelManager Levels { get { return LevelManager.Instance; } }
        static int SelectedTier { get { return (int)Private.GetStatic(typeof(LevelSelectScreen), "currentLevelTier"); } }
        static int SelectedIndex { get { return (int)Private.GetStatic(typeof(LevelSelectScreen), "currentLevelSelected"); } }
        static string SelectedLevel
        {
            get { return Levels.GetLevel(SelectedIndex, SelectedTier).fileName; }
        }

        // A scroll animates over the next frames, and level select refuses another until it ends.
        void Scroll(Keys key)
        {
            Press(key);
            Frames(16);
        }

        /// <summary>Level select, the stage picked, Enter: the loading screen loads it.</summary>
        void LoadStage(string fileName)
        {
            ToLevelSelect();
            while (SelectedTier != 1 || SelectedIndex != 0)
                Scroll(Keys.W);
            while (SelectedLevel != fileName)
                Scroll(Keys.S);
            Press(Keys.Enter);
            Assert.Equal(9, MenuManager.Instance.CurrentScreenIdx);
            fixture.WaitForLoading();
        }

        static int CountButtons(SongNotes notes)
        {
            int buttons = 0;
            for (int i = 0; i < notes.GetNotesCount(); i++)
                buttons += notes.getNotes(i).SecondButtonId != -1 ? 2 : 1;
            return buttons;
        }

        void StartStage(string fileName)
        {
            LoadStage(fileName);
            Press(Keys.Enter);
            Assert.True(InGame);
        }

        [Fact]
        public void LevelSelectListsTheLevelsByTier()
        {
            ToLevelSelect();
            Assert.Equal(MenuManager.LEVEL_SELECT_ID, MenuManager.Instance.CurrentScreenIdx);
            Assert.Equal("Tutorial", Levels.tutorial.fileName);
            Assert.Equal(2, Levels.GetNumTiers());

            while (SelectedTier != 1 || SelectedIndex != 0)
                Scroll(Keys.W);
            var listed = new List<string>();
            string last = null;
            while (SelectedLevel != last)
            {
                last = SelectedLevel;
                listed.Add(SelectedTier + ":" + last);
                Scroll(Keys.S);
            }
            Assert.Equal(new[] { "1:LandOfTheLost", "1:Who", "1:YouBringTheRain", "2:MachineRhythm" }, listed);

            // Up from the first stage of tier 2 goes to the last of tier 1.
            Scroll(Keys.W);
            Assert.Equal("1:YouBringTheRain", SelectedTier + ":" + SelectedLevel);
        }

        [Fact]
        public void LoadingAStageParsesItsMapAndNotes()
        {
            LoadStage("LandOfTheLost");
            Assert.Equal(GameEngine.GameState.LOADING_LEVEL, GameEngine.Instance.currentGameState);
            LevelObj level = Levels.loadedLevel;
            Assert.Equal("LandOfTheLost", level.fileName);
            Assert.Equal(int.Parse(level.levelNumNotes), RhythmEngine.Instance.SongNotes.GetNotesCount());
            // Each group of notes has the one note that closes it, where the group's powerup drops.
            var notes = Enumerable.Range(0, RhythmEngine.Instance.SongNotes.GetNotesCount()).Select(RhythmEngine.Instance.SongNotes.getNotes);
            Assert.All(notes.GroupBy(note => note.groupIndex), group => Assert.Single(group, note => note.lastInGroup));
            // The map's scroll speed drops to 0 where its boss section begins.
            Assert.Contains(RhythmEngine.Instance.scrollSpeedChanges, s => s.speed == 0 && s.msIn > 0);
            Assert.NotNull(MapManager.Instance.GetCurrentBoss().bossRef);

            Press(Keys.Enter);
            Assert.True(InGame);
            Hold(Keys.Escape, 2600);
        }

        [Fact]
        public void AStageRunsToTheResultsScreenWithItsNotesGraded()
        {
            StartStage("LandOfTheLost");
            SongNotes notes = RhythmEngine.Instance.SongNotes;
            Note first = notes.getNotes(0);
            // The key is read in the next frame: the one whose song time is the nearest to the note's.
            double step = 0;
            while (SongMs + step * 1.5 < first.MSIntoSong)
            {
                double before = SongMs;
                Frames(1);
                step = SongMs - before;
            }
            Press(KeyOf(first.ButtonID));

            // The grade follows from how far off the note's time the press came.
            double off = Math.Abs(first.MSecOff);
            Assert.True(off <= 200, "pressed " + off + " ms off");
            Assert.Equal(off <= 35 ? 1 : off <= 120 ? 2 : 3, first.getGrade());

            // The turret that comes into view first, a single gun with no start time, fires at the ship.
            while (SongMs < 30000 && BulletManager.Instance.bullets.All(b => b.IsPlayerBullet))
                Step(SongMs + 250);
            Assert.Contains(BulletManager.Instance.bullets, b => !b.IsPlayerBullet);

            int buttons = CountButtons(notes);
            SkipTo(Levels.loadedLevel.length * 1000 + 600);
            for (int i = 0; i < 400 && InGame; i++)
                Frames(1);
            Assert.Equal(4, MenuManager.Instance.CurrentScreenIdx);

            object results = MenuManager.Instance.GetResultsScreen();
            Assert.Equal(1, (int)Private.Get(results, "numFantastic") + (int)Private.Get(results, "numExcellent") + (int)Private.Get(results, "numDecent"));
            Assert.Equal(buttons - 1, Private.Get(results, "numMiss"));

            // Play Again, Level Select, Main Menu: Level Select is chosen first. Play Again loads
            // the stage anew.
            Frames(5);
            Press(Keys.Left);
            Press(Keys.Enter);
            Assert.Equal(9, MenuManager.Instance.CurrentScreenIdx);
            fixture.WaitForLoading();
            Press(Keys.Enter);
            Assert.True(InGame);
            Assert.Equal(buttons, CountButtons(notes));
            Hold(Keys.Escape, 2600);
        }

        static BossManager Boss { get { return MapManager.Instance.GetCurrentBoss(); } }

        /// <summary>The step the boss code is at: its state (state2 for MachineRhythm's chase).</summary>
        static int BossStep(string field = "state")
        {
            return (int)Private.Get(Boss, field);
        }

        /// <summary>
        /// Moves the song on to ms half a second at a time, as it plays on: a boss step waits for a song time or for
        /// an ease to end, and the eases run on song time too. With hitBossNotes each boss note on the way is played:
        /// its key (both keys of a pair) pressed in the frame that the song reaches its time.
        /// </summary>
        void PlayTo(double ms, bool hitBossNotes)
        {
            SongNotes notes = RhythmEngine.Instance.SongNotes;
            for (int i = 0; i < notes.GetNotesCount(); i++)
            {
                Note note = notes.getNotes(i);
                if (!hitBossNotes || !note.isAPartOfBoss || note.MSIntoSong <= SongMs || note.MSIntoSong > ms)
                    continue;
                while (SongMs < note.MSIntoSong - 500)
                    Step(SongMs + 500);
                Keys[] keys = note.SecondButtonId == -1 ? new[] { KeyOf(note.ButtonID) } : new[] { KeyOf(note.ButtonID), KeyOf(note.SecondButtonId) };
                GameFixture.HeldKeys.AddRange(keys);
                Step(note.MSIntoSong);
                foreach (Keys key in keys)
                    GameFixture.HeldKeys.Remove(key);
            }
            while (SongMs < ms)
                Step(Math.Min(ms, SongMs + 500));
        }

        /// <summary>Plays the boss section's notes up to ms, then checks that they beat the boss.</summary>
        void DefeatBossTo(double ms)
        {
            PlayTo(ms, true);
            Assert.True(RhythmEngine.Instance.bossDefeated, RhythmEngine.Instance.bossPartsDestroyed + " of " +
                RhythmEngine.Instance.SongNotes.totalBossNotes + " boss notes hit");
        }

        /// <summary>Plays on to ms and checks that the boss paid its bonus on the way: 10,000 points, shown on the HUD.</summary>
        void PlayToBonus(double ms)
        {
            int score = RhythmEngine.Instance.CurrentScore;
            object shown = Private.Get(Hud.Instance, "bonusPointsTimer");
            PlayTo(ms, true);
            Assert.NotEqual(shown, Private.Get(Hud.Instance, "bonusPointsTimer"));
            Assert.Equal(10000, Private.Get(Hud.Instance, "bonusPointsAmount"));
            Assert.True(RhythmEngine.Instance.CurrentScore - score >= 10000);
        }

        [Fact]
        public void LandOfTheLostsBossSinksAndFiresItsBeamsWhenItStands()
        {
            StartStage("LandOfTheLost");
            BossManager boss = Boss;
            SongNotes notes = RhythmEngine.Instance.SongNotes;
            SkipTo(notes.bossSections[0].msIntoSong - 2500);
            PlayTo(notes.bossSections[0].msIntoSong, false);
            Assert.True(boss.active);
            SkipTo(notes.lastBossNoteMS - 500);

            // No boss note is played: half a second after the last one the boss sinks, then it gets three fire
            // beams that fire from 189.7 s, and leaves.
            PlayTo(notes.lastBossNoteMS + 200, false);
            Assert.Equal(0, BossStep());
            PlayTo(192500, false);
            Assert.Equal(3, BossStep());
            var beams = (List<BeamCannon>)Private.Get(boss, "beamCannons");
            Assert.Equal(3, beams.Count);
            Assert.All(beams, beam => Assert.True((bool)Private.Get(beam, "firing")));
            Hold(Keys.Escape, 2600);
        }

        [Fact]
        public void WhosBossSwingsItsArmsAndExplodesWhenBeaten()
        {
            StartStage("Who");
            SongNotes notes = RhythmEngine.Instance.SongNotes;
            SkipTo(notes.bossSections[0].msIntoSong - 2500);

            // The ship flies up under the boss, and the goal's flag, set once the arms are out, holds.
            GameFixture.HeldKeys.Add(Keys.W);
            for (int end = Environment.TickCount + 5000; Environment.TickCount < end && GameEngine.Instance.GetPlayer().GetPosition().Z > -7; )
                Frames(1);
            GameFixture.HeldKeys.Remove(Keys.W);
            PlayTo(135000, true);
            Assert.True(BossStep() >= 2);
            Assert.True(Boss.stayedCloseToBoss);

            // The last step waits for note 115, the last boss note; the boss, beaten, explodes.
            Assert.Equal(notes.lastBossNoteMS, (int)notes.getNotes(115).MSIntoSong);
            DefeatBossTo(165000);
            Assert.Equal(15, BossStep());
            PlayToBonus(notes.lastBossNoteMS + 500);
            Assert.Equal(17, BossStep());
            Assert.False(Boss.bossRef.draw);
            Hold(Keys.Escape, 2600);
        }

        [Fact]
        public void YouBringTheRainsBossExplodesWhenBeaten()
        {
            StartStage("YouBringTheRain");
            SongNotes notes = RhythmEngine.Instance.SongNotes;
            SkipTo(notes.bossSections[0].msIntoSong - 2500);
            DefeatBossTo(notes.lastBossNoteMS);
            PlayTo(189000, false);
            Assert.Equal(8, BossStep());
            PlayToBonus(190500);
            Assert.Equal(9, BossStep());
            Assert.False(Boss.bossRef.draw);
            Hold(Keys.Escape, 2600);
        }

        [Fact]
        public void MachineRhythmsBossChasesThenExplodesWhenBeaten()
        {
            StartStage("MachineRhythm");
            SongNotes notes = RhythmEngine.Instance.SongNotes;

            // The chase: the eye runs ahead of the camera carrying notes 205-211, then dives to the boss.
            SkipTo(153000);
            PlayTo(181000, false);
            Assert.Equal(18, BossStep("state2"));

            DefeatBossTo(notes.lastBossNoteMS);
            PlayTo(221500, false);
            Assert.Equal(9, BossStep());
            PlayToBonus(222500);
            Assert.Equal(10, BossStep());
            Hold(Keys.Escape, 2600);
        }

        [Fact]
        public void HoldingEscapeQuitsAStage()
        {
            StartStage("Who");
            Hold(Keys.Escape, 1000);
            Assert.True(InGame);

            Hold(Keys.Escape, 4000);
            Assert.False(InGame);
            Assert.Equal(MenuManager.LEVEL_SELECT_ID, MenuManager.Instance.CurrentScreenIdx);
        }

        [Fact]
        public void TheTutorialStageStartsTheTutorial()
        {
            ToLevelSelect();
            // The first main menu visit offers the tutorial: Enter, then Keyboard.
            Game1.SHOW_TUTORIAL = 1;
            MenuManager.Instance.GoToScreenId(0);
            Frames(1);
            Press(Keys.Enter);
            Assert.NotNull(MenuManager.Instance.GetPopup());
            Press(Keys.Enter);

            Assert.True(InGame);
            Assert.Equal("Tutorial", RhythmEngine.Instance.SongNotes.FileName);
            Tutorial tutorial = RhythmEngine.Instance.tutorial;
            Assert.Equal(Tutorial.Step.MOVE, tutorial.currentStep);
            Hold(Keys.A, 200);
            Assert.Equal(Tutorial.Step.BOOST, tutorial.currentStep);

            // Escape does not leave the tutorial; its end leads to the main menu.
            Hold(Keys.Escape, 2600);
            Assert.True(InGame);
            SkipTo(Levels.tutorial.length * 1000 + 600);
            for (int i = 0; i < 400 && InGame; i++)
                Frames(1);
            Assert.Null(RhythmEngine.Instance.tutorial);
            Assert.Equal(0, MenuManager.Instance.CurrentScreenIdx);

            // The stage played next runs.
            StartStage("Who");
            Frames(10);
            Assert.True(InGame);
            Hold(Keys.Escape, 2600);
        }
    }
}
