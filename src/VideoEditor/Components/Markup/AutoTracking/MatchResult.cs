/*
 * Holds the outcome of one image match, a correlation score and a location, together with two
 * images that it owns and disposes.
 */
using System;
using System.Windows;

using Emgu.CV;
using Emgu.CV.Structure;

namespace VideoEditor.Components.Markup.AutoTracking
{
    public sealed class MatchResult : IDisposable
    {
        public double Correlation { get; set; }
        
        public Point Location { get; set; }

        public Image<Bgr, byte> Img1 { get; set; }

        public Image<Bgr, byte> Img2 { get; set; }

        public void Dispose()
        {
            if (Img1 != null) Img1.Dispose();
            if (Img2 != null) Img2.Dispose();
        }

        public void Save(string fileName)
        {
            // Img1 must be set; the images are joined side by side into a temporary image that is
            // disposed once written.
            using (Image<Bgr, byte> resultImage = Img1.ConcateHorizontal(Img2))
            {
                resultImage.Save(fileName);
            }
        }

    }
}
