using System;
using System.Diagnostics;

namespace VideoEditor.Components.Markup.Components
{
  /// <summary>
  /// Forwards every Write and WriteLine as a WriteLog event on the writing thread. WriteLine adds
  /// no newline, so subscribers cannot tell the two apart.
  /// </summary>
  public sealed class DebugUIListener : TraceListener
  {
    #region Events

    /// <summary>
    /// This event is raised when debug messages are written
    /// </summary>
    public event EventHandler<DebugUIListenerEventArgs> WriteLog;

    /// <summary>
    /// This method raises event when debug messages are written
    /// </summary>
    /// <param name="message"></param>
    private void OnWriteLog(string message)
    {
      // The local copy keeps a concurrent unsubscribe from nulling the handler between the check
      // and the call.
      var handler = WriteLog;
      if (handler != null)
      {
        handler(this, new DebugUIListenerEventArgs
        {
          Message = message
        });
      }
    }

    #endregion

    public override void Write(string message)
    {
      OnWriteLog(message);
    }

    public override void WriteLine(string message)
    {
      OnWriteLog(message);
    }
  }
}
