/*
 * Lists the screen resolution choices, including a custom option.
 */
namespace RhythmDestruction_Windows.Source.Graphics
{
    public enum ScreenMode
    {
        Res4x3,
        Res16x9,
        Res16x10,
        ResCustom
    }
}
