/*
 * Declares a delegate that takes no arguments. Calling it returns an EventHandler for
 * CheckFrameEventArgs; it does not handle the event itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VideoEditor.Model.ActiveObjectModel;
using VideoEditor.UI;
using GuiLabs.Undo;
using VideoEditor.Services;

namespace VideoEditor.Components.Markup.Components.ViewModel
{
    /// <summary>
    /// The returned handler is invoked separately, with a sender and CheckFrameEventArgs.
    /// </summary>
    public delegate EventHandler<CheckFrameEventArgs> CheckFrameForActiveObjectHandler();
}
