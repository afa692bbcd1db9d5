using System;

namespace VideoEditor.Model
{
    /// <summary>
    /// Sent with ProjectLoadingHandler while a project is being loaded.
    /// </summary>
    public sealed class ProjectLoadingArgs : EventArgs
    {
    }
}
