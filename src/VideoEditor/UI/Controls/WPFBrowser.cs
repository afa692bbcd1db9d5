using System;
using System.Windows.Media;

namespace VideoEditor.UI.Controls
{
    /// <summary>
    /// The HTML editor of the popup dialog; it also tells the colour and size of the font at the
    /// selection, as the page reports them.
    /// </summary>
    public class WPFBrowser : Browser
    {
        private Color _selectionColor;
        private int _selectionSize;

        public event EventHandler StyleUpdated;

        public Color SelectionColor
        {
            get { return _selectionColor; }
        }

        /// <summary>
        /// The HTML font size (1 to 7) at the selection; 0 where it is mixed.
        /// </summary>
        public int SelectionSize
        {
            get { return _selectionSize; }
        }

        protected override void ReadDocument()
        {
            base.ReadDocument();
            var document = Document;
            if (document == null)
                return;
            var color = Invoke(document, "queryCommandValue", "ForeColor");
            var size = Invoke(document, "queryCommandValue", "FontSize");
            // The page gives the colour as 0x00BBGGRR.
            var selectionColor = color is int ? Color.FromRgb((byte)(int)color, (byte)((int)color >> 8), (byte)((int)color >> 16)) : Colors.Black;
            var selectionSize = size is int ? (int)size : 0;
            if (selectionColor == _selectionColor && selectionSize == _selectionSize)
                return;
            _selectionColor = selectionColor;
            _selectionSize = selectionSize;
            if (StyleUpdated != null)
                StyleUpdated(this, EventArgs.Empty);
        }
    }
}
