using System;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Components.Markup.Components.ViewModel
{
    /// <summary>
    /// Asks whether the active object has markup at the current frame; the markup control answers
    /// in CanRead.
    /// </summary>
    public sealed class CheckFrameEventArgs : EventArgs
    {
        public ActiveObject ActiveObject { get; set; }

        public bool CanRead { get; set; }
    }
}
