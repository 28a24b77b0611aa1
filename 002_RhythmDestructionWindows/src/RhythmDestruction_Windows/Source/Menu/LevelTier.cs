using System.Collections.Generic;
using RhythmDestruction_Windows.Source.Graphics;

namespace RhythmDestruction_Windows.Source.Menu
{
    /// <summary>
    /// One difficulty tier of the song catalog: its id, its songs in file order, and its
    /// banner image (colour and greyscale) shown on the level select screen.
    /// </summary>
    class LevelTier
    {
        public int id;
        public List<LevelObj> levels;
        /// <summary>
        /// MediaManager image index of the tier banner.
        /// </summary>
        public int tierImage;
        public Sprite tierImageGrayScale;
    }
}
