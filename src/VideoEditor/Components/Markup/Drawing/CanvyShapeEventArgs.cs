/*
 * Event payload that passes one shape to handlers through a public field.
 */
using System;

namespace VideoEditor.Components.Markup.Drawing
{
    public sealed class CanvyShapeEventArgs : EventArgs
    {
        public CanvyShapeBase Shape;
    }

  
}
