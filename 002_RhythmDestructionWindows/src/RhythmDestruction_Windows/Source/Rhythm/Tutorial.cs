using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.UI;

namespace RhythmDestruction_Windows.Source.Rhythm
{
    /// <summary>
    /// Step-by-step prompts shown while the tutorial stage plays: move, boost, then shoot a note
    /// of each direction. A step advances only when the player does what it asks. RhythmEngine
    /// creates it for the song "tutorial" and runs Update and Draw as rhythm events.
    /// </summary>
    public class Tutorial
    {
        /// <summary>
        /// Set by the tutorial popup before the stage loads: keyboard keys are shown when true,
        /// gamepad buttons otherwise.
        /// </summary>
        public static bool USING_KEYBOARD = true;

        public enum Step
        {
            MOVE = 0,
            BOOST,
            SHOOT_DOWN,
            SHOOT_LEFT,
            SHOOT_RIGHT,
            SHOOT_UP,
            DONE
        }

        public Step currentStep;

        /// <summary>
        /// Notes of the step's button already shot when the step began; the step advances once
        /// the count goes past it.
        /// </summary>
        private int notesShotAtStepStart = 0;

        /// <summary>
        /// How long the closing message stays up, in milliseconds.
        /// </summary>
        private const int DONE_MESSAGE_TIME = 5000;
        private int doneTime = -1;

        public Tutorial()
        {
            currentStep = Step.MOVE;
        }

        public void Update()
        {
            switch (currentStep)
            {
                case Step.MOVE:
                    // The same calls that move the ship in GameEngine.HandleIngameInput.
                    if (GameEngine.Instance.IsLeftPressed(false) || GameEngine.Instance.IsRightPressed(false) ||
                        GameEngine.Instance.IsUpPressed(false) || GameEngine.Instance.IsDownPressed(false))
                    {
                        NextStep();
                    }
                    break;

                case Step.BOOST:
                    if (GameEngine.Instance.IsSprintPressed())
                    {
                        NextStep();
                    }
                    break;

                case Step.SHOOT_DOWN:
                case Step.SHOOT_LEFT:
                case Step.SHOOT_RIGHT:
                case Step.SHOOT_UP:
                    if (CountNotesShot(GetStepButton()) > notesShotAtStepStart)
                    {
                        NextStep();
                    }
                    break;
            }
        }

        private void NextStep()
        {
            currentStep++;

            if (currentStep == Step.DONE)
            {
                doneTime = Environment.TickCount;
            }
            else
            {
                notesShotAtStepStart = CountNotesShot(GetStepButton());
            }
        }

        /// <summary>
        /// The note button each shooting step asks for, matching the attack directions of
        /// GameEngine.HandleIngameInput: A down, X left, B right, Y up. -1 for the other steps.
        /// </summary>
        private int GetStepButton()
        {
            switch (currentStep)
            {
                case Step.SHOOT_DOWN:
                    return GameEngine.A_Button;
                case Step.SHOOT_LEFT:
                    return GameEngine.X_Button;
                case Step.SHOOT_RIGHT:
                    return GameEngine.B_Button;
                case Step.SHOOT_UP:
                    return GameEngine.Y_Button;
            }
            return -1;
        }

        /// <summary>
        /// Counts the stage's notes of the given button that were hit, on either of a note's
        /// buttons; a miss does not count.
        /// </summary>
        private int CountNotesShot(int button)
        {
            SongNotes songNotes = RhythmEngine.Instance.SongNotes;
            int count = 0;
            for (int i = 0; i < songNotes.GetNotesCount(); i++)
            {
                Note note = songNotes.getNotes(i);
                if (note.ButtonID == button && note.Hit)
                {
                    count++;
                }
                else if (note.SecondButtonId == button && note.getSecondNoteGrade() <= Note.DECENT)
                {
                    count++;
                }
            }
            return count;
        }

        private string GetPrompt()
        {
            InputControlSettings controls = GameEngine.Instance.playerControls;

            switch (currentStep)
            {
                case Step.MOVE:
                    if (USING_KEYBOARD)
                        return "Move your ship with " + controls.GetUpLabel() + ", " + controls.GetLeftLabel() + ", " + controls.GetDownLabel() + " and " + controls.GetRightLabel();
                    return "Move your ship with the left stick or the D-pad";

                case Step.BOOST:
                    if (USING_KEYBOARD)
                        return "Hold " + controls.GetSprintLabel() + " to boost";
                    return "Hold a trigger or a bumper to boost";

                case Step.SHOOT_DOWN:
                    return "Press " + (USING_KEYBOARD ? controls.GetAttackDownLabel() : "A") + " to shoot a down note as it crosses the bar";

                case Step.SHOOT_LEFT:
                    return "Press " + (USING_KEYBOARD ? controls.GetAttackLeftLabel() : "X") + " to shoot a left note as it crosses the bar";

                case Step.SHOOT_RIGHT:
                    return "Press " + (USING_KEYBOARD ? controls.GetAttackRightLabel() : "B") + " to shoot a right note as it crosses the bar";

                case Step.SHOOT_UP:
                    return "Press " + (USING_KEYBOARD ? controls.GetAttackUpLabel() : "Y") + " to shoot an up note as it crosses the bar";
            }

            // The closing message stays up for DONE_MESSAGE_TIME, then nothing is shown.
            if (doneTime != -1 && Environment.TickCount - doneTime < DONE_MESSAGE_TIME)
            {
                return "Well done! Play on to the end of the song";
            }
            return "";
        }

        /// <summary>
        /// Draws the current prompt near the top of the screen, inside RhythmEngine's 2D pass
        /// where the SpriteBatch is already begun.
        /// </summary>
        public void Draw()
        {
            string prompt = GetPrompt();
            if (prompt == "")
            {
                return;
            }

            SpriteBatch sb = Program.game.SpriteBatch;
            // A black copy 2 pixels right and down serves as a drop shadow.
            TextDrawer.DrawText(sb, Font.ArialBlack14, prompt.ToUpper(), new Rectangle(2, 142, 1280, 40), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Color.Black);
            TextDrawer.DrawText(sb, Font.ArialBlack14, prompt.ToUpper(), new Rectangle(0, 140, 1280, 40), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Color.White);

            // Gamepad players also see the icon of the button to press; DrawButtonIcon draws only
            // while a pad is connected.
            if (!USING_KEYBOARD && GetStepButton() != -1)
            {
                GameEngine.Instance.DrawButtonIcon(GetStepButton(), new Vector2(621, 175), 0.75f);
            }
        }

        /// <summary>
        /// Called when the tutorial stage is left: no prompt is drawn after this.
        /// </summary>
        public void Shutdown()
        {
            currentStep = Step.DONE;
            doneTime = -1;
        }
    }
}
