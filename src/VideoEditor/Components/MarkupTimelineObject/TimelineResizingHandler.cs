/*
 * Declares a delegate that takes no arguments and returns an EventHandler for
 * ActiveObjectEventArgs.
 */
using System;

namespace VideoEditor.Components.MarkupTimelineObject
{
    public delegate EventHandler<ActiveObjectEventArgs> TimelineResizingHandler();
}
