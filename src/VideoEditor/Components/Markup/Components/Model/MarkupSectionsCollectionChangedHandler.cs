/*
 * Declares a delegate that takes no arguments and returns an EventHandler typed on
 * MarkupSectionsEventArgs.
 */
using System;

namespace VideoEditor.Components.Markup.Components.Model
{
    public delegate EventHandler<MarkupSectionsEventArgs> MarkupSectionsCollectionChangedHandler();
}
