using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.UI;

namespace RhythmDestruction_Windows.Source.Menu
{
    /// <summary>
    /// The challenge versus screen (CHALLENGE_VS_SCREEN_ID, 7): shows the two players and the song of the current
    /// challenge while its stage loads, as the loading screen does for a stage picked in level select, then starts
    /// the stage on a confirm press.
    /// </summary>
    class ChallengeVsScreen : MenuScreen
    {
        public ChallengeVsScreen()
        {
            menuItems = new List<MenuItem>();
            curSelection = 0;

            allowFog = false;
        }

        public override void OnScreenLoad()
        {
            // Cleared before the loader thread starts, as the loading screen does; Escape goes back only once the
            // stage has loaded.
            LoadingScreen.LOADING_DONE = false;
            previousMenuID = MenuManager.INVALID_MENU_ID;
            MenuManager.Instance.PlayCurrentChallenge();
        }

        public override void OnScreenExit()
        {
            // Left with Escape before the stage started: the menus take their input again, as after a stage.
            if (GameEngine.Instance.currentGameState == GameEngine.GameState.LOADING_LEVEL)
            {
                GameEngine.Instance.ExitResultsScreen();
            }
        }

        public override void Update()
        {
            if (LoadingScreen.LOADING_DONE)
            {
                previousMenuID = (int)MenuManager.SCREEN_IDS.CHALLENGE_SCREEN_ID;
                if (GameEngine.Instance.IsAPressed(true) || Helper.Input.KeyboardKeyJustPressed(Keys.Enter))
                {
                    GameEngine.Instance.StartLevel();
                }
            }
        }

        public override void Draw(SpriteBatch sb)
        {
            Challenge challenge = GameEngine.Instance.GetCurrentChallenge();
            if (challenge == null)
            {
                return;
            }

            TextDrawer.DrawText(sb, Font.ArialBlack14, challenge.challenger, new Rectangle(190, 240, 300, 40), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Color.White);
            TextDrawer.DrawText(sb, Font.LargeFont, "VS", new Rectangle(490, 230, 300, 60), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Game1.RHYTHM_GREEN);
            TextDrawer.DrawText(sb, Font.ArialBlack14, challenge.opponent, new Rectangle(790, 240, 300, 40), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Color.White);
            TextDrawer.DrawText(sb, Font.Arial14, LevelManager.Instance.GetFullLevelNameFromShort(challenge.songName), new Rectangle(340, 300, 600, 40), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);

            string prompt = !LoadingScreen.LOADING_DONE ? "LOADING" : GameEngine.USE_GAMEPAD_ICONS ? "PRESS A" : "PRESS ENTER";
            TextDrawer.DrawText(sb, Font.Arial12, prompt, new Rectangle(340, 450, 600, 40), TextHorizontalAlignment.Center, TextVerticalAlignment.Top, Game1.RHYTHM_BLUE_LIGHT);
        }
    }
}
