/*
 * Checks the mail compose window against the test server. One user sends a message, and the
 * recipient logs in and pings to fetch it. A blank message leaves the window open and reaches
 * nobody. Logging out after each test keeps one session from carrying into the next test on the
 * shared game.
 */
using System;
using RhythmDestruction_Windows;
using RhythmDestruction_Windows.Source.Menu;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class MailUITests : IClassFixture<ServerFixture>, IDisposable
    {
        public MailUITests(GameFixture game, ServerFixture server)
        {
        }

        public void Dispose()
        {
            Online.Logout();
        }

        /// <summary>Opens the compose window to the recipient, types the text and presses Send.</summary>
        private static void Compose(string to, string text)
        {
            // Drives the popup directly: puts the text in its input box and invokes the first
            // button's callback, which the test treats as Send.
            Game1.mailUI.Initialize(true, to, false, "");
            Popup popup = (Popup)Private.Get(Game1.mailUI, "popup");
            popup.inputBox.text = text;
            popup.buttons[0].callback();
        }

        [Fact]
        public void AComposedMessageReachesItsRecipientAndAnEmptyOneIsNotSent()
        {
            // Characters that would break the form fields unescaped, and ones the escaping itself uses.
            const string message = "Rematch? 100% & a+b=c";
            Online.Login("alice");
            Compose("bob", message);
            // A sent message closes the window; the whitespace-only one keeps it open, so the
            // window is closed by hand before switching users.
            Assert.False(Game1.mailUI.GetVisibility());

            Compose("carol", "   ");
            Assert.True(Game1.mailUI.GetVisibility());
            Game1.mailUI.Initialize(false, "", false, "");

            Online.Login("bob");
            // Cleared before the ping so the check sees only what this ping fetched; for carol it
            // stays null because nothing was sent to her.
            ProfileManager.Instance.mailMessages = null;
            Online.Ping();
            MailMessage received = Assert.Single(ProfileManager.Instance.mailMessages);
            Assert.Equal("alice", received.from);
            Assert.Equal(message, received.message);

            Online.Login("carol");
            ProfileManager.Instance.mailMessages = null;
            Online.Ping();
            Assert.Null(ProfileManager.Instance.mailMessages);
        }
    }
}
