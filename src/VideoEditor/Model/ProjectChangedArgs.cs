using System;

namespace VideoEditor.Model
{
    /// <summary>
    /// Sent with ProjectChangedHandler when the main window gets another project.
    /// </summary>
    public sealed class ProjectChangedArgs : EventArgs
    {
    }
}
