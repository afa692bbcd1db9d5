using System;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Components
{
    /// <summary>
    /// Tells that an active object was locked or unlocked.
    /// </summary>
    public sealed class ActiveObjectLockArgs : EventArgs
    {
        public ActiveObject ActiveObject { get; set; }

        public bool IsLocked { get; set; }
    }
}
