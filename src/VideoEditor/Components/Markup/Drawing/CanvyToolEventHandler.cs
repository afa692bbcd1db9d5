/*
 * Declares a delegate that takes no arguments and returns an EventHandler typed on
 * CanvyToolEventArgs.
 */
using System;
using VideoEditor.Components.MarkupTimelineObject;
using VideoEditor.Components.VideoViewer;

namespace VideoEditor.Components.Markup.Drawing
{
    public delegate EventHandler<CanvyToolEventArgs> CanvyToolEventHandler();
}
