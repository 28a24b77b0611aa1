namespace RhythmDestruction_Windows.Source.Rhythm
{
    /// <summary>
    /// Whether the dance-mode indicators are shown; RhythmEngine flips them on and off together
    /// with the asteroid field of a dangerous section.
    /// </summary>
    class DanceModeIndicators
    {
        public bool isShowing;

        public void Initialize()
        {
            isShowing = false;
        }

        /// <summary>
        /// Nothing draws the indicators, so there are no images to load.
        /// </summary>
        public void LoadContent()
        {
        }

        public void ShowHide()
        {
            isShowing = !isShowing;
        }
    }
}
