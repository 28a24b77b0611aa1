/*
 * Plain data for one asteroid or note: a Vector2 position with _z, scale, model, rotation and a
 * note flag, plus one shared player offset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Rhythm;

namespace RhythmDestruction_Windows.Source.Rhythm
{
    public class Asteroid
    {
        static public Vector2 PLAYER_OFFSET = new Vector2(-85, -65);

        public Vector2 pos;
        public int modelID = 0;
        public float scale;
        public bool isNote = false;
        public float _z;

        public int rot = 0;
    }
}
