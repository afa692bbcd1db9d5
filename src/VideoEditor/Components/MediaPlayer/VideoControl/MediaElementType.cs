/*
 * Lists six media element choices numbered 0 to 5; DirectShow is first, so it is the default
 * value.
 */
using System.Windows.Controls;
using System.Windows.Threading;

namespace VideoEditor.Components.MediaPlayer.VideoControl
{
    public enum MediaElementType
    {
        DirectShow,
        MediaElement,
        Emgu,
        VlcPlayer,
        MPlayer,
        MediaKit
    }
}
