namespace RhythmDestruction_Windows.Source.UI
{
    /// <summary>
    /// Values of BitmapFont.ALIGNMENT (0 = left; 1 centres on x).
    /// </summary>
    public static class TextAlignment
    {
        public const int LEFT = 0;
    }
}
