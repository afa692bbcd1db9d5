// Stand-in for Emgu CV's structures (Emgu.CV.Structure): colours, the circle and the image moments the code uses.
using System.Drawing;

namespace Emgu.CV.Structure
{
  /// <summary>A colour in blue, green, red order (three channels).</summary>
  public struct Bgr
  {
    internal readonly double Blue;
    internal readonly double Green;
    internal readonly double Red;

    public Bgr(double blue, double green, double red)
    {
      Blue = blue;
      Green = green;
      Red = red;
    }
  }

  /// <summary>A gray level (one channel).</summary>
  public struct Gray
  {
    internal readonly double Intensity;

    public Gray(double intensity)
    {
      Intensity = intensity;
    }
  }

  public struct CircleF
  {
    private readonly PointF _center;
    private readonly float _radius;

    public CircleF(PointF center, float radius)
    {
      _center = center;
      _radius = radius;
    }

    public PointF Center
    {
      get { return _center; }
    }

    public float Radius
    {
      get { return _radius; }
    }
  }

  public struct MCvPoint2D64f
  {
    public double x;
    public double y;

    public MCvPoint2D64f(double x, double y)
    {
      this.x = x;
      this.y = y;
    }
  }

  /// <summary>Spatial moments of an image.</summary>
  public struct MCvMoments
  {
    public double m00;
    public double m10;
    public double m01;

    /// <summary>The centre of gravity, m10/m00 and m01/m00 (NaN for an empty image).</summary>
    public MCvPoint2D64f GravityCenter
    {
      get { return new MCvPoint2D64f(m10 / m00, m01 / m00); }
    }
  }
}
