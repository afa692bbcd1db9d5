// Stand-in for WPFMediaKit's player enums and event arguments (WPFMediaKit.DirectShow.MediaPlayers).
using System;

namespace WPFMediaKit.DirectShow.MediaPlayers
{
  public enum MediaState
  {
    Pause
  }

  public enum MediaPositionFormat
  {
    Frame
  }

  public enum VideoRendererType
  {
    VideoMixingRenderer9
  }

  public class MediaFailedEventArgs : EventArgs
  {
    public MediaFailedEventArgs(string message)
    {
      Message = message;
    }

    public string Message { get; private set; }
  }
}
