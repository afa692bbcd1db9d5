/*
 * Holds a mark's shift, width and title as settable properties, with no logic.
 */
namespace VideoEditor.Components.MarkupTimeline
{
  public class TimeMark
  {
    public double Shift { get; set; }
    public double Width { get; set; }
    public string Title { get; set; }
  }
}
