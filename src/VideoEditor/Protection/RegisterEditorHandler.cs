/*
 * Declares a delegate that takes no arguments and returns an EventHandler typed on ReadyEventArgs.
 */
using System;

namespace VideoEditor.Protection
{
    public delegate EventHandler<ReadyEventArgs> RegisterEditorHandler();
}
