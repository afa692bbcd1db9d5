using System;

namespace VideoEditor
{
    /// <summary>
    /// Asks (through RequestPermissionHandler) whether the sender may act on an input event; a
    /// handler that allows it sets Handled.
    /// </summary>
    public sealed class RequestPermissionArgs : EventArgs
    {
        public object Sender { get; set; }

        public Type EventType { get; set; }

        public bool Handled { get; set; }
    }
}
