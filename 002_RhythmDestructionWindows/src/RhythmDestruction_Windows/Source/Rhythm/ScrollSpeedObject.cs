/*
 * Plain data holder pairing a scroll speed with an msIn value, both public fields set by callers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace RhythmDestruction_Windows.Source.Rhythm {
    public class ScrollSpeedObject {

        public int speed;
        public int msIn;

        /// <summary>
        /// Assigns nothing, so both fields start at zero until a caller sets them.
        /// </summary>
        public ScrollSpeedObject() { }

    }
}
