using System;

namespace VideoEditor.Components.MediaPlayer
{
    /// <summary>
    /// Arguments of the events MediaPlayerStatusChangedHandler stands for.
    /// </summary>
    public sealed class MediaPlayerStatusArgs : EventArgs
    {
    }
}
