/*
 * Declares a single read-only property that exposes an Emgu CV image with BGR byte pixels.
 */
using Emgu.CV;
using Emgu.CV.Structure;

namespace VideoEditor.Components.Markup.Components.Interop
{
    public interface IEmguImageSource
    {
        Image<Bgr, byte> EmguImage { get; }
    }
}
