using System.Windows.Media;
using VideoEditor.Log;

namespace VideoEditor.Components.Markup.Drawing
{
    /// <summary>
    /// The brushes a Canvy draws with: outlines and handles (Stroke), hotspot areas (Fill1),
    /// on-time areas (Fill2) and the area being tracked (SelectionFill). The colours are the
    /// editor options' defaults; the border and tracking colours the options saved take their place.
    /// </summary>
    public sealed class CanvyBrushes
    {
        private static readonly SolidColorBrush TransparentBrush = new SolidColorBrush(Colors.Transparent);

        public CanvyBrushes()
        {
            Stroke = new SolidColorBrush(SavedColor(ReservedStatics.blo("}PM[ZM|PSPM"), Colors.Black));
            Fill1 = new SolidColorBrush(Color.FromArgb(100, 0, 0, 0));
            Fill2 = new SolidColorBrush(Color.FromArgb(100, 0, 0, 0));
            SelectionFill = new SolidColorBrush(SavedColor(ReservedStatics.blo("kM^\\TVQX|PSPM"), Color.FromArgb(100, 255, 255, 0)));
        }

        public static SolidColorBrush Transparent
        {
            get { return TransparentBrush; }
        }

        public SolidColorBrush Stroke { get; private set; }

        public SolidColorBrush Fill1 { get; private set; }

        public SolidColorBrush Fill2 { get; private set; }

        public SolidColorBrush SelectionFill { get; private set; }

        /// <summary>The colour EditorOptionsCommands saved under the name, else the default.</summary>
        private static Color SavedColor(string name, Color color)
        {
            object value = XmlSettingsProgram.GetValueParameter(ReservedStatics.blo("|PSPML"), name);
            return value is string text && ColorConverter.ConvertFromString(text) is Color saved ? saved : color;
        }
    }
}
