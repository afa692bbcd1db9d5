/*
 * Declares a delegate that takes no arguments and returns an EventHandler typed on SizeEventArgs.
 */
using System;
using System.Windows;

namespace VideoEditor.Components.VideoViewer
{
    public delegate EventHandler<SizeEventArgs> VideoAreaSizeHandler();
}
