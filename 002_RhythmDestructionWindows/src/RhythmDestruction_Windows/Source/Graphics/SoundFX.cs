/*
 * Data holder pairing a SoundEffect with a file name string; it has no methods.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace RhythmDestruction_Windows.Source.Graphics
{
    public class SoundFX
    {
        public SoundEffect sound;
        public string fileName;
    }
}
