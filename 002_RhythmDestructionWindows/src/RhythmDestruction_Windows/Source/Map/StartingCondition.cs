/*
 * Holds one starting condition as plain fields: type stores a ConditionTypes value as an int, with
 * two parameters and an extra value, and every field starts at -1.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Audio;
using RhythmDestruction_Windows.Source.UI;

namespace RhythmDestruction_Windows.Source.Map
{
    public class StartingCondition
    {
        /// <summary>
        /// The values run from 0 to 5 in declaration order.
        /// </summary>
        public enum ConditionTypes { MSEC_IN = 0, VERTICAL_POS, DISTANCE, OTHER_NODE_ACTIVATED, NOTE_X_DESTROYED, NOTE_X_PRESSED };

        public int type = -1;
        public int param0 = -1;
        public int param1 = -1;
        public int extra = -1;
         
    }
}
