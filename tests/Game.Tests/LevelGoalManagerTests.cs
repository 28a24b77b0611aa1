using System;
using System.Collections.Generic;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Menu;
using RhythmDestruction_Windows.Source.Player;
using RhythmDestruction_Windows.Source.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class LevelGoalManagerTests : IClassFixture<ServerFixture>, IDisposable
    {
        public LevelGoalManagerTests(GameFixture game, ServerFixture server)
        {
        }

        public void Dispose()
        {
            Online.Logout();
        }

        /// <summary>Runs the results screen's goal check on a passed run of the level with the given results.</summary>
        private static List<int> CheckForGoals(string level, bool upperArea, bool noShooting, bool allPowerups, bool fullCombo, float percent, int points)
        {
            ResultsScreen results = new ResultsScreen();
            Private.Set(results, "songNameShort", level);
            Private.Set(results, "didWePass", true);
            Private.Set(results, "noShooting", noShooting);
            Private.Set(results, "collectedAllPowerups", allPowerups);
            Private.Set(results, "gotFullCombo", fullCombo);
            Private.Set(results, "percentScore", percent);
            Private.Set(results, "points", points);
            GameEngine.Instance.GetPlayer().stayedInUpperAreaOfScreen = upperArea;
            Private.Call(results, "CheckForGoals");
            return (List<int>)Private.Get(results, "goalsCompleted");
        }

        [Fact]
        public void EachGoalOfALevelDescribesWhatTheResultsScreenChecksAndUnlockingMarksIt()
        {
            Online.Login("alice");
            // The goal checks read the player's run; outside a level there is none yet.
            PlayerContainer player = GameEngine.Instance.GetPlayer();
            if (player == null)
                Private.Set(GameEngine.Instance, "player", new PlayerContainer());
            try
            {
                CheckGoals();
            }
            finally
            {
                Private.Set(GameEngine.Instance, "player", player);
            }
        }

        private static void CheckGoals()
        {
            // The level select shows the goals the levels file's stage names, whatever its case.
            LevelObj level = LevelManager.Instance.GetLevelFromIndex(LevelManager.Instance.GetLevelIndexFromName("MachineRhythm"));
            Assert.Equal("MachineRhythm", level.fileName);
            Assert.Same(LevelGoalManager.Instance.GetGoalsForLevel("machinerhythm"), level.levelGoals);
            Assert.Null(LevelManager.Instance.tutorial.levelGoals);
            List<string> goals = level.levelGoals.goalDescription;
            Assert.Equal(5, goals.Count);

            // Each run meets one goal; the goal the results screen reports is the one whose text tells of it.
            Assert.Equal(new[] { 0 }, CheckForGoals("machinerhythm", true, false, false, false, 0, 0));
            Assert.Contains("upper area", goals[0]);
            Assert.Equal(new[] { 1 }, CheckForGoals("machinerhythm", false, true, true, false, 0, 0));
            Assert.Contains("Don't shoot", goals[1]);
            Assert.Equal(new[] { 2 }, CheckForGoals("machinerhythm", false, false, true, true, 0, 0));
            Assert.Contains("Full combo", goals[2]);
            Assert.Equal(new[] { 3 }, CheckForGoals("machinerhythm", false, false, false, false, 95, 0));
            Assert.Contains("95%", goals[3]);
            Assert.Equal(new[] { 4 }, CheckForGoals("machinerhythm", false, false, false, false, 0, 255000));
            Assert.Contains("255,000", goals[4]);

            // After the upload the level select's check marks follow without a new login.
            Assert.Equal(new[] { "0", "0", "0", "0", "0" }, ProfileManager.Instance.GetLevelInfo("MachineRhythm").goalsCompleted);
            LevelGoalManager.Instance.UnlockGoals(CheckForGoals("machinerhythm", false, false, false, false, 95, 255000), "machinerhythm");
            Assert.Equal(new[] { "0", "0", "0", "1", "1" }, ProfileManager.Instance.GetLevelInfo("MachineRhythm").goalsCompleted);
        }
    }
}
