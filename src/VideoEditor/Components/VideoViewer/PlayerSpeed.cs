/*
 * Seven playback speeds, valued zero to six in order, so X01 is the default.
 */
using System.Windows.Controls;
using System.Windows;
using VideoEditor.Services;

namespace VideoEditor.Components.VideoViewer
{
    public enum PlayerSpeed { X01, X02, X05, X1, X2, X4, X8 }
}
