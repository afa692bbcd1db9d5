using System;
using System.Windows;

namespace VideoEditor.Components.VideoViewer
{
    /// <summary>
    /// Asks (through RequestActiveObjectsAreaRectHandler) for the area the active objects cover.
    /// </summary>
    public sealed class CropRectEventArgs : EventArgs
    {
        public Rect ActiveObjectsAreaRect { get; set; }
    }

    /// <summary>
    /// Arguments of the events VideoEditingAreaEventHandler stands for.
    /// </summary>
    public sealed class BoundingRectangleEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Arguments of the events VideoZoomHandler stands for.
    /// </summary>
    public sealed class StatusEventArgs : EventArgs
    {
    }
}
