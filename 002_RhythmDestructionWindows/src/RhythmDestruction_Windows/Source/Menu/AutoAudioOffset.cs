/*
 * Runs an audio offset calibration popup: after the player presses start, a metronome click plays
 * every 1800 ms while a drawn pendulum swings, and the player shifts a working offset in steps of
 * 2 until swing and sound line up. Update handles input and advances the timing each frame, and
 * Draw reads the same counter, startCounter and offset, so the pendulum reflects whatever Update
 * last recorded. Accept stores the offset in RhythmEngine.AUDIO_OFFSET and writes the game config,
 * while cancel leaves the engine untouched; both close the popup and, if it was the first-time
 * calibration, notify the menu manager.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.UI;
using RhythmDestruction_Windows.Source.Audio;
using RhythmDestruction_Windows.Source.Rhythm;

namespace RhythmDestruction_Windows.Source.Menu
{
    public class AutoAudioOffset
    {
        bool active = false;
        bool calculating = false;
        PopupButton accept, cancel, start;
        PopupButton decrease, increase;
        bool finishedOnce = false;
        int bg, bg1;
        int metronome, metronomeBG;
        int newOffset;

        /// <summary>
        /// Milliseconds between clicks and per pendulum half-swing; the half value bounds how late
        /// a click may still play.
        /// </summary>
        int TIME_INTERVAL = 1800;
        int TIME_INTERVAL_HALF = 900;

        int counter = 0;
        /// <summary>
        /// -1 means timing has not begun; the first calculating frame replaces it with the current
        /// tick count.
        /// </summary>
        int startCounter = -1;
        /// <summary>
        /// Elapsed time at which the next click is due, moved forward one interval each time it is
        /// passed.
        /// </summary>
        int playSoundAt = 1000;

        /// <summary>
        /// Working offset shown and edited in the popup; it reaches RhythmEngine only when
        /// accepted.
        /// </summary>
        int offset = 0;
        int lastHit = 0;
        bool swingingSide = false;

        /// <summary>
        /// Seeds the working offset from the engine's current value so adjustments start from it.
        /// </summary>
        public void MakeActive() { offset = RhythmEngine.AUDIO_OFFSET; active = true;  }
        public bool IsActive() { return active; }
        public AutoAudioOffset()
        {
            accept = new PopupButton("");
            accept.position = new Vector2(750, 505);
            accept.imgIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\audiooffset\\accept", 1, 1, 1, 1.0f);
            accept.imgHighlightIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\audiooffset\\acceptHilight", 1, 1, 1, 1.0f);

            cancel = new PopupButton("");
            cancel.position = new Vector2(607, 505);
            cancel.imgIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\audiooffset\\cancel", 1, 1, 1, 1.0f);
            cancel.imgHighlightIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\audiooffset\\cancelHilight", 1, 1, 1, 1.0f);

            start = new PopupButton("");
            start.position = new Vector2(750, 505);
            start.imgIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\audiooffset\\start", 1, 1, 1, 1.0f);
            start.imgHighlightIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\audiooffset\\startHilight", 1, 1, 1, 1.0f);

            increase = new PopupButton("");
            increase.position = new Vector2(681, 411);
            increase.imgIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\audiooffset\\increase", 1, 1, 1, 1.0f);
            increase.imgHighlightIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\audiooffset\\increaseHilight", 1, 1, 1, 1.0f);

            decrease = new PopupButton("");
            decrease.position = new Vector2(435, 411);
            decrease.imgIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\audiooffset\\decrease", 1, 1, 1, 1.0f);
            decrease.imgHighlightIndex = MediaManager.Instance.LoadImage(GameEngine.Instance.getContentManager(), "MenuItems\\mainMenu\\audiooffset\\decreaseHilight", 1, 1, 1, 1.0f);


            bg = MediaManager.Instance.LoadImage(Program.game.ContentManager, "MenuItems\\mainMenu\\audiooffset\\audioOffset", 1, 123, 15, 1.0f);
            bg1 = MediaManager.Instance.LoadImage(Program.game.ContentManager, "MenuItems\\mainMenu\\audiooffset\\audioOffset1", 1, 123, 15, 1.0f);
            metronome = MediaManager.Instance.LoadImage(Program.game.ContentManager, "MenuItems\\mainMenu\\audiooffset\\metronome", 1, 123, 15, 1.0f);
            metronomeBG = MediaManager.Instance.LoadImage(Program.game.ContentManager, "MenuItems\\mainMenu\\audiooffset\\metronomeBG", 1, 123, 15, 1.0f);
            newOffset = MediaManager.Instance.LoadImage(Program.game.ContentManager, "MenuItems\\mainMenu\\audiooffset\\newOffset", 1, 123, 15, 1.0f);

        }
        public void Update()
        {
            // Cancel is checked first, so it wins over an accept or offset change pressed in the
            // same frame.
            if (cancel.HandleMouse() || Input.GamePadBJustPressed)
            {
                calculating = false;
                active = false;
                counter = 0;
                MainMenuScreen.changingControls = false;
                finishedOnce = false;
                if (MainMenuScreen.showingCalibrationPop)
                {
                    MainMenuScreen.showingCalibrationPop = false;
                    MenuManager.Instance.FirstTimeCalibrationClosed();
                }
            }
            else
            {
                if (calculating)
                {
                    finishedOnce = true;
                    if (startCounter == -1)
                    {
                        playSoundAt = TIME_INTERVAL;
                        startCounter = Environment.TickCount;
                    }
                    // counter still holds the previous frame's tick count here, because it is
                    // refreshed further down, so on the first calculating frame after a reset
                    // (counter 0) time is not a real elapsed value.
                    int time = counter - startCounter;
                    if (time > playSoundAt)
                    {
                        playSoundAt += TIME_INTERVAL;
                        // After advancing, a click plays unless the frame is far behind: with
                        // playSoundAt 1800 and time 1810 the target becomes 3600 and 1810 minus
                        // 3600 is under 900, so it plays; if a stall leaves time at 4600, 4600
                        // minus 3600 is 1000, so that click is skipped and the target catches up
                        // one interval per frame.
                        if (time - playSoundAt < TIME_INTERVAL_HALF)
                        {
                            SoundEffectManager.Instance.PlaySoundEffect(SoundEffectManager.METRONOME);
                        }
                    }

                    // Left is checked first, so pressing both directions in one frame only
                    // decreases.
                    if (Input.KeyboardLeftJustPressed || decrease.HandleMouse() ||   Input.GamePadLeftJustPressed)
                        offset-=2;
                    else if (Input.KeyboardRightJustPressed || increase.HandleMouse() ||  Input.GamePadRightJustPressed)
                        offset+=2;


                    counter = Environment.TickCount;


                    // Timing fields are reset so a later session starts fresh, and the new value
                    // is saved to the config before closing.
                    if (accept.HandleMouse() || Input.GamePadAJustPressed)
                    {
                        RhythmEngine.AUDIO_OFFSET = offset;
                        MainMenuScreen.changingControls = false;

                        MenuManager.Instance.RefreshOptions();
                        GameEngine.Instance.WriteOptionsToGameConfig();

                        active = false;
                        calculating = false;
                        playSoundAt = TIME_INTERVAL;
                        startCounter = -1;
                        counter = 0;
                        finishedOnce = false;

                        if (MainMenuScreen.showingCalibrationPop)
                        {
                            MainMenuScreen.showingCalibrationPop = false;
                            MenuManager.Instance.FirstTimeCalibrationClosed();
                        }
                    }

                }
                else if (finishedOnce == false && calculating == false)
                {
                    // Start is offered only before the first session; setting finishedOnce here
                    // makes Draw show accept in its place.
                    if (start.HandleMouse() || Input.GamePadAJustPressed)
                    {
                        calculating = true;
                        playSoundAt = TIME_INTERVAL;
                        startCounter = -1;
                        finishedOnce = true;
                    }
                }
            }
        }
        public void Draw()
        {
            Sprite spr = MediaManager.Instance.ContentList[MainMenuScreen.showingCalibrationPop ? bg1 : bg].spriteContainer;
            spr.DrawWholeImage(Program.game.SpriteBatch, Vector2.Zero);

            increase.Draw(Program.game.SpriteBatch);
            decrease.Draw(Program.game.SpriteBatch);
            increase.width = 152; increase.height = 44;
            decrease.width = 152; decrease.height = 44;

            // Elapsed ms shifted by the working offset and a fixed 50, so changing the offset
            // moves the pendulum relative to the clicks.
            int x = (counter - startCounter + offset) - 50;
            float oscilate = x % TIME_INTERVAL;
            // A triangle wave: oscilate over 1800 scales to 0 to 80 degrees and values above 40
            // fold back, so x 450 gives 20 and x 1350 gives 60, folded to 20; the swing peaks at
            // 40 mid-interval and is 0 at each interval boundary. A counter of 0 keeps the
            // pendulum upright.
            float rotate = counter == 0 ? 0 : (oscilate / TIME_INTERVAL) * 80;
            if (rotate > 40)
            {
                float rotAmt = rotate - 40;
                rotate = 40 + ((-1) * rotAmt);
            }
            // Every second interval is mirrored to the other side, e.g. x 2250 is above 1800
            // modulo 3600, so its 20 becomes -20.
            if ((x % (TIME_INTERVAL * 2)) > TIME_INTERVAL)
            {
                rotate *= (-1);
            }

            spr = MediaManager.Instance.ContentList[metronomeBG].spriteContainer;
            spr.Draw(Program.game.SpriteBatch, new Vector2(586, 405), Color.White, 0, new Vector2(13, 15), 1f);
            spr = MediaManager.Instance.ContentList[metronome].spriteContainer;
            spr.Draw(Program.game.SpriteBatch, new Vector2(634, 495), Color.White, MathHelper.ToRadians(rotate), new Vector2(8, 95), 1f);

            if (finishedOnce)
            {
                GameEngine.Instance.DrawButtonIcon(GameEngine.A_Button, accept.position + new Vector2(-28, -3), .5f);
                accept.Draw(Program.game.SpriteBatch);
            }
            else if (!finishedOnce)
            {
                GameEngine.Instance.DrawButtonIcon(GameEngine.A_Button, start.position + new Vector2(-28, -3), .5f);
                start.Draw(Program.game.SpriteBatch);
            }


            cancel.Draw(Program.game.SpriteBatch);
            GameEngine.Instance.DrawButtonIcon(GameEngine.B_Button, cancel.position + new Vector2(-28, -3), .5f);

            TextDrawer.DrawText(Program.game.SpriteBatch, Font.Arial12,
            offset.ToString(), new Rectangle(730, 273, 200, 200), TextHorizontalAlignment.Left, TextVerticalAlignment.Center, Color.White);

        }
    }
}
