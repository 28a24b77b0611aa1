/*
 * Each device keeps two snapshots, the current one and the one from the frame before, and every
 * edge query compares them. Update moves the current snapshot into the previous one and then polls
 * again, so it has to run once a frame before any query. A second call in the same frame would
 * usually make both snapshots equal and hide the edges. The nested Keyboard and GamePad classes
 * read only the current snapshot. The top-level members add edges, trigger thresholds and combined
 * D-pad-or-stick directions, and HandleKeyboardInput turns newly pressed keys into text through
 * KeyToChar.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XnaKeyboard = Microsoft.Xna.Framework.Input.Keyboard;
using XnaGamePad = Microsoft.Xna.Framework.Input.GamePad;

namespace RhythmDestruction_Windows.Source.Helper
{
    /// <summary>
    /// Keyboard and first gamepad state, taken once a frame by Update. "JustPressed" means down
    /// this frame and up the frame before; "Pressed" means down this frame. The pad's up, down,
    /// left and right take the D-pad or the left stick.
    /// </summary>
    public static class Input
    {
        // The stick counts as a direction past half its travel, a trigger past 0.1.
        private const float STICK_THRESHOLD = 0.5f;
        private const float TRIGGER_THRESHOLD = 0.1f;

        /// <summary>
        /// These hold default states until the first Update, and in a default state no key is down.
        /// On the first frame any key already held therefore reads as just pressed.
        /// </summary>
        private static KeyboardState keyboardState;
        private static KeyboardState lastKeyboardState;
        private static GamePadState gamePadState;
        private static GamePadState lastGamePadState;

        public static void Update()
        {
            // The copy has to come before polling, or the previous and current snapshots would be
            // the same.
            lastKeyboardState = keyboardState;
            lastGamePadState = gamePadState;
            // The XnaKeyboard and XnaGamePad aliases are needed because, inside this class, the
            // nested Keyboard and GamePad classes hide the framework types of the same names.
            keyboardState = XnaKeyboard.GetState();
            // Only the first pad is polled; input from any other pad is never seen.
            gamePadState = XnaGamePad.GetState(PlayerIndex.One);
        }

        /// <summary>
        /// The current keyboard state's calls.
        /// </summary>
        public static class Keyboard
        {
            /// <summary>
            /// These forwarders have no edge information, so a key held for several frames reads as
            /// down on every one of them.
            /// </summary>
            public static bool IsKeyDown(Keys key)
            {
                return keyboardState.IsKeyDown(key);
            }

            public static bool IsKeyUp(Keys key)
            {
                return keyboardState.IsKeyUp(key);
            }

            public static Keys[] GetPressedKeys()
            {
                return keyboardState.GetPressedKeys();
            }
        }

        /// <summary>
        /// The current gamepad state's calls.
        /// </summary>
        public static class GamePad
        {
            public static bool IsConnected
            {
                get { return gamePadState.IsConnected; }
            }

            public static GamePadButtons Buttons
            {
                get { return gamePadState.Buttons; }
            }

            public static GamePadTriggers Triggers
            {
                get { return gamePadState.Triggers; }
            }

            public static GamePadThumbSticks ThumbSticks
            {
                get { return gamePadState.ThumbSticks; }
            }

            public static bool IsButtonDown(Buttons button)
            {
                return gamePadState.IsButtonDown(button);
            }
        }

        public static bool KeyboardKeyJustPressed(Keys key)
        {
            // For a key held over frames 1 to 3, this is true on frame 1 and false on frames 2 and
            // 3.
            return keyboardState.IsKeyDown(key) && lastKeyboardState.IsKeyUp(key);
        }

        public static bool IsGamePadConnected
        {
            get { return gamePadState.IsConnected; }
        }

        public static bool KeyboardEscapeJustPressed
        {
            get { return KeyboardKeyJustPressed(Keys.Escape); }
        }

        public static bool KeyboardLeftJustPressed
        {
            get { return KeyboardKeyJustPressed(Keys.Left); }
        }

        public static bool KeyboardRightJustPressed
        {
            get { return KeyboardKeyJustPressed(Keys.Right); }
        }

        private static bool ButtonJustPressed(Buttons button)
        {
            return gamePadState.IsButtonDown(button) && lastGamePadState.IsButtonUp(button);
        }

        /// <summary>
        /// A, B, X and Y have both a held and an edge form; Start has only the held form, and Back
        /// and the shoulders have only the edge form.
        /// </summary>
        public static bool GamePadAJustPressed { get { return ButtonJustPressed(Buttons.A); } }
        public static bool GamePadAPressed { get { return gamePadState.IsButtonDown(Buttons.A); } }
        public static bool GamePadBJustPressed { get { return ButtonJustPressed(Buttons.B); } }
        public static bool GamePadBPressed { get { return gamePadState.IsButtonDown(Buttons.B); } }
        public static bool GamePadXJustPressed { get { return ButtonJustPressed(Buttons.X); } }
        public static bool GamePadXPressed { get { return gamePadState.IsButtonDown(Buttons.X); } }
        public static bool GamePadYJustPressed { get { return ButtonJustPressed(Buttons.Y); } }
        public static bool GamePadYPressed { get { return gamePadState.IsButtonDown(Buttons.Y); } }
        public static bool GamePadStartPressed { get { return gamePadState.IsButtonDown(Buttons.Start); } }
        public static bool GamePadBackJustPressed { get { return ButtonJustPressed(Buttons.Back); } }
        public static bool GamePadLBJustPressed { get { return ButtonJustPressed(Buttons.LeftShoulder); } }
        public static bool GamePadRBJustPressed { get { return ButtonJustPressed(Buttons.RightShoulder); } }

        public static bool GamePadLeftTriggerJustPressed
        {
            // This fires when the trigger crosses 0.1. A move from 0.05 to 0.3 fires once and
            // staying at 0.3 does not fire again; dropping to 0.08 and rising back to 0.2 fires
            // again.
            get { return gamePadState.Triggers.Left > TRIGGER_THRESHOLD && !(lastGamePadState.Triggers.Left > TRIGGER_THRESHOLD); }
        }

        public static bool GamePadRightTriggerJustPressed
        {
            get { return gamePadState.Triggers.Right > TRIGGER_THRESHOLD && !(lastGamePadState.Triggers.Right > TRIGGER_THRESHOLD); }
        }

        private static bool PadUp(GamePadState state)
        {
            // In XNA, a stick's positive Y points up. A stick Y of 0.6 counts as up, and 0.4 does
            // not.
            return state.IsButtonDown(Buttons.DPadUp) || state.ThumbSticks.Left.Y > STICK_THRESHOLD;
        }

        private static bool PadDown(GamePadState state)
        {
            return state.IsButtonDown(Buttons.DPadDown) || state.ThumbSticks.Left.Y < -STICK_THRESHOLD;
        }

        private static bool PadLeft(GamePadState state)
        {
            return state.IsButtonDown(Buttons.DPadLeft) || state.ThumbSticks.Left.X < -STICK_THRESHOLD;
        }

        private static bool PadRight(GamePadState state)
        {
            return state.IsButtonDown(Buttons.DPadRight) || state.ThumbSticks.Left.X > STICK_THRESHOLD;
        }

        public static bool GamePadUpPressed { get { return PadUp(gamePadState); } }
        /// <summary>
        /// The edge is taken on the combined direction. Sliding from the D-pad to the stick while
        /// the direction stays held gives no second press.
        /// </summary>
        public static bool GamePadUpJustPressed { get { return PadUp(gamePadState) && !PadUp(lastGamePadState); } }
        public static bool GamePadDownPressed { get { return PadDown(gamePadState); } }
        public static bool GamePadDownJustPressed { get { return PadDown(gamePadState) && !PadDown(lastGamePadState); } }
        public static bool GamePadLeftPressed { get { return PadLeft(gamePadState); } }
        public static bool GamePadLeftJustPressed { get { return PadLeft(gamePadState) && !PadLeft(lastGamePadState); } }
        public static bool GamePadRightPressed { get { return PadRight(gamePadState); } }
        public static bool GamePadRightJustPressed { get { return PadRight(gamePadState) && !PadRight(lastGamePadState); } }

        /// <summary>
        /// Edits text by the keys pressed this frame: letters (capitals with shift), digits, space
        /// and the punctuation the input boxes accept are appended, and backspace removes the last
        /// character.
        /// </summary>
        public static void HandleKeyboardInput(ref string text)
        {
            // Shift is read once, and that state applies to every key handled this frame.
            bool shift = keyboardState.IsKeyDown(Keys.LeftShift) || keyboardState.IsKeyDown(Keys.RightShift);

            // Several keys first pressed in the same frame are appended in the order
            // GetPressedKeys returns them.
            foreach (Keys key in keyboardState.GetPressedKeys())
            {
                // Keys that were already down last frame are skipped, so nothing auto-repeats;
                // holding backspace removes only one character.
                if (!lastKeyboardState.IsKeyUp(key))
                    continue;

                if (key == Keys.Back)
                {
                    // Backspace on empty text leaves it unchanged.
                    if (text.Length > 0)
                        text = text.Remove(text.Length - 1);
                    continue;
                }

                char c = KeyToChar(key, shift);
                // '\0' marks a key that types nothing, and such keys add nothing to the text.
                if (c != '\0')
                    text += c;
            }
        }

        /// <summary>
        /// This is indexed by the digit's value, so shift with D2 gives the character at index 2.
        /// </summary>
        private const string DIGIT_SHIFTED = ")!@#$%^&*(";

        /// <summary>
        /// The character a key types on a US layout, or '\0' for none.
        /// </summary>
        private static char KeyToChar(Keys key, bool shift)
        {
            // This relies on Keys.A through Keys.Z being consecutive values. For example, Keys.C
            // with shift gives 'A' + 2 = 'C'.
            if (key >= Keys.A && key <= Keys.Z)
                return (char)((shift ? 'A' : 'a') + (key - Keys.A));
            if (key >= Keys.D0 && key <= Keys.D9)
                return shift ? DIGIT_SHIFTED[key - Keys.D0] : (char)('0' + (key - Keys.D0));
            // Numpad digits ignore shift and always give the plain digit.
            if (key >= Keys.NumPad0 && key <= Keys.NumPad9)
                return (char)('0' + (key - Keys.NumPad0));

            switch (key)
            {
                case Keys.Space: return ' ';
                // Shifted period, shifted comma and unshifted OemQuestion return '\0', so
                // HandleKeyboardInput drops them.
                case Keys.OemPeriod: return shift ? '\0' : '.';
                case Keys.Decimal: return '.';
                case Keys.OemComma: return shift ? '\0' : ',';
                case Keys.OemPlus: return shift ? '+' : '=';
                case Keys.Add: return '+';
                case Keys.OemMinus: return shift ? '_' : '-';
                case Keys.Subtract: return '-';
                case Keys.OemQuestion: return shift ? '?' : '\0';
                case Keys.OemSemicolon: return shift ? ':' : ';';
                default: return '\0';
            }
        }
    }
}
