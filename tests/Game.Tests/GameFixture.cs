using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// One Game1 for the whole test run, made as Program.Main makes it and driven a frame at a time
    /// (MonoGame allows one game per process). Runs under a display: xvfb-run where there is none.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public Game1 Game { get; private set; }

        /// <summary>The menu screen the game shows once it has booted.</summary>
        public int BootScreen { get; private set; }

        public GameFixture()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Program.game = Game = new Game1();
            Game.RunOneFrame();
            Game.RunOneFrame();
            BootScreen = RhythmDestruction_Windows.Source.Menu.MenuManager.Instance.CurrentScreenIdx;
        }

        /// <summary>MonoGame's graphics work queued by other threads (the stage loader's), which its own loop runs after each frame.</summary>
        private static readonly MethodInfo runQueued = typeof(Microsoft.Xna.Framework.Game).Assembly.GetType("Microsoft.Xna.Framework.Threading")
            .GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);

        /// <summary>Runs n frames of the game loop.</summary>
        public void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Game.RunOneFrame();
                RunQueued();
            }
        }

        /// <summary>Waits for the stage loader thread (the loading or versus screen's) to finish, running the graphics work it queues.</summary>
        public void WaitForLoading()
        {
            for (int end = Environment.TickCount + 60000; !RhythmDestruction_Windows.Source.Menu.LoadingScreen.LOADING_DONE && Environment.TickCount < end; )
            {
                RunQueued();
                System.Threading.Thread.Sleep(1);
            }
            Frames(1);
        }

        /// <summary>MonoGame's list of keys held down, which SDL's key events fill in its own loop; RunOneFrame reads no events.</summary>
        public static List<Keys> HeldKeys
        {
            get { return (List<Keys>)Private.GetStatic(typeof(Keyboard), "_keys"); }
        }

        /// <summary>A key pressed as a player presses it: held for one frame, then let go.</summary>
        public void Press(Keys key)
        {
            HeldKeys.Add(key);
            Frames(1);
            HeldKeys.Remove(key);
            Frames(2);
        }

        /// <summary>Runs the graphics work other threads have queued, as MonoGame's loop does between frames.</summary>
        public static void RunQueued()
        {
            runQueued.Invoke(null, null);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
