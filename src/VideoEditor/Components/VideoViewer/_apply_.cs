using System;
using System.Windows;
using ___zalroto;

namespace VideoEditor.Components.VideoViewer
{
    /// <summary>
    /// Returns a handler carrying SizeEventArgs with the video area size.
    /// </summary>
    public delegate EventHandler<SizeEventArgs> VideoAreaSizeHandler();
}
