using VideoEditor.UI.ViewModels;
using System;
using ___zalroto;

namespace VideoEditor.UI.ViewModels
{
    /// <summary>
    /// Returns a handler that carries MainCommandsEventArgs for commands of the main window.
    /// </summary>
    public delegate EventHandler<MainCommandsEventArgs> MainWindowCommandsHandler();
}
