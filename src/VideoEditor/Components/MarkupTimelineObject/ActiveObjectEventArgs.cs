using System;

namespace VideoEditor.Components.MarkupTimelineObject
{
    /// <summary>
    /// Empty argument of the timeline's resizing event.
    /// </summary>
    public sealed class ActiveObjectEventArgs : EventArgs
    {
    }
}
