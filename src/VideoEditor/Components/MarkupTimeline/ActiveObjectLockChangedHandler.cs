/*
 * Declares a delegate that takes no arguments and returns an EventHandler for
 * ActiveObjectLockArgs.
 */
using System;
using VideoEditor.Components.VideoViewer;

namespace VideoEditor.Components.MarkupTimeline
{
    public delegate EventHandler<ActiveObjectLockArgs> ActiveObjectLockChangedHandler();
}
