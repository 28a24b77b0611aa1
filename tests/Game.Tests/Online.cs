using RhythmDestruction_Windows;
using RhythmDestruction_Windows.Source.Menu;
using RhythmDestruction_Windows.Source.Net;

namespace Game.Tests
{
    /// <summary>
    /// Signs a stand-in account in as the game's login does, and runs the game's server ping (as its ping thread
    /// would) so the profile's challenges and mail come from the stand-in.
    /// </summary>
    static class Online
    {
        public static void Login(string name, string password)
        {
            ProfileManager.Instance.SetOnlineProfile(name, password, false);
            ProfileManager.Instance.SetOnlineMode(true);
        }

        /// <summary>
        /// Pings twice: a ping that finds a side job pending (level data, ticker news, ...) does only that, and all
        /// of them in one go.
        /// </summary>
        public static void Ping()
        {
            Private.Call(Program.game, "PingServer");
            Private.Call(Program.game, "PingServer");
        }

        /// <summary>Posts one misc.php call as the signed-in player, the way the game's callers compose it.</summary>
        public static string Call(string function, string parameters)
        {
            return WebManager.Instance.HttpPost("loginName=" + ProfileManager.Instance.GetCurrentProfileName() + "&password=" +
                ProfileManager.Instance.GetCurrentPassword() + "&functionToCall=" + function + parameters, Game1.WEBSERVER + "misc.php");
        }

        /// <summary>Back offline, so that no ping thread starts in later tests' frames.</summary>
        public static void Logout()
        {
            ProfileManager.Instance.SetOnlineMode(false);
        }
    }
}
