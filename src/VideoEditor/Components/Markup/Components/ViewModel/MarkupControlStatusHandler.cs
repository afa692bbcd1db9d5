/*
 * Declares a delegate that takes no arguments and yields an EventHandler typed on
 * TrackingModeEventArgs.
 */
using VideoEditor.Components.MediaPlayer;
using VideoEditor.Components.VideoViewer;
using System;

namespace VideoEditor.Components.Markup.Components.ViewModel
{
    public delegate EventHandler<TrackingModeEventArgs> MarkupControlStatusHandler();
}
