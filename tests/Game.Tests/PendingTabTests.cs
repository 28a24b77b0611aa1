using System;
using System.Linq;
using RhythmDestruction_Windows.Source.Menu;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class PendingTabTests : IClassFixture<ServerFixture>, IDisposable
    {
        public PendingTabTests(GameFixture game, ServerFixture server)
        {
        }

        public void Dispose()
        {
            // xUnit calls Dispose even when an assertion fails, so the next test never starts
            // signed in.
            Online.Logout();
        }

        /// <summary>
        /// Every challenge names the same song, and the fields not set keep their defaults.
        /// </summary>
        private static Challenge Make(int id, string challenger, string opponent, Challenge.Status status)
        {
            return new Challenge { id = id, challenger = challenger, opponent = opponent, currentStatus = status, songName = "who" };
        }

        [Fact]
        public void OnScreenLoadListsOpenChallengesIssuedByThePlayerAndThoseSentToThePlayer()
        {
            Online.Login("alice");
            ProfileManager.Instance.challenges = new[] {
                Make(1, "alice", "bob", Challenge.Status.CHALLENGE_ISSUED),
                Make(2, "bob", "alice", Challenge.Status.CHALLENGE_ISSUED),
                Make(3, "alice", "carol", Challenge.Status.CHALLENGE_COMPLETE),
                Make(4, "carol", "alice", Challenge.Status.CHALLENGE_ACCEPTED),
                Make(5, "bob", "alice", Challenge.Status.CHALLENGE_DENIED),
                Make(6, "alice", "bob", Challenge.Status.CHALLENGE_ACCEPTED),
                Make(7, "carol", "alice", Challenge.Status.CHALLENGE_TIMED_OUT) };

            PendingTab tab = new PendingTab();
            tab.OnScreenLoad();

            // Ids 1 and 6 are alice's as challenger, issued or accepted; id 3, complete, is left
            // out.
            Assert.Equal(new[] { 1, 6 }, tab.activeChallenges.Select(c => c.id));
            // Ids 2 and 4 are sent to alice, issued or accepted; id 5, denied, and id 7, timed
            // out, are left out.
            Assert.Equal(new[] { 2, 4 }, tab.receivedChallenges.Select(c => c.id));
        }

        [Fact]
        public void AcceptingAndDecliningAReceivedChallengeReachTheServer()
        {
            Online.Login("alice");
            // The third parameter is the message, URL-escaped, and the two messages are how bob's
            // copies are told apart below.
            Assert.Equal("", Online.Call("issueChallenge", "&param1=bob&param2=who&param3=" + Uri.EscapeDataString("first") + "&param4=0"));
            Assert.Equal("", Online.Call("issueChallenge", "&param1=bob&param2=who&param3=" + Uri.EscapeDataString("second") + "&param4=0"));

            Online.Login("bob");
            // Fills ProfileManager.challenges from the server as bob, so the tab lists alice's two
            // challenges.
            Online.Ping();
            PendingTab tab = new PendingTab();
            tab.OnScreenLoad();
            Assert.Empty(tab.activeChallenges);
            Assert.Equal(2, tab.receivedChallenges.Count);
            Challenge accepted = tab.receivedChallenges.Single(c => c.message == "first");
            Challenge declined = tab.receivedChallenges.Single(c => c.message == "second");

            tab.AnswerChallenge(accepted, true);
            tab.AnswerChallenge(declined, false);

            // The next ping brings the states the server recorded.
            Online.Ping();
            Assert.Equal(Challenge.Status.CHALLENGE_ACCEPTED, ProfileManager.Instance.challenges.Single(c => c.id == accepted.id).currentStatus);
            Assert.Equal(Challenge.Status.CHALLENGE_DENIED, ProfileManager.Instance.challenges.Single(c => c.id == declined.id).currentStatus);
            tab.OnScreenLoad();
            // Only the accepted challenge stays; the denied one drops out, as with id 5 in the
            // first test.
            Assert.Equal(new[] { accepted.id }, tab.receivedChallenges.Select(c => c.id));
        }
    }
}
