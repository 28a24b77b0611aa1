/*
 * Holds a level's short name with a list of goal description strings, and declares a LevelEvent
 * enum whose only value is TRIGGER_MOVEMENT.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Rhythm;

namespace RhythmDestruction_Windows.Source.Menu
{
    public class LevelGoals
    {
        public enum LevelEvent
        {
            TRIGGER_MOVEMENT
        }
        public String levelShortname;
        public List<String> goalDescription = new List<String>();
        
    }
}
