using System.Windows.Media;
using VideoEditor.Components.Markup.Interfaces;
using ICommand = GuiLabs.Undo.ICommand;

namespace VideoEditor.Components.Markup.Drawing
{
    public enum CanvyLayout
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
