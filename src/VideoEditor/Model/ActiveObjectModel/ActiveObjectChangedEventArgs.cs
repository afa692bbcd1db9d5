using System;
using System.Collections.Specialized;

namespace VideoEditor.Model.ActiveObjectModel
{
    /// <summary>
    /// Sent with ActiveObjectsCollectionChangedHandler when an object is added to or removed
    /// from the project.
    /// </summary>
    public sealed class ActiveObjectChangedEventArgs : EventArgs
    {
        public ActiveObject ActiveObject { get; set; }

        public NotifyCollectionChangedAction Action { get; set; }
    }
}
