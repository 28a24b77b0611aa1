using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Menu;
using RhythmDestruction_Windows.Source.Net;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Every online job through the game's own calls, against the server stand-in (accounts alice, bob, carol).
    /// </summary>
    [Collection("Game")]
    public class OnlineTests : IClassFixture<ServerFixture>, IDisposable
    {
        /// <summary>
        /// Runs the game's frames and presses keys, for the steps that go through screens rather
        /// than direct calls.
        /// </summary>
        private readonly GameFixture fixture;

        public OnlineTests(GameFixture fixture, ServerFixture server)
        {
            this.fixture = fixture;
            // Set again on every test instance, because the static setting is shared while the
            // server fixture's constructor runs only once for the class.
            Game1.WEBSERVER = server.BaseUrl;
        }

        /// <summary>Leaves the game offline with no popup and no challenge result waiting, as the other tests expect it.</summary>
        public void Dispose()
        {
            // Closed first, so that no popup opened by a challenge or a ping is still up when the
            // next test's frames run.
            MenuManager.Instance.ClosePopup();
            ((List<Challenge>)Private.Get(MenuManager.Instance, "challengeResultsPopupQueue")).Clear();
            ProfileManager.Instance.SetOnlineMode(false);
        }

        [Fact]
        public void SignInPassesAndAWrongPasswordIsRefused()
        {
            // Each account's password is its name plus "pass", the convention Online.Login relies
            // on.
            Assert.Equal("pass", WebManager.Instance.LogIn("alice", "alicepass"));
            // A password from another account is refused; the server answers "badpass".
            Assert.Equal("badpass", WebManager.Instance.LogIn("alice", "bobpass"));
        }

        [Fact]
        public void StatsAfterSignIn()
        {
            Online.Login("alice");
            // Signing in gives every level a level-info entry, whether or not the account has
            // played it.
            for (int i = 0; i < LevelManager.Instance.GetNumLevels(); i++)
                Assert.NotNull(ProfileManager.Instance.GetLevelInfo(LevelManager.Instance.GetLevelFromIndex(i).fileName));
            Assert.Equal(89, AchievementManager.Instance.GetNumAchievements());
            Assert.Equal(1, LevelManager.Instance.tiersUnlocked);
        }

        /// <summary>Creates a challenge on the Create tab, as its "Create Challenge" button does.</summary>
        private static void Challenge(string opponent, string level)
        {
            CreateTab tab = new CreateTab();
            tab.selectedPlayerText = opponent;
            // The tab stores a level index, so the level name is turned into its index.
            tab.curLevel = LevelManager.Instance.GetLevelIndexFromName(level);
            tab.messageBox = new InputBox();
            tab.messageBox.text = "beat this";
            tab.FinishCreatingChallenge();
        }

        private static Challenge Find(int id)
        {
            // Single throws on zero or on several matches, so a wrong or duplicated id fails the
            // test right here.
            return ProfileManager.Instance.challenges.Single(c => c.id == id);
        }

        [Fact]
        public void PingFillsFriendsChallengesAndMail()
        {
            Online.Login("bob");
            // bob composes mail to alice through the game's mail UI, which sends it while bob is
            // signed in.
            Game1.mailUI.Initialize(true, "alice", false, "");
            Game1.mailUI.SendMessage("ping test");
            Challenge("alice", "who");
            // A random pick whose radius box was emptied is not sent: a popup asks for the radius.
            CreateTab random = new CreateTab();
            random.curLevel = LevelManager.Instance.GetLevelIndexFromName("who");
            // A fresh InputBox has empty text, which stands for a radius box the player cleared.
            random.searchRadius = new InputBox();
            random.FinishCreatingChallenge();
            Assert.Equal("Please enter a search radius.", MenuManager.Instance.GetPopup().msg);
            Online.Login("alice");
            Online.Ping();
            Assert.Contains(ProfileManager.Instance.friends, f => f.username == "bob" && f.confirmedFriend && f.online);
            Assert.Contains(ProfileManager.Instance.challenges, c => c.challenger == "bob" && c.opponent == "alice" && c.songName == "who"
                && c.currentStatus == RhythmDestruction_Windows.Source.Menu.Challenge.Status.CHALLENGE_ISSUED);
            Assert.Contains(ProfileManager.Instance.mailMessages, m => m.from == "bob" && m.message == "ping test");
        }

        [Fact]
        public void UploadedScoreIsInBothLeaderboards()
        {
            Online.Login("alice");
            LevelSelectScreen.currentlySelectedMode = LevelSelectScreen.GameMode.Normal;
            // Loads the first selected level on the calling thread.
            LevelSelectScreen.LoadLevel(); // the loading screen's thread, for the level selected first
            LevelObj level = LevelManager.Instance.loadedLevel;
            GameEngine.Instance.StageComplete(true, false); // the results screen's load asks the ping thread to upload
            // The upload requested by the results screen's load runs inside this ping.
            Online.Ping();
            Assert.Contains((List<string[]>)Private.Get(MenuManager.Instance.GetResultsScreen(), "overallRanking"), row => row[0] == "alice");
            Assert.Contains((List<string[]>)Private.Get(MenuManager.Instance.GetResultsScreen(), "relativeRanking"), row => row[0] == "alice");
            Assert.Equal(1, ProfileManager.Instance.GetLevelInfo(level.fileName).attempts);

            // Reloads leaderboard data from the server, so the level object's own score lists show
            // the upload.
            LevelManager.Instance.LoadLeaderboardData();
            Assert.Equal("alice", level.scoreOverallUser[0]);
            Assert.Equal("alice", level.scoreRecentUser[0]);
            // Leaves the results screen so that later tests do not start on it.
            MenuManager.Instance.GetResultsScreen().ExitToMainMenu(); // the results screen's Main Menu button
        }

        [Fact]
        public void ChallengeIsAcceptedPlayedAndScoredUntilItsResult()
        {
            Online.Login("alice");
            Challenge("carol", "landofthelost");
            Online.Login("carol");
            Online.Ping();

            // The popups of the sent and the received challenge closed, the Challenges screen opens on its Pending tab:
            // Enter closes its help the first time, then accepts the selected challenge, then plays it.
            MenuManager.Instance.ClosePopup();
            MenuManager.Instance.GoToScreenId((int)MenuManager.SCREEN_IDS.CHALLENGE_SCREEN_ID);
            if (!ChallengeScreen.pendingTutorialViewed)
                fixture.Press(Keys.Enter);
            PendingTab pending = (PendingTab)Private.Get(((IList<MenuScreen>)Private.Get(MenuManager.Instance, "menuScreens"))[(int)MenuManager.SCREEN_IDS.CHALLENGE_SCREEN_ID], "pendingTab");
            // Last, because earlier tests may leave other challenges from alice; the one just
            // created is taken to be the newest.
            Challenge received = pending.receivedChallenges.Last(c => c.challenger == "alice");
            // The Pending tab indexes its active challenges first, then its received ones: with 2
            // active and the challenge at received index 1, the index is 3.
            pending.curChallengeIndex = pending.activeChallenges.Count + pending.receivedChallenges.IndexOf(received);
            fixture.Press(Keys.Enter);
            // This ping sends the acceptance and brings back the challenge's new status.
            Online.Ping();
            fixture.Frames(1);
            Assert.Equal(RhythmDestruction_Windows.Source.Menu.Challenge.Status.CHALLENGE_ACCEPTED, Find(received.id).currentStatus);
            fixture.Press(Keys.Enter);

            // The versus screen loads the challenge's stage; Escape then leaves it for the Pending tab, whose Play
            // comes back to it, and confirm starts the stage.
            Assert.Equal((int)MenuManager.SCREEN_IDS.CHALLENGE_VS_SCREEN_ID, MenuManager.Instance.CurrentScreenIdx);
            fixture.WaitForLoading();
            fixture.Press(Keys.Escape);
            Assert.Equal((int)MenuManager.SCREEN_IDS.CHALLENGE_SCREEN_ID, MenuManager.Instance.CurrentScreenIdx);
            fixture.Press(Keys.Enter);
            Assert.Equal((int)MenuManager.SCREEN_IDS.CHALLENGE_VS_SCREEN_ID, MenuManager.Instance.CurrentScreenIdx);
            fixture.WaitForLoading();
            Assert.Equal("LandOfTheLost", RhythmEngine.Instance.SongNotes.FileName);
            fixture.Press(Keys.Enter);
            Assert.Equal(GameEngine.GameState.IN_GAME, GameEngine.Instance.currentGameState);

            // The stage's results send carol's score for the challenge.
            Game1.SKIP_TO_RESULTS = true;
            // With SKIP_TO_RESULTS the stage ends early; the loop gives it up to 400 frames,
            // leaving as soon as the game leaves IN_GAME.
            for (int i = 0; i < 400 && GameEngine.Instance.currentGameState == GameEngine.GameState.IN_GAME; i++)
                fixture.Frames(1);
            // Cleared at once, so the next stage another test plays runs normally.
            Game1.SKIP_TO_RESULTS = false;
            Assert.Equal((int)MenuManager.SCREEN_IDS.RESULTS_SCREEN_ID, MenuManager.Instance.CurrentScreenIdx);
            Assert.Equal("landofthelost", Private.Get(MenuManager.Instance.GetResultsScreen(), "songNameShort"));
            // Two pings follow the results: the score is sent, and the challenge's stored score
            // comes back.
            Online.Ping();
            Online.Ping();
            Assert.True(Find(received.id).opponentScorePoints >= 0);
            // Sending the score leaves no challenge current.
            Assert.Equal(-1, ProfileManager.Instance.CurrentChallenge);
            MenuManager.Instance.GetResultsScreen().ExitToMainMenu();

            // alice, the challenger, now scores 2000, which lets the next ping complete the
            // challenge.
            Score("alice", received.id, 2000);
            Online.Ping();
            Challenge done = Find(received.id);
            Assert.Equal(RhythmDestruction_Windows.Source.Menu.Challenge.Status.CHALLENGE_COMPLETE, done.currentStatus);
            Assert.Equal("alice", done.winner);

            // The ping queued the result popup: it opens once no other popup is up and tells the server it was seen.
            MenuManager.Instance.ClosePopup();
            // Two frames let the menu manager take the queued result popup and open it.
            fixture.Frames(2);
            Online.Ping();
            // The ping after the popup opened carries the viewed flag to the server.
            Assert.Equal(1, Find(received.id).user1ViewedResults);
            object popup = Private.Get(MenuManager.Instance, "challengeResults");
            // Setting exiting is what Escape does; the popup then closes over the next frames.
            Private.Set(popup, "exiting", true); // Escape
            fixture.Frames(20);
            // After 20 frames the popup has finished closing and is no longer initialized.
            Assert.False(((ChallengeResults)popup).IsInitialized);
        }

        /// <summary>What the results screen does after a challenge stage: the challenge is the current one.</summary>
        private void Score(string name, int id, int points)
        {
            Online.Login(name);
            Online.Ping();
            // CurrentChallenge is an index into the challenges array, found from the id after the
            // ping refreshed that array.
            ProfileManager.Instance.CurrentChallenge = Array.IndexOf(ProfileManager.Instance.challenges, Find(id));
            ProfileManager.Instance.SetChallengeScore(80, points, points, 0, 0, 0);
        }

        [Fact]
        public void AChallengeLostByItsChallengerCountsAsALoss()
        {
            // The win and loss totals are counted on the first ping after the game starts.
            Online.Login("bob");
            // Clearing HAS_PINGED makes the next ping count as the first after start-up, so the
            // win and loss totals are counted again.
            Game1.HAS_PINGED = false;
            Online.Ping();
            // Totals before this test's challenge, so earlier tests' challenges do not matter.
            int wins = ProfileManager.Instance.challengeWins, losses = ProfileManager.Instance.challengeLosses;
            Challenge("carol", "who");
            Online.Ping();
            int id = ProfileManager.Instance.challenges.Last(c => c.challenger == "bob" && c.opponent == "carol").id;
            // carol scores 2000 and bob 1000, so carol wins and bob, the challenger, loses.
            Score("carol", id, 2000);
            Score("bob", id, 1000);
            Game1.HAS_PINGED = false;
            Online.Ping();
            Assert.Equal("carol", Find(id).winner);
            // Wins unchanged and losses up by one: bob's loss is counted as a loss and not as a
            // win.
            Assert.Equal(wins, ProfileManager.Instance.challengeWins);
            Assert.Equal(losses + 1, ProfileManager.Instance.challengeLosses);
        }

        [Fact]
        public void FriendIsAddedAcceptedAndRemoved()
        {
            Online.Login("alice");
            // A request set here is carried out by the next ping, which sends it as alice.
            Game1.ADD_FRIEND = "carol"; // the friends HUD's Add Friend
            Online.Ping();
            Online.Login("carol");
            Online.Ping();
            Assert.Contains(ProfileManager.Instance.friends, f => f.username == "alice" && f.isPending);
            // The same field accepts a pending request from the named player.
            Game1.ADD_FRIEND = "alice"; // the accept tick
            Online.Ping();
            Online.Login("alice");
            Online.Ping();
            Assert.Contains(ProfileManager.Instance.friends, f => f.username == "carol" && f.confirmedFriend);

            // The friends list open with its last row highlighted when carol is removed: that row is gone, and confirm
            // opens nothing.
            FriendsOnlineHud hud = MenuManager.Instance.friendsOnlineDisplay;
            hud.ToggleFriendsListWindow();
            fixture.Frames(1);
            // Count - 1 presses reach the last row: with 3 friends, 2 presses from the first row.
            for (int i = 1; i < ProfileManager.Instance.friends.Count; i++)
                hud.DownPressed();
            // A leading "!" asks the ping to remove the named friend instead of adding one.
            Game1.ADD_FRIEND = "!carol"; // Remove Friend
            Online.Ping();
            Assert.DoesNotContain(ProfileManager.Instance.friends, f => f.username == "carol");
            // Confirm on the row that no longer exists opens no mail window.
            hud.ConfirmPressed();
            Assert.False(Game1.mailUI.GetVisibility());
            // Closes the friends list again for the next tests.
            hud.ToggleFriendsListWindow();
        }

        [Fact]
        public void MedalIsEquippedAndTitleSet()
        {
            Online.Login("alice");
            AchievementManager.Instance.UnlockAchievement(ACHIEVEMENTS.SEND_A_CHALLENGE);
            ProfileManager.Instance.SetEquippedMedal((int)ACHIEVEMENTS.SEND_A_CHALLENGE);
            ProfileManager.Instance.SetTitle(AchievementManager.Instance.GetAchievement((int)ACHIEVEMENTS.SEND_A_CHALLENGE).unlockedTitle);
            // Signing in again reloads the profile from the server, so the assertions below read
            // what was stored there, not the local copies.
            Online.Login("alice");
            Assert.True(AchievementManager.Instance.GetAchievement((int)ACHIEVEMENTS.SEND_A_CHALLENGE).unlocked);
            Assert.Equal(new[] { (int)ACHIEVEMENTS.SEND_A_CHALLENGE }, ProfileManager.Instance.equippedMedals);
            Assert.Equal("Challenger", ProfileManager.Instance.currentTitle);
        }

        [Fact]
        public void MailIsSentAndReadOnTheOtherAccount()
        {
            Online.Login("alice");
            Game1.mailUI.Initialize(true, "bob", false, "");
            Game1.mailUI.SendMessage("hello bob");
            Online.Login("bob");
            Online.Ping();
            MailMessage mail = ProfileManager.Instance.mailMessages.Single(m => m.from == "alice");
            Assert.Equal("hello bob", mail.message);
            Assert.False(mail.read);
            // Only the local flag changes here; the next ping carries it to the server.
            mail.read = true; // the friends HUD marks a message read when it is opened
            Online.Ping();
            // Looked up again by id, because the ping replaces the message list.
            Assert.True(ProfileManager.Instance.mailMessages.Single(m => m.id == mail.id).read);
        }

        [Fact]
        public void RegistrationIsRefusedForItsKey()
        {
            RegisterScreen screen = new RegisterScreen();
            screen.Initialize();
            screen.OnScreenLoad();
            string[] boxes = { "fullNameInputBox", "userNameInputBox", "passwordInputBox", "confirmPasswordInputBox", "emailInputBox", "productKeyInputBox" };
            // Every field is filled with valid-looking input; only the product key, 32 letters A,
            // is expected to be refused.
            string[] values = { "Dave", "dave", "davepass", "davepass", "dave@example.com", new string('A', 32) };
            for (int i = 0; i < boxes.Length; i++)
                ((InputBox)Private.Get(screen, boxes[i])).text = values[i];
            Private.Call(screen, "CreateAccount");
            // There is one warning per box, in box order, and only the product key box has a
            // message.
            Assert.Equal(new[] { "", "", "", "", "", "Invalid product key. Check that you typed it correctly." }, (List<string>)Private.Get(screen, "warnings"));
            // No account was created, so signing in as dave fails.
            Assert.Equal("badpass", WebManager.Instance.LogIn("dave", "davepass"));
        }
    }
}
