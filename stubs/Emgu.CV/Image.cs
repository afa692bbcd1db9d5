// Stand-in for Emgu CV's Image<TColor, TDepth>: an image held in an OpenCvSharp Mat, with the members the code calls.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using OpenCvSharp;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace Emgu.CV
{
  /// <summary>
  /// An image of colour TColor (Bgr or Gray) and depth TDepth (byte or float).
  /// </summary>
  public class Image<TColor, TDepth> : IDisposable
    where TColor : struct
    where TDepth : struct
  {
    private static readonly MatType Type = MatType.MakeType(
      typeof(TDepth) == typeof(float) ? MatType.CV_32F : MatType.CV_8U,
      typeof(TColor) == typeof(Gray) ? 1 : 3);

    private readonly Mat _mat;

    /// <summary>A black image of the given size.</summary>
    public Image(Size size)
      : this(new Mat(size.Height, size.Width, Type, Scalar.All(0)))
    {
    }

    internal Image(Mat mat)
    {
      _mat = mat;
    }

    public int Width
    {
      get { return _mat.Width; }
    }

    public int Height
    {
      get { return _mat.Height; }
    }

    public Size Size
    {
      get { return new Size(_mat.Width, _mat.Height); }
    }

    /// <summary>The pixel data, row after row (Bgr: blue, green, red per pixel).</summary>
    public byte[] Bytes
    {
      get
      {
        Mat data = _mat.IsContinuous() ? _mat : _mat.Clone();
        var bytes = new byte[data.Total() * data.ElemSize()];
        Marshal.Copy(data.Data, bytes, 0, bytes.Length);
        if (data != _mat)
          data.Dispose();
        return bytes;
      }
    }

    public Image<TColor, TDepth> Clone()
    {
      return new Image<TColor, TDepth>(_mat.Clone());
    }

    public Image<TColor, TDepth> Copy()
    {
      return Clone();
    }

    /// <summary>
    /// Copies the region of interest. As in Emgu CV (cvSetImageROI), the region is cut to the image.
    /// </summary>
    public Image<TColor, TDepth> Copy(Rectangle roi)
    {
      Rectangle rect = Rectangle.Intersect(roi, new Rectangle(0, 0, Width, Height));
      using (var part = new Mat(_mat, new Rect(rect.X, rect.Y, rect.Width, rect.Height)))
      {
        return new Image<TColor, TDepth>(part.Clone());
      }
    }

    /// <summary>Both images side by side; the lower one is padded with black.</summary>
    public Image<TColor, TDepth> ConcateHorizontal(Image<TColor, TDepth> image2)
    {
      var result = new Mat(Math.Max(Height, image2.Height), Width + image2.Width, Type, Scalar.All(0));
      using (var left = new Mat(result, new Rect(0, 0, Width, Height)))
      using (var right = new Mat(result, new Rect(Width, 0, image2.Width, image2.Height)))
      {
        _mat.CopyTo(left);
        image2._mat.CopyTo(right);
      }
      return new Image<TColor, TDepth>(result);
    }

    /// <summary>Draws a circle; a thickness below 1 fills it.</summary>
    public void Draw(CircleF circle, TColor color, int thickness)
    {
      var center = new OpenCvSharp.Point((int)Math.Round(circle.Center.X), (int)Math.Round(circle.Center.Y));
      Cv2.Circle(_mat, center, (int)circle.Radius, ToScalar(color), thickness <= 0 ? -1 : thickness);
    }

    /// <summary>Moments of the first channel; binary counts every non-zero pixel as 1.</summary>
    public MCvMoments GetMoments(bool binary)
    {
      Moments moments = Cv2.Moments(_mat, binary);
      return new MCvMoments { m00 = moments.M00, m10 = moments.M10, m01 = moments.M01 };
    }

    /// <summary>Scales both sides by scale (the new sides are truncated to whole pixels).</summary>
    public Image<TColor, TDepth> Resize(double scale, INTER interpolationType)
    {
      return Resize((int)(Width * scale), (int)(Height * scale), interpolationType);
    }

    public Image<TColor, TDepth> Resize(int width, int height, INTER interpolationType)
    {
      var result = new Mat();
      Cv2.Resize(_mat, result, new OpenCvSharp.Size(width, height), 0, 0, (InterpolationFlags)interpolationType);
      return new Image<TColor, TDepth>(result);
    }

    /// <summary>Doubles both sides.</summary>
    public Image<TColor, TDepth> PyrUp()
    {
      var result = new Mat();
      Cv2.PyrUp(_mat, result);
      return new Image<TColor, TDepth>(result);
    }

    /// <summary>Halves both sides (rounding up).</summary>
    public Image<TColor, TDepth> PyrDown()
    {
      var result = new Mat();
      Cv2.PyrDown(_mat, result);
      return new Image<TColor, TDepth>(result);
    }

    /// <summary>
    /// Slides the template over this image; each pixel of the result scores the template placed with its
    /// top-left corner there. The template must fit into the image.
    /// </summary>
    public Image<Gray, float> MatchTemplate(Image<TColor, TDepth> template, TM_TYPE method)
    {
      var result = new Mat();
      Cv2.MatchTemplate(_mat, template._mat, result, (TemplateMatchModes)method);
      return new Image<Gray, float>(result);
    }

    /// <summary>Smallest and largest value of each channel and where they are (the first place found).</summary>
    public void MinMax(out double[] minValues, out double[] maxValues, out Point[] minLocations, out Point[] maxLocations)
    {
      Mat[] channels = Cv2.Split(_mat);
      minValues = new double[channels.Length];
      maxValues = new double[channels.Length];
      minLocations = new Point[channels.Length];
      maxLocations = new Point[channels.Length];
      for (int i = 0; i < channels.Length; i++)
      {
        OpenCvSharp.Point minLoc, maxLoc;
        Cv2.MinMaxLoc(channels[i], out minValues[i], out maxValues[i], out minLoc, out maxLoc);
        minLocations[i] = new Point(minLoc.X, minLoc.Y);
        maxLocations[i] = new Point(maxLoc.X, maxLoc.Y);
        channels[i].Dispose();
      }
    }

    /// <summary>Writes the image to a file; the extension picks the format.</summary>
    public void Save(string fileName)
    {
      Cv2.ImWrite(fileName, _mat);
    }

    public void Dispose()
    {
      _mat.Dispose();
    }

    private static Scalar ToScalar(TColor color)
    {
      object value = color;
      if (value is Bgr)
      {
        var bgr = (Bgr)value;
        return new Scalar(bgr.Blue, bgr.Green, bgr.Red);
      }
      return new Scalar(((Gray)value).Intensity);
    }
  }
}
