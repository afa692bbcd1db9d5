using System;

namespace VideoEditor.Components.MediaPlayer.VideoControl
{
    /// <summary>
    /// Arguments of the events MediaElementHandler stands for.
    /// </summary>
    public sealed class MediaElementArgs : EventArgs
    {
    }
}
