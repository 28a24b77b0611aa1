/*
 * Data holder linking a Sprite with a name, a frame count and frame dimensions; it has no logic.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace RhythmDestruction_Windows.Source.Graphics
{
    public class Image
    {
        public Sprite spriteContainer;
        public int numFrames, frameWidth, frameHeight;

        public string name;
    }
}
