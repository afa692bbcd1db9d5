/*
 * Default settings for a feature tracker: block size, point limit, spacing and quality level.
 */
namespace VideoEditor.Components.Markup.AutoTracking
{
    public sealed class GoodFeaturesTrackerParams
    {
        public int BlockSize = 3;
        public int MaxPoints = 500;
        public double MinDistance = 0.01;
        public double QualityLevel = 0.01;
    }
}
