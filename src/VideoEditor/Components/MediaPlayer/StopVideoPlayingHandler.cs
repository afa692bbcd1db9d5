/*
 * Declares a delegate that takes no arguments and returns an EventHandler for
 * StateChangedEventArgs.
 */
using System;

namespace VideoEditor.Components.MediaPlayer
{
    public delegate EventHandler<StateChangedEventArgs> StopVideoPlayingHandler();
}
