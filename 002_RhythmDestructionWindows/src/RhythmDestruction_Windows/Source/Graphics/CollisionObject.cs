/*
 * Plain data holder pairing a transform matrix with a float radius; ModelObject keeps lists of
 * these in its collision groups.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace RhythmDestruction_Windows.Source.Graphics
{
    public class CollisionObject
    {
        public Matrix matrix;
        public float radius;
    }
}
