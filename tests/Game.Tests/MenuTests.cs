using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Menu;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Game.Tests
{
    /// <summary>
    /// Boot, the intro screen, Play offline and the options panel, driven as a player would: a key is
    /// held in MonoGame's keyboard state for a frame, which the game reads each frame.
    /// </summary>
    [Collection("Game")]
    [TestCaseOrderer("Game.Tests.MenuTests+InDeclarationOrder", "Game.Tests")]
    public class MenuTests
    {
        private const string Config = "Config/gameConfig.ini";

        /// <summary>The tests run in the order a player goes: boot, intro, main menu, options.</summary>
        public class InDeclarationOrder : ITestCaseOrderer
        {
            public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
            {
                return testCases.OrderBy(t => t.TestMethod.Method.ToRuntimeMethod().MetadataToken);
            }
        }

        private readonly GameFixture fixture;

        public MenuTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        private static MenuManager Menu
        {
            get { return MenuManager.Instance; }
        }

        [Fact]
        public void GameBootsToTheIntroScreenWithItsConfig()
        {
            fixture.Frames(2);
            Assert.True(File.Exists(Config));
            Assert.Equal((int)MenuManager.SCREEN_IDS.INTRO_SCREEN_ID, fixture.BootScreen);
        }

        [Fact]
        public void PlayOfflineReachesTheMainMenu()
        {
            Game1.SHOW_CALIBRATION = Game1.SHOW_TUTORIAL = 0; // as a returning player's config says: no first-run prompts
            if (Menu.CurrentScreenIdx == (int)MenuManager.SCREEN_IDS.INTRO_SCREEN_ID)
                fixture.Press(Keys.Enter); // "press enter" gives way to the login panel
            else
                Menu.GoToScreenId((int)MenuManager.SCREEN_IDS.INTRO_SCREEN_ID); // opens on the login panel

            // The "Play offline" button's click handler: MonoGame reads mouse buttons from the display, not from the game.
            Private.Call(((List<MenuScreen>)Private.Get(Menu, "menuScreens"))[(int)MenuManager.SCREEN_IDS.INTRO_SCREEN_ID], "ContinueOffline");
            fixture.Frames(3);

            Assert.Equal((int)MenuManager.SCREEN_IDS.MAIN_MENU_SCREEN_ID, Menu.CurrentScreenIdx);
        }

        [Fact]
        public void AnOptionChangeIsWrittenToTheConfigAndReadBack()
        {
            Game1.SHOW_CALIBRATION = Game1.SHOW_TUTORIAL = 0;
            if (Menu.CurrentScreenIdx != (int)MenuManager.SCREEN_IDS.MAIN_MENU_SCREEN_ID)
                Menu.GoToScreenId((int)MenuManager.SCREEN_IDS.MAIN_MENU_SCREEN_ID);
            fixture.Frames(2);
            for (int i = 0; i < 4; i++)
                fixture.Press(Keys.Up);
            for (int i = 0; i < 3; i++)
                fixture.Press(Keys.Down);
            fixture.Press(Keys.Enter); // Options opens its panel
            fixture.Frames(40);
            for (int i = 0; i < 3; i++)
                fixture.Press(Keys.Right); // the misc tab
            fixture.Press(Keys.Down); // Button Icons

            bool before = GameEngine.USE_GAMEPAD_ICONS;
            fixture.Press(Keys.Enter);
            string written = GameEngine.Instance.GetOptionFromConfigFile(File.ReadAllText(Config), "buttonType");

            Assert.Equal(!before, GameEngine.USE_GAMEPAD_ICONS);
            Assert.Equal(before ? "0" : "1", written);

            fixture.Press(Keys.Enter);
            fixture.Press(Keys.Escape);
            Assert.Equal(before, GameEngine.USE_GAMEPAD_ICONS);
        }

        [Fact]
        public void TheProfileScreenHasARowForEachProfileAndOneToCreate()
        {
            ProfileSelectScreen screen = new ProfileSelectScreen(0);
            screen.Initialize();
            Assert.Equal(ProfileManager.Instance.GetNumProfiles() + 1, screen.GetMaxSelections());
        }
    }
}
