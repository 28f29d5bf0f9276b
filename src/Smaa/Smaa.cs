/*
 * Enums for SMAA quality, edge detection, debug and HDR options.
 */
namespace Smaa
{
    public enum QualityPreset
    {
        Low,
        Medium,
        High,
        Ultra,
        Custom
    }

    public enum EdgeDetectionMethod
    {
        /// <summary>
        /// Starts at 1, so Color is 2, Depth 3, and 0 names no member.
        /// </summary>
        Luma = 1,
        Color,
        Depth
    }

    public enum DebugPass
    {
        Off,
        Edges,
        Weights
    }

    public enum HDRMode
    {
        Auto,
        On,
        Off
    }
}
