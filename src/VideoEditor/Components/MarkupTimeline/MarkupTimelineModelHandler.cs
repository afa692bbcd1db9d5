/*
 * Declares a delegate that takes no arguments and yields an EventHandler typed on
 * MarkupTimelineModelArgs.
 */
using VideoEditor.Model.ActiveObjectModel;
using System;
using System.Windows.Controls.Primitives;

namespace VideoEditor.Components.MarkupTimeline
{
    public delegate EventHandler<MarkupTimelineModelArgs> MarkupTimelineModelHandler();
}
