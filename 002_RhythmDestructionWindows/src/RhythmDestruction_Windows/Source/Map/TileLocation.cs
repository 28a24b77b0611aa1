/*
 * Holds a single tile ID and has an empty parameterless constructor.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;
using RhythmDestruction_Windows.Source.Rhythm;
using RhythmDestruction_Windows.Source.Engine;
using RhythmDestruction_Windows.Source.Graphics;

namespace RhythmDestruction_Windows.Source.Map
{
    public class TileLocation
    {
        public int tileID;

        public TileLocation()
        { 

        }
        
    }
}
