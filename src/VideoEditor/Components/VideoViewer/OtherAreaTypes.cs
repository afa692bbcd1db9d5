// The video viewer names this type of another area; it goes when ___zalroto/AddObjectOnTimeAction.cs
// (where the first commit declares it) comes into the build.
using System;

namespace ___zalroto
{
    /// <summary>
    /// Tells whether a property dialog is shown.
    /// </summary>
    public sealed class PropertyDialogVisibilityChangedArgs : EventArgs
    {
        public bool IsVisible { get; set; }
    }
}
