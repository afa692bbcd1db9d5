// Stand-in for WPFMediaKit's MediaUriElement, the DirectShow player control: a plain element that plays nothing.
// There is no DirectShow here, so giving it a Source raises MediaFailed; position and duration stay 0.
using System;
using System.Windows;
using WPFMediaKit.DirectShow.MediaPlayers;

namespace WPFMediaKit.DirectShow.Controls
{
  public class MediaUriElement : FrameworkElement
  {
    public static readonly DependencyProperty MediaPositionProperty =
      DependencyProperty.Register("MediaPosition", typeof(long), typeof(MediaUriElement), new FrameworkPropertyMetadata(0L));

    private Uri _source;

    public MediaUriElement()
    {
      SpeedRatio = 1;
      Volume = 1;
    }

    public event RoutedEventHandler MediaOpened;

    public event EventHandler<MediaFailedEventArgs> MediaFailed;

    public event RoutedEventHandler MediaEnded;

    public Uri Source
    {
      get { return _source; }
      set
      {
        _source = value;
        if (value != null && MediaFailed != null)
          MediaFailed(this, new MediaFailedEventArgs("DirectShow is not available"));
      }
    }

    public long MediaPosition
    {
      get { return (long)GetValue(MediaPositionProperty); }
      set { SetValue(MediaPositionProperty, value); }
    }

    public long MediaDuration
    {
      get { return 0; }
    }

    public double SpeedRatio { get; set; }

    public double Volume { get; set; }

    public bool Loop { get; set; }

    public MediaState LoadedBehavior { get; set; }

    public MediaPositionFormat PreferedPositionFormat { get; set; }

    public VideoRendererType VideoRenderer { get; set; }

    public void Play()
    {
    }

    public void Pause()
    {
    }

    public void Stop()
    {
    }
  }
}
