// Stand-in for Emgu CV's enums (Emgu.CV.CvEnum): the members the code names, with OpenCV's own values.
namespace Emgu.CV.CvEnum
{
  /// <summary>Interpolation used when an image is resized.</summary>
  public enum INTER
  {
    CV_INTER_LINEAR = 1
  }

  /// <summary>Properties of a video capture.</summary>
  public enum CAP_PROP
  {
    CV_CAP_PROP_POS_MSEC = 0,
    CV_CAP_PROP_POS_FRAMES = 1
  }

  /// <summary>Template matching methods.</summary>
  public enum TM_TYPE
  {
    CV_TM_CCOEFF_NORMED = 5
  }
}
