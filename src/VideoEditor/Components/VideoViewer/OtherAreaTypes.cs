// The video viewer names these two types of other areas; each goes when its own area brings
// its file in: MarkupControl with the markup control, PropertyDialogVisibilityChangedArgs with
// ___zalroto/AddObjectOnTimeAction.cs (where the first commit declares it).
using System;
using System.Windows.Controls;

namespace VideoEditor.Components.Markup.Components
{
    /// <summary>
    /// The markup drawn over the video viewer.
    /// </summary>
    public class MarkupControl : UserControl
    {
    }
}

namespace ___zalroto
{
    /// <summary>
    /// Tells whether a property dialog is shown.
    /// </summary>
    public sealed class PropertyDialogVisibilityChangedArgs : EventArgs
    {
        public bool IsVisible { get; set; }
    }
}
