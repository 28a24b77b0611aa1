/*
 * Walks the tutorial stage through its steps by faking the keyboard state that Input reads and by
 * marking notes hit directly, calling Tutorial.Update after each action. Each step is checked to
 * advance only on its own action, so a wrong key or note leaves currentStep unchanged. The level
 * is exited in a finally block, and the test then checks that the tutorial is cleared and the game
 * is back in the MENU state.
 */
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Menu;
using RhythmDestruction_Windows.Source.Rhythm;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class TutorialTests
    {
        private readonly GameFixture fixture;

        public TutorialTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>Holds the keys down in the state Input.Update takes from the keyboard each frame.</summary>
        private static void HoldKeys(params Keys[] keys)
        {
            // A KeyboardState built from no keys has nothing held, so HoldKeys() with no arguments
            // releases every key.
            Private.SetStatic(typeof(Input), "keyboardState", new KeyboardState(keys));
        }

        /// <summary>Marks the first note of the button hit, as RhythmEngine does when the note is shot in time.</summary>
        private static void HitNote(int button)
        {
            SongNotes notes = RhythmEngine.Instance.SongNotes;
            // Only the first unhit note of that button is marked, so repeated calls for one button
            // hit successive notes; the test fails if none is left.
            for (int i = 0; i < notes.GetNotesCount(); i++)
            {
                if (notes.getNotes(i).ButtonID == button && !notes.getNotes(i).Hit)
                {
                    notes.getNotes(i).Hit = true;
                    return;
                }
            }
            Assert.Fail("the tutorial stage has no note of button " + button);
        }

        [Fact]
        public void TutorialStageStartsTheTutorialWhichAdvancesOnlyOnTheAskedAction()
        {
            fixture.Frames(5);
            LevelSelectScreen.LoadTutorial();
            // The frames after loading let the stage start before RhythmEngine.Instance.tutorial
            // is read.
            fixture.Frames(3);

            // levels.dat names the stage "Tutorial"; RhythmEngine creates the prompts for it.
            Tutorial tutorial = RhythmEngine.Instance.tutorial;
            Assert.NotNull(tutorial);
            Assert.Equal(Tutorial.Step.MOVE, tutorial.currentStep);
            InputControlSettings controls = GameEngine.Instance.playerControls;

            try
            {
                // The sprint key is not the move action, so the step must stay at MOVE until the
                // left key is held.
                HoldKeys(controls.GetSprintKey());
                tutorial.Update();
                Assert.Equal(Tutorial.Step.MOVE, tutorial.currentStep);
                HoldKeys(controls.GetLeftKey());
                tutorial.Update();
                Assert.Equal(Tutorial.Step.BOOST, tutorial.currentStep);

                HoldKeys(controls.GetUpKey());
                tutorial.Update();
                Assert.Equal(Tutorial.Step.BOOST, tutorial.currentStep);
                HoldKeys(controls.GetSprintKey());
                tutorial.Update();
                Assert.Equal(Tutorial.Step.SHOOT_DOWN, tutorial.currentStep);
                // All keys are released before the shooting steps, which are driven by hit notes
                // alone.
                HoldKeys();

                // Shooting a note of another direction does not count for the down step.
                HitNote(GameEngine.X_Button);
                tutorial.Update();
                Assert.Equal(Tutorial.Step.SHOOT_DOWN, tutorial.currentStep);
                HitNote(GameEngine.A_Button);
                tutorial.Update();
                Assert.Equal(Tutorial.Step.SHOOT_LEFT, tutorial.currentStep);

                // The left note shot before this step began is not counted again.
                tutorial.Update();
                Assert.Equal(Tutorial.Step.SHOOT_LEFT, tutorial.currentStep);
                // A fresh hit on X_Button is needed here because the earlier one was not counted.
                HitNote(GameEngine.X_Button);
                tutorial.Update();
                Assert.Equal(Tutorial.Step.SHOOT_RIGHT, tutorial.currentStep);
                // Hitting B passes SHOOT_RIGHT, and the Y hit then reaches DONE.
                HitNote(GameEngine.B_Button);
                tutorial.Update();
                HitNote(GameEngine.Y_Button);
                tutorial.Update();
                Assert.Equal(Tutorial.Step.DONE, tutorial.currentStep);
            }
            finally
            {
                // This runs even when an assertion fails, so no key stays held and the level is
                // still exited.
                HoldKeys();
                RhythmEngine.Instance.ExitLevel(false, false);
            }

            Assert.Null(RhythmEngine.Instance.tutorial);
            Assert.Equal(GameEngine.GameState.MENU, GameEngine.Instance.currentGameState);
            fixture.Frames(3);
        }
    }
}
