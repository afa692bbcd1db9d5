using System.Windows.Media;

namespace VideoEditor.Components.Markup.Drawing
{
    /// <summary>
    /// The brushes a Canvy draws with: outlines and handles (Stroke), hotspot areas (Fill1),
    /// on-time areas (Fill2) and the area being tracked (SelectionFill). The colours are the
    /// editor options' defaults.
    /// </summary>
    public sealed class CanvyBrushes
    {
        private static readonly SolidColorBrush TransparentBrush = new SolidColorBrush(Colors.Transparent);

        public CanvyBrushes()
        {
            Stroke = new SolidColorBrush(Colors.Black);
            Fill1 = new SolidColorBrush(Color.FromArgb(100, 0, 0, 0));
            Fill2 = new SolidColorBrush(Color.FromArgb(100, 0, 0, 0));
            SelectionFill = new SolidColorBrush(Color.FromArgb(100, 255, 255, 0));
        }

        public static SolidColorBrush Transparent
        {
            get { return TransparentBrush; }
        }

        public SolidColorBrush Stroke { get; private set; }

        public SolidColorBrush Fill1 { get; private set; }

        public SolidColorBrush Fill2 { get; private set; }

        public SolidColorBrush SelectionFill { get; private set; }
    }
}
