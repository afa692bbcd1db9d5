/*
 * Carries a message and the local time at which the args were created.
 */
using System;

namespace VideoEditor.Components.Markup.Components
{
    public sealed class DebugUIListenerEventArgs : EventArgs
    {
        public string Message;
        public DateTime TimeStamp = DateTime.Now;
    }
}
