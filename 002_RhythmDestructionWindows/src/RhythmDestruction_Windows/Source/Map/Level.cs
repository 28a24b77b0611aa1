/*
 * Holds the map of the current level; MapManager creates one Level on each LoadLevel call and
 * reaches all map data through it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RhythmDestruction_Windows.Source.Baddy;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;
using RhythmDestruction_Windows.Source.Helper;
using RhythmDestruction_Windows.Source.UI;

namespace RhythmDestruction_Windows.Source.Map
{
    public class Level
    {
       public Map map = null;
    }
}
