/*
 * Plain data holders: Task pairs a name with a completion flag, and Achievement carries an
 * achievement's text, id, difficulty, category, image index and unlocked and visible flags, with
 * no behavior.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RhythmDestruction_Windows.Source.Menu
{
    public class Task
    {
        public string taskName = "";
        public bool complete = false;
    }

    public class Achievement
    {
        public string shortname;
        public string name;
        public string description;
        public string unlockedTitle;
        public ACHIEVEMENTS id;
        public int difficulty;
        public string category;
        public int imageIndex;
        public bool unlocked = false;
        public bool isVisible;

        public Achievement()
        {
        }
    }
}
