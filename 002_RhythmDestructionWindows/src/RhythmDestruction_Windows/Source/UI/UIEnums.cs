/*
 * Names the available UI fonts and the text alignment choices.
 */
namespace RhythmDestruction_Windows.Source.UI
{
    public enum Font
    {
        LargeFont,
        MediumFont,
        SmallFont,
        ResultsScreenScore,
        HudFont,
        VerySmallFont,
        LevelSelectFont,
        ArialBlack12,
        ArialBlack14,
        Arial14,
        Arial8,
        Arial12
    }

    /// <summary>
    /// Center is declared last in both alignment enums, so it has the value 2 in each.
    /// </summary>
    public enum TextVerticalAlignment
    {
        Top,
        Bottom,
        Center
    }

    public enum TextHorizontalAlignment
    {
        Left,
        Right,
        Center
    }
}
