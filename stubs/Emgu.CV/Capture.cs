// Stand-in for Emgu CV's Capture: reads a video file through OpenCvSharp's VideoCapture (FFmpeg inside its runtime).
using System;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using OpenCvSharp;

namespace Emgu.CV
{
  public class Capture : IDisposable
  {
    private readonly VideoCapture _capture;

    /// <summary>Opens the file; throws, as Emgu CV does, when it cannot be opened.</summary>
    public Capture(string fileName)
    {
      _capture = new VideoCapture(fileName);
      if (!_capture.IsOpened())
      {
        _capture.Dispose();
        throw new NullReferenceException(string.Format("Unable to create capture from {0}", fileName));
      }
    }

    public double GetCaptureProperty(CAP_PROP index)
    {
      return _capture.Get((VideoCaptureProperties)index);
    }

    public void SetCaptureProperty(CAP_PROP property, double value)
    {
      _capture.Set((VideoCaptureProperties)property, value);
    }

    /// <summary>The next frame, or null after the last one.</summary>
    public Image<Bgr, byte> QueryFrame()
    {
      var frame = new Mat();
      if (!_capture.Read(frame) || frame.Empty())
      {
        frame.Dispose();
        return null;
      }
      return new Image<Bgr, byte>(frame);
    }

    public void Dispose()
    {
      _capture.Dispose();
    }
  }
}
