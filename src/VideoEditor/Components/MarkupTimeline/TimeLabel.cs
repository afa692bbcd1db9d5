/*
 * Plain holder for a timeline label's shift, width and title, with no logic of its own.
 */
namespace VideoEditor.Components.MarkupTimeline
{
    public sealed class TimeLabel
    {
        public double Shift { get; set; }

        public double Width { get; set; }

        public string Title { get; set; }
    }
}
