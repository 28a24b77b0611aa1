/*
 * Holds the range, step and current value that PopupButton.SetToToggle fills and HandleInput
 * clamps.
 */
namespace RhythmDestruction_Windows.Source.Menu
{
    public class PopupToggleButton
    {
        public int maxVal, minVal, curVal;
        public int step;
    }
}
