/*
 * Declares a delegate that takes no arguments and returns an EventHandler for
 * PropertyDialogVisibilityChangedArgs.
 */
using System;

namespace VideoEditor.UI.PropertyDialogs
{
    public delegate EventHandler<PropertyDialogVisibilityChangedArgs> PropertyDialogVisibilityChangedHandler();
}
