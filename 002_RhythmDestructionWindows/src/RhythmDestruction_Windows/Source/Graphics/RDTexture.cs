/*
 * Data holder pairing a Material with a file name string; it has no methods.
 */
using Microsoft.Xna.Framework.Graphics;
using RhythmDestruction_Windows.Source.Engine;

namespace RhythmDestruction_Windows.Source.Graphics
{
    public class RDTexture
    {
        public Material material;
        public string fileName;
    }
}
