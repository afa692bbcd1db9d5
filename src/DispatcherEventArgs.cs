using System;

/// <summary>
/// Event args that carry a dispatcher.
/// </summary>
public sealed class DispatcherEventArgs : EventArgs
{
    /// <summary>
    /// Gets or sets an item dispatcher.
    /// </summary>
    public System.Windows.Threading.Dispatcher Dispatcher
    {
        // Both the getter and the setter are public, so a handler can replace the dispatcher.
        get; set;
    }
}
