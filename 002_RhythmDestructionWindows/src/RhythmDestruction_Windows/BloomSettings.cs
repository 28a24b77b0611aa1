namespace RhythmDestruction_Windows
{
    /// <summary>
    /// The parameters of the bloom postprocess, with a table of presets. BloomComponent uses
    /// preset 6.
    /// </summary>
    public class BloomSettings
    {
        /// <summary>
        /// Brightness a pixel must pass to bloom: 0 blooms the whole image, 1 only pure white.
        /// </summary>
        public readonly float BloomThreshold;

        /// <summary>
        /// Width of the gaussian blur of the bright parts.
        /// </summary>
        public readonly float BlurAmount;

        /// <summary>
        /// How much of the blurred bloom and of the original scene the final image mixes in.
        /// </summary>
        public readonly float BloomIntensity;
        public readonly float BaseIntensity;

        /// <summary>
        /// Colour saturation of the bloom and of the original scene: 0 is greyscale, 1 unchanged,
        /// above 1 stronger colour.
        /// </summary>
        public readonly float BloomSaturation;
        public readonly float BaseSaturation;

        public BloomSettings(float bloomThreshold, float blurAmount, float bloomIntensity, float baseIntensity, float bloomSaturation, float baseSaturation)
        {
            BloomThreshold = bloomThreshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
            BloomSaturation = bloomSaturation;
            BaseSaturation = baseSaturation;
        }

        public static BloomSettings[] PresetSettings =
        {
            //                Threshold  Blur  Bloom  Base  BloomSat  BaseSat
            new BloomSettings(0.25f,     4,    1.25f, 1,    1,        1),   // 0 default
            new BloomSettings(0,         3,    1,     1,    1,        1),   // 1 soft
            new BloomSettings(0.5f,      8,    2,     1,    0,        1),   // 2 desaturated
            new BloomSettings(0.25f,     4,    2,     1,    2,        0),   // 3 saturated
            new BloomSettings(0,         2,    1,     0.1f, 1,        1),   // 4 blurry
            new BloomSettings(0.5f,      2,    1,     1,    1,        1),   // 5 subtle
            // 6, the game's: a blur of 4, as BloomComponent's flash comment counts from.
            new BloomSettings(0.3f,      4,    1,     1,    1,        1),   // 6 game
        };
    }
}
