using System;

namespace VideoEditor.Components.MediaPlayer
{
    /// <summary>
    /// Asks the player (through StopVideoPlayingHandler) to play, pause or stop.
    /// </summary>
    public sealed class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(PlaybackCommand state)
        {
            State = state;
        }

        public PlaybackCommand State { get; private set; }
    }
}
