/*
 * Event data that carries the Canvy tool an event refers to; whoever raises the event sets it.
 */
using System;

namespace VideoEditor.Components.Markup.Drawing
{
    #region CanvyToolEventArgs
    public sealed class CanvyToolEventArgs : EventArgs
    {
        public CanvyToolBase CanvyTool { get; set; }
    }
    #endregion // CanvyToolEventArgs
}
