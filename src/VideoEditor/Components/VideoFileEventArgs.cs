using System;
using VideoEditor.Model;

namespace VideoEditor.Components
{
    /// <summary>
    /// Tells (through MediaChangedHandler) which video the player has opened.
    /// </summary>
    public sealed class VideoFileEventArgs : EventArgs
    {
        public VideoFile VideoFile { get; set; }
    }
}
