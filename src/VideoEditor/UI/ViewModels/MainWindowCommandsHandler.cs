/*
 * Declares a delegate that takes no arguments and returns an EventHandler typed on
 * MainCommandsEventArgs.
 */
using VideoEditor.UI.ViewModels;
using System;

namespace VideoEditor.UI.ViewModels
{
    public delegate EventHandler<MainCommandsEventArgs> MainWindowCommandsHandler();
}
