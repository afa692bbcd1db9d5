/*
 * Declares a delegate that takes no arguments and returns an EventHandler typed on
 * NotificationEventArgs.
 */
using System;

namespace VideoEditor.UI.PropertyDialogs
{
    public delegate EventHandler<NotificationEventArgs> AppendWidgetHandler();
}
