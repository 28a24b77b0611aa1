using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Helper;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The game's Input from one frame to the next: each step sets what the devices hold and calls Input.Update, as
    /// GameEngine does once a frame. Input reads MonoGame's Keyboard.GetState and GamePad.GetState, so the keys are
    /// put in the list that MonoGame's SDL platform keeps of the keys held (its key events fill it), and the pad is an
    /// SDL virtual game controller opened as MonoGame opens a plugged-in one.
    /// </summary>
    [Collection("Game")]
    public class InputTests : IDisposable
    {
        public InputTests(GameFixture fixture)
        {
            Step();
        }

        public void Dispose()
        {
            Step();
            Step();
        }

        /// <summary>One frame with exactly these keys held.</summary>
        private static void Step(params Keys[] keys)
        {
            GameFixture.HeldKeys.Clear();
            GameFixture.HeldKeys.AddRange(keys);
            Input.Update();
        }

        [Fact]
        public void KeyJustPressedHoldsForOneFrameOnly()
        {
            Step(Keys.Left);
            Assert.True(Input.KeyboardLeftJustPressed);
            Assert.True(Input.Keyboard.IsKeyDown(Keys.Left));

            Step(Keys.Left);
            Assert.False(Input.KeyboardLeftJustPressed);
            Assert.True(Input.Keyboard.IsKeyDown(Keys.Left));

            Step();
            Assert.False(Input.KeyboardLeftJustPressed);
            Step(Keys.Left);
            Assert.True(Input.KeyboardKeyJustPressed(Keys.Left));
        }

        [Fact]
        public void TypedKeysEditTheText()
        {
            string text = "";
            Keys[][] frames =
            {
                new[] { Keys.LeftShift, Keys.B }, new[] { Keys.LeftShift }, new[] { Keys.O }, new[] { Keys.O },
                new Keys[0], new[] { Keys.B }, new[] { Keys.D4 }, new[] { Keys.RightShift, Keys.D1 },
                new[] { Keys.Back }, new[] { Keys.Back }, new Keys[0], new[] { Keys.Back },
            };
            foreach (Keys[] keys in frames)
            {
                Step(keys);
                Input.HandleKeyboardInput(ref text);
            }

            // A held key types once; shift gives capitals and the digits' symbols; backspace drops the last character.
            Assert.Equal("Bob", text);

            text = "";
            Step();
            Step(Keys.Back);
            Input.HandleKeyboardInput(ref text);
            Assert.Equal("", text);
        }

        [Fact]
        public void PadStickAndTriggersCountPastTheirThresholds()
        {
            using (VirtualPad pad = new VirtualPad())
            {
                pad.Set(SDL_CONTROLLER_AXIS_LEFTY, -0.3f);   // up, inside the dead zone and under half travel
                pad.Set(SDL_CONTROLLER_AXIS_TRIGGERLEFT, 0.05f);
                pad.Set(SDL_CONTROLLER_AXIS_TRIGGERRIGHT, 0f);
                Step();
                Assert.True(Input.IsGamePadConnected);
                Assert.False(Input.GamePadUpPressed);
                Assert.False(Input.GamePadLeftTriggerJustPressed);

                pad.Set(SDL_CONTROLLER_AXIS_LEFTY, -1f);
                pad.Set(SDL_CONTROLLER_AXIS_TRIGGERLEFT, 0.5f);
                Step();
                Assert.True(Input.GamePadUpJustPressed);
                Assert.True(Input.GamePadLeftTriggerJustPressed);
                Assert.False(Input.GamePadDownPressed);

                Step();
                Assert.True(Input.GamePadUpPressed);
                Assert.False(Input.GamePadUpJustPressed);
                Assert.False(Input.GamePadLeftTriggerJustPressed);

                pad.Set(SDL_CONTROLLER_AXIS_LEFTY, 0f);
                pad.Set(SDL_CONTROLLER_AXIS_LEFTX, 1f);
                Step();
                Assert.False(Input.GamePadUpPressed);
                Assert.True(Input.GamePadRightJustPressed);
            }
            Step();
            Assert.False(Input.IsGamePadConnected);
        }

        private const int SDL_CONTROLLER_AXIS_LEFTX = 0, SDL_CONTROLLER_AXIS_LEFTY = 1, SDL_CONTROLLER_AXIS_TRIGGERLEFT = 4, SDL_CONTROLLER_AXIS_TRIGGERRIGHT = 5;

        /// <summary>
        /// An SDL virtual game controller (SDL 2.0.14 or later), handed to MonoGame's GamePad as the platform hands it a
        /// controller that is plugged in.
        /// </summary>
        private sealed class VirtualPad : IDisposable
        {
            private const string SDL = "libSDL2-2.0.so.0";
            [DllImport(SDL)] private static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
            [DllImport(SDL)] private static extern int SDL_JoystickDetachVirtual(int deviceIndex);
            [DllImport(SDL)] private static extern IntPtr SDL_JoystickOpen(int deviceIndex);
            [DllImport(SDL)] private static extern void SDL_JoystickClose(IntPtr joystick);
            [DllImport(SDL)] private static extern int SDL_JoystickInstanceID(IntPtr joystick);
            [DllImport(SDL)] private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
            [DllImport(SDL)] private static extern void SDL_JoystickUpdate();
            [DllImport(SDL)] private static extern int SDL_SetHint(string name, string value);

            private static readonly Type gamePad = typeof(GamePad);
            private readonly int deviceIndex;
            private readonly IntPtr joystick;

            public VirtualPad()
            {
                // The game window has no keyboard focus under Xvfb; SDL would drop the pad's moves without this.
                SDL_SetHint("SDL_JOYSTICK_ALLOW_BACKGROUND_EVENTS", "1");
                deviceIndex = SDL_JoystickAttachVirtual(1 /* SDL_JOYSTICK_TYPE_GAMECONTROLLER */, 6, 15, 0);
                Assert.True(deviceIndex >= 0, "SDL virtual game controller");
                joystick = SDL_JoystickOpen(deviceIndex);
                gamePad.GetMethod("AddDevice", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { deviceIndex });
            }

            public void Set(int axis, float value)
            {
                // SDL maps a virtual pad's trigger axes from the full axis range onto 0..1.
                if (axis >= SDL_CONTROLLER_AXIS_TRIGGERLEFT)
                    value = value * 2 - 1;
                SDL_JoystickSetVirtualAxis(joystick, axis, (short)(value * 32767));
                SDL_JoystickUpdate();
            }

            public void Dispose()
            {
                gamePad.GetMethod("RemoveDevice", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { SDL_JoystickInstanceID(joystick) });
                SDL_JoystickClose(joystick);
                SDL_JoystickDetachVirtual(deviceIndex);
            }
        }
    }
}
