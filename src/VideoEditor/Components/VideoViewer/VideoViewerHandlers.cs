/*
 * Declares three delegates that take no arguments, each returning a typed EventHandler, plus a
 * six-member zoom-level enumeration.
 */
using System;

namespace VideoEditor.Components.VideoViewer
{
    public delegate EventHandler<VideoFileEventArgs> MediaChangedHandler();

    public delegate EventHandler<BoundingRectangleEventArgs> VideoEditingAreaEventHandler();

    public delegate EventHandler<StatusEventArgs> VideoZoomHandler();

    /// <summary>
    /// Values follow declaration order: FitToWindow is zero and the default, and Percents200 is
    /// five.
    /// </summary>
    public enum ZoomLevel
    {
        FitToWindow,
        ShowAll,
        Percents25,
        Percents50,
        Percents100,
        Percents200
    }
}
