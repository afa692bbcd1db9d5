using System;

namespace VideoEditor.Components.Markup.Components.ViewModel
{
    /// <summary>
    /// Empty argument of the markup control's event.
    /// </summary>
    public sealed class MarkupControlViewModelArgs : EventArgs
    {
    }
}
