using System;
using System.Windows;
using System.Windows.Media;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Components.Markup.Types
{
    /// <summary>
    /// How an on-time object is drawn over a section: its rectangle as fractions of the frame, its
    /// background and its rendered content.
    /// </summary>
    public sealed class OnTimeElement : ICloneable
    {
        public ActiveObject ActiveObject { get; set; }

        public Rect Rectangle { get; set; }

        public Color Background { get; set; }

        public double Transparency { get; set; }

        public UIElement Content { get; set; }

        public int ZIndex { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
