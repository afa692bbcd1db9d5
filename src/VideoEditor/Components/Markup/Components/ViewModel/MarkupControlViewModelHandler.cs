/*
 * Declares a delegate that takes no arguments and returns an EventHandler for
 * MarkupControlViewModelArgs.
 */
using System;
using VideoEditor.Components.Markup.Components.Model;

namespace VideoEditor.Components.Markup.Components.ViewModel
{
    public delegate EventHandler<MarkupControlViewModelArgs> MarkupControlViewModelHandler();
}
