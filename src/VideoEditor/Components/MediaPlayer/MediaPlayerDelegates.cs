/*
 * Declares two delegates that take no arguments, one in each of two namespaces. Each returns an
 * EventHandler: one typed on MediaPlayerStatusArgs, the other on MediaElementArgs.
 */
using VideoEditor.Components.MediaPlayer.VideoControl;
using System;
using System.Windows;
using System.Windows.Controls;

namespace VideoEditor.Components.MediaPlayer
{
    public delegate EventHandler<MediaPlayerStatusArgs> MediaPlayerStatusChangedHandler();
}

namespace VideoEditor.Components.MediaPlayer.VideoControl
{
    public delegate EventHandler<MediaElementArgs> MediaElementHandler();
}
