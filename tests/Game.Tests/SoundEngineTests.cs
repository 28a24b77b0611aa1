using System.Diagnostics;
using RhythmDestruction_Windows.Source.Audio;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The game's sound engine on the MP3 reader and the DynamicSoundEffectInstance player that stand in for NAudio's
    /// Windows classes: a level's song (an MP3 named .rda) is played as the rhythm engine plays it, and its position is
    /// the song clock. The player is fed from FrameworkDispatcher.Update, so the game's frames are run meanwhile.
    /// Run with ALSOFT_DRIVERS=null where there is no sound card.
    /// </summary>
    [Collection("Game")]
    public class SoundEngineTests
    {
        private readonly GameFixture fixture;

        public SoundEngineTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>Runs frames for the given wall-clock time.</summary>
        private void RunFor(int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
                fixture.Frames(1);
        }

        [Fact]
        public void PlayedSongPositionAdvancesWithTheClock()
        {
            SoundEngine.Instance.LoadSound("Tutorial", "Content\\Levels\\Tutorial\\Tutorial.rda", 1);
            SoundEngine.Instance.PlaySound("Tutorial", 0);
            Stopwatch watch = Stopwatch.StartNew();

            RunFor(1000);
            double first = SoundEngine.Instance.GetSoundOffset("Tutorial");
            long firstClock = watch.ElapsedMilliseconds;
            RunFor(1000);
            double second = SoundEngine.Instance.GetSoundOffset("Tutorial");
            long secondClock = watch.ElapsedMilliseconds;

            // The position runs a few buffers (tens of ms) ahead of the sound heard. Slow frames may let the player
            // run dry for a moment, so it may fall behind the clock a little, but never runs far ahead of it.
            Assert.InRange(first, firstClock * 0.7, firstClock + 250);
            Assert.InRange(second - first, (secondClock - firstClock) * 0.7, (secondClock - firstClock) + 250);
            SoundEngine.Instance.StopSound("Tutorial");
        }

        [Fact]
        public void ASoundWithCopiesIsReadAndStoppedOnTheCopyPlaying()
        {
            SoundEngine.Instance.LoadSound("WhoCopies", "Content\\Levels\\Who\\Who.rda", 2);
            SoundEngine.Instance.PlaySound("WhoCopies", 0);
            RunFor(300);

            // The idle copy waits at its end (the song's whole length); the copy playing is 300 ms in.
            Assert.InRange(SoundEngine.Instance.GetSoundOffset("WhoCopies"), 0, 1000);
            SoundEngine.Instance.StopSound("WhoCopies");
            Assert.True(SoundEngine.Instance.GetSoundOffset("WhoCopies") > 100000);
        }

        [Fact]
        public void PausedSongResumesWhereItStopped()
        {
            SoundEngine.Instance.LoadSound("Who", "Content\\Levels\\Who\\Who.rda", 1);
            SoundEngine.Instance.PlaySound("Who", 0);
            RunFor(500);

            SoundEngine.Instance.PauseSound("Who");
            Assert.True(SoundEngine.Instance.GetIsPaused("Who"));
            RunFor(500);

            SoundEngine.Instance.ResumeSound("Who");
            Assert.False(SoundEngine.Instance.GetIsPaused("Who"));
            // The rhythm engine reads the clock again 200 ms after resuming. The pause parked the stream at its end;
            // resuming puts it back at the pause point (about 500 ms), so the pause's 500 ms are not counted.
            RunFor(200);
            Assert.InRange(SoundEngine.Instance.GetSoundOffset("Who"), 350, 1000);
            SoundEngine.Instance.StopSound("Who");
        }
    }
}
