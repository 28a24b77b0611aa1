using System.Threading;
using RhythmDestruction_Windows;
using RhythmDestruction_Windows.Source.Menu;
using RhythmDestruction_Windows.Source.Net;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Signs a stand-in account in as the game's login does, and runs the game's server ping (as its ping thread
    /// would) so the profile's stats, friends, challenges and mail come from the stand-in.
    /// </summary>
    static class Online
    {
        /// <summary>What the login thread does on "pass" (IntroScreen.LoginToAccount); each account's password is its name + "pass".</summary>
        public static void Login(string name)
        {
            Assert.Equal("pass", WebManager.Instance.LogIn(name, name + "pass"));
            ProfileManager.Instance.SetOnlineProfile(name, name + "pass", false);
            ProfileManager.Instance.SetOnlineMode(true);
        }

        /// <summary>
        /// Pings twice: a ping that finds a side job pending (level data, ticker news, ...) does only that, and all
        /// of them in one go. A ping the game's own frames started is let finish first, and a ping asked for
        /// (FORCE_PING) is this one, as the game's Update clears the request when it starts one.
        /// </summary>
        public static void Ping()
        {
            ((Thread)Private.Get(Program.game, "serverPingThread"))?.Join();
            Game1.FORCE_PING = false;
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
