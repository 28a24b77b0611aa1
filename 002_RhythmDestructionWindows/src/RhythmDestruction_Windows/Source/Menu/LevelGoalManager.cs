using System;
using System.Collections.Generic;
using RhythmDestruction_Windows.Source.Map;
using RhythmDestruction_Windows.Source.Rhythm;

namespace RhythmDestruction_Windows.Source.Menu
{
    /// <summary>
    /// Holds the five goals of each level for the level select screen, marks goals unlocked after
    /// a score upload, and records the wall events triggered during the level being played.
    /// </summary>
    public class LevelGoalManager
    {
        private static readonly LevelGoalManager instance = new LevelGoalManager();

        /// <summary>
        /// Keyed by the level's file name in lower case, as ResultsScreen.CheckForGoals names them.
        /// </summary>
        private Dictionary<string, LevelGoals> levelGoals = new Dictionary<string, LevelGoals>();

        /// <summary>
        /// Wall events of the current run, in the order the walls were triggered.
        /// </summary>
        public List<Wall.TriggerEvent> triggeredEvents = new List<Wall.TriggerEvent>();

        private double lastMSecIn = -1;

        // Explicit static constructor to tell C# compiler not to mark type as beforefieldinit
        static LevelGoalManager() { }

        private LevelGoalManager() { }

        public static LevelGoalManager Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Goal i of a level is the one ResultsScreen.CheckForGoals reports as index i, so the
        /// descriptions must stay in that order.
        /// </summary>
        public void Initialize()
        {
            levelGoals.Clear();
            triggeredEvents.Clear();

            AddLevelGoals("supremacy",
                "Get a 25 note streak of perfects",
                "Get a perfect on every note of the boss",
                "Full combo and collect every powerup",
                "Score 95% or higher",
                "Score 70,000 points");
            AddLevelGoals("dynamo",
                "Don't hit the down button, no misses",
                "No misses",
                "Full combo without moving",
                "Score 95% or higher",
                "Score 140,000 points");
            AddLevelGoals("who",
                "Stay under the boss with a full combo and no deaths",
                "Never be more than one note off, collect every powerup",
                "Never hit a red or blue note",
                "Score 95% or higher",
                "Score 125,000 points");
            AddLevelGoals("esperanza",
                "Get 100% in the asteroid section",
                "Full combo and collect every powerup",
                "Reach 33% before moving up or down",
                "Score 95% or higher",
                "Score 220,000 points");
            AddLevelGoals("landofthelost",
                "Don't get hit or shoot, collect every powerup",
                "Defeat the boss with the last hit",
                "Full combo with no proximity or bonus points",
                "Score 95% or higher",
                "Score 195,000 points");
            AddLevelGoals("oasis",
                "No long jacks",
                "Get a proximity bonus on every note",
                "Get a perfect on every note of the boss",
                "Score 95% or higher",
                "Score 210,000 points");
            AddLevelGoals("youbringtherain",
                "Full combo staying in the upper area",
                "Never move down and always break streaks",
                "Full combo with less than 75,000 points",
                "Score 95% or higher",
                "Score 365,000 points");
            AddLevelGoals("themessage",
                "Don't get hit or shoot, collect every powerup",
                "Get 50 full dashes",
                "Never move up or down, lose no lives",
                "Score 95% or higher",
                "Score 255,000 points");
            AddLevelGoals("tempo",
                "Proximity bonus through the boss section",
                "Get a 50 note streak of perfects",
                "Don't shoot, collect every powerup, lose no lives",
                "Score 95% or higher",
                "Score 365,000 points");
            AddLevelGoals("machinerhythm",
                "Stay in the upper area of the screen",
                "Don't shoot, collect every powerup, lose no lives",
                "Full combo, collect every powerup, lose no lives",
                "Score 95% or higher",
                "Score 255,000 points");
        }

        private void AddLevelGoals(string levelShortName, params string[] descriptions)
        {
            LevelGoals goals = new LevelGoals();
            goals.levelShortname = levelShortName;
            goals.goalDescription.AddRange(descriptions);
            levelGoals[levelShortName] = goals;
        }

        /// <summary>
        /// Returns null for a level without goals (the tutorial or any level not in the list),
        /// which the level select screen then shows without a goal list.
        /// </summary>
        public LevelGoals GetGoalsForLevel(string levelFile)
        {
            LevelGoals goals;
            if (levelGoals.TryGetValue(levelFile.ToLower(), out goals))
            {
                return goals;
            }
            return null;
        }

        /// <summary>
        /// Marks the goals just sent to the server as completed in the profile's stats, so the
        /// level select's check marks show them before the profile is loaded again.
        /// </summary>
        public void UnlockGoals(List<int> goalIndices, string levelShortName)
        {
            LevelStatsObj stats = ProfileManager.Instance.GetLevelInfo(levelShortName);
            LevelGoals goals = GetGoalsForLevel(levelShortName);
            if (stats == null || goals == null)
            {
                return;
            }

            // The level select reads one entry per goal, so a missing or short list is padded
            // with "0" before any goal is marked.
            if (stats.goalsCompleted == null || stats.goalsCompleted.Length < goals.goalDescription.Count)
            {
                string[] completed = new string[goals.goalDescription.Count];
                for (int i = 0; i < completed.Length; i++)
                {
                    completed[i] = (stats.goalsCompleted != null && i < stats.goalsCompleted.Length) ? stats.goalsCompleted[i] : "0";
                }
                stats.goalsCompleted = completed;
            }

            for (int i = 0; i < goalIndices.Count; i++)
            {
                if (goalIndices[i] >= 0 && goalIndices[i] < stats.goalsCompleted.Length)
                {
                    stats.goalsCompleted[goalIndices[i]] = "1";
                }
            }
        }

        /// <summary>
        /// Called by a wall when it starts moving, with the condition that started it.
        /// </summary>
        public void CheckSpecialEvent(Wall.TriggerEvent triggerEvent, Wall wall)
        {
            triggeredEvents.Add(triggerEvent);
        }

        /// <summary>
        /// Runs every frame in game. A song clock that went back means a new run has started,
        /// so the events of the last run are dropped.
        /// </summary>
        public void Update()
        {
            double msIn = RhythmEngine.Instance.getMSecIn();
            if (msIn < lastMSecIn)
            {
                triggeredEvents.Clear();
            }
            lastMSecIn = msIn;
        }

        /// <summary>
        /// Called when a level is left without the results screen: no goal can be met by a run
        /// that did not finish, so its events are dropped.
        /// </summary>
        public void CheckForEndOfLevelGoals()
        {
            triggeredEvents.Clear();
            lastMSecIn = -1;
        }
    }
}
