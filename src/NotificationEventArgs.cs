using System;

/// <summary>
/// Represents notification event args.
/// </summary>
public sealed class NotificationEventArgs : EventArgs
{
    /// <summary>
    /// The field is private and the class has no members that set or read it.
    /// </summary>
    private string _message;
}
