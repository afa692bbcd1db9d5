using System;

namespace VideoEditor
{
    /// <summary>
    /// Tells (through MainWindowInteractionHandler) whether the main window takes user input.
    /// </summary>
    public sealed class InteractionEventArgs : EventArgs
    {
        public bool InteractionEnabled { get; set; }
    }

    /// <summary>
    /// Arguments of the events MainWindowModelInitializeHandler stands for.
    /// </summary>
    public sealed class MainWindowModelArgs : EventArgs
    {
    }
}
