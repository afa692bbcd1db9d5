using System;

namespace VideoEditor.Components.MarkupTimeline
{
    /// <summary>
    /// Empty argument of the markup timeline model's event.
    /// </summary>
    public sealed class MarkupTimelineModelArgs : EventArgs
    {
    }
}
