/*
 * Extension helpers for auto tracking. They give population statistics over arrays (mean, standard
 * deviation, median), distances and bounds of WPF points, conversions between System.Drawing and
 * WPF types, and Emgu CV image work: center of mass via image moments, template matching, and sets
 * of templates at different sizes from image pyramids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Emgu.CV;
using Emgu.CV.Structure;
using System.Windows;
using System.Drawing;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace VideoEditor.Components.Markup.AutoTracking
{
    public static class Calc
    {
        public static double Stdev(this double[] array)
        {
            var avg = Avg(array);
            double sum = array.Sum(p => Math.Pow(p - avg, 2));
            // Divides by the count, not count minus one, so this is the population deviation. For
            // example, [1, 3] has a mean of 2, a sum of squares of 2, and sqrt(2/2) = 1. An empty
            // array gives NaN.
            return Math.Sqrt(sum / array.Length);
        }

        public static double Stdev(this double[] array, out double arrayAvg)
        {
            var avg = Avg(array);
            arrayAvg = avg;
            double sum = array.Sum(p => Math.Pow(p - avg, 2));
            return Math.Sqrt(sum / array.Length);
        }

        public static double Abs(this double value)
        {
            return Math.Abs(value);
        }

        public static float Abs(this float value)
        {
            return Math.Abs(value);
        }

        public static float Avg(this float[] array)
        {
            // The sum is a float, so an empty array gives 0/0 = NaN instead of throwing.
            return array.Sum() / array.Length;
        }

        public static float Stdev(this float[] array)
        {
            var avg = Avg(array);
            // Squared deviations are summed in double and only the root is cast back to float.
            double sum = array.Sum(p => Math.Pow(p - avg, 2));
            return (float)Math.Sqrt(sum / array.Length);
        }

        public static float Stdev(this float[] array, out float arrayAvg)
        {
            var avg = Avg(array);
            arrayAvg = avg;
            double sum = array.Sum(p => Math.Pow(p - avg, 2));
            return (float)Math.Sqrt(sum / array.Length);
        }

        public static double Avg(this double[] array)
        {
            // An empty array gives NaN, since 0.0/0 is NaN in double division.
            return array.Sum() / array.Length;
        }

        public static double Median(this double[] array)
        {
            // The values are copied so that sorting leaves the caller's array unchanged. An empty
            // array reaches index -1 below and throws.
            var list = new List<double>(array);
            list.Sort();

            double result;

            if ((list.Count%2) == 0)
            {
                // With an even count, the two middle values are averaged. For example, [4, 1, 3,
                // 2] sorts to 1, 2, 3, 4, which gives (2 + 3) / 2 = 2.5.
                result = (list[(list.Count/2) - 1] + list[list.Count/2])/2;
            }
            else
            {
                result = (list[(list.Count/2)]);
            }

            return result;
        }

        public static double EuclideanDistance(this Point p1, Point p2)
        {
            return Math.Sqrt(Math.Pow(p2.X - p1.X, 2) + Math.Pow(p2.Y - p1.Y, 2));
        }

        public static double Sinc(this double value)
        {
            // Normalized sinc. Zero is handled on its own to avoid 0/0; its limit is 1. For
            // example, Sinc(0.5) = sin(π/2)/(π/2) ≈ 0.637.
            if (value == 0)
            {
                return 1;
            }

            return Math.Sin(Math.PI*value)/(Math.PI*value);
        }

        public static Point CenterMass(this IEnumerable<Point> points, Size size)
        {
            // Each point is drawn as a white circle of radius 1 on a black image of the given
            // size, truncated to whole pixels. Points outside the image are clipped and add
            // nothing.
            using (var image = new Image<Gray, byte>(new System.Drawing.Size((int)size.Width, (int)size.Height)))
            {
                foreach (Point point in points)
                {
                    image.Draw(new CircleF(new PointF((float)point.X, (float)point.Y), 1), new Gray(255), 1);
                }

                // Binary moments count every non-zero pixel as 1, so the gravity center is the
                // mean position of all lit pixels.
                var moments = image.GetMoments(true);
                var gravityCenter = moments.GravityCenter;

                return new Point((float)gravityCenter.x, (float)gravityCenter.y);
            }
        }

        /// <summary>
        /// An empty array throws from Min. A single point gives a rectangle of zero size. For
        /// example, (1,5) and (4,2) give x 1, y 2, width 3, height 3.
        /// </summary>
        public static Rect BoundingRectangle(this Point[] points)
        {
            double minX = points.Min(p => p.X);
            double minY = points.Min(p => p.Y);
            double maxX = points.Max(p => p.X);
            double maxY = points.Max(p => p.Y);

            double width = maxX - minX;
            double height = maxY - minY;

            return new Rect(minX, minY, width, height);
        }

        public static Size ToSizeDouble(this System.Drawing.Size size)
        {
            return new Size(size.Width, size.Height);
        }

         public static System.Drawing.Rectangle ToRectangleInteger(this Rect rect)
        {
            // The casts truncate toward zero, so 2.7 becomes 2 and -1.5 becomes -1.
            return new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
        }

        public static Point ToPointDouble(this System.Drawing.Point point)
        {
            return new Point(point.X, point.Y);
        }

        public static Point ToPointDouble(this System.Drawing.PointF point)
        {
            return new Point(point.X, point.Y);
        }

        public static Point[] ToPointDouble(this System.Drawing.Point[] points)
        {
            return points.Select(p => ToPointDouble(p)).ToArray();
        }

        public static Point[] ToPointDouble(this System.Drawing.PointF[] points)
        {
            return points.Select(p => ToPointDouble(p)).ToArray();
        }

        /// <summary>
        /// Finds the template in the image by the normalised correlation coefficient: Correlation is
        /// the best score (1 for a perfect match), Location the top-left corner of the best place.
        /// A template that does not fit into the image is first scaled to the image's size, so two
        /// images of different sizes are compared as a whole. A template of one colour correlates
        /// with nothing (0; OpenCV itself would give 1).
        /// </summary>
        public static MatchResult Correlation(Image<Bgr, byte> image, Image<Bgr, byte> template)
        {
            Image<Bgr, byte> scaled = template.Width > image.Width || template.Height > image.Height
                ? template.Resize(image.Width, image.Height, Emgu.CV.CvEnum.INTER.CV_INTER_LINEAR)
                : template;

            using (Image<Gray, float> match = image.MatchTemplate(scaled, Emgu.CV.CvEnum.TM_TYPE.CV_TM_CCOEFF_NORMED))
            {
                double[] minValues, maxValues, minColours, maxColours;
                System.Drawing.Point[] minLocations, maxLocations, minPlaces, maxPlaces;
                // The match result has one channel, so index 0 below holds its best score and
                // place.
                match.MinMax(out minValues, out maxValues, out minLocations, out maxLocations);
                scaled.MinMax(out minColours, out maxColours, out minPlaces, out maxPlaces);
                bool plain = minColours.SequenceEqual(maxColours);

                // Only the resized copy is disposed. The caller's template is still returned in
                // Img2.
                if (scaled != template) scaled.Dispose();

                return new MatchResult
                {
                    Correlation = plain ? 0 : maxValues[0],
                    Location = ToPointDouble(maxLocations[0]),
                    Img1 = image,
                    Img2 = template
                };
            }
        }

        /// <summary>
        /// Returns the input plus pyramid copies. Going up doubles each side while the longer side
        /// stays below maxSize; going down roughly halves each side while the shorter side stays at
        /// least minSize. The input is always included, even outside that range. For example,
        /// 100x60 with min 20 and max 500 gives 50x30, 100x60, 200x120 and 400x240: 800x480 and
        /// 25x15 are dropped and disposed. The list holds the caller's own image, so disposing
        /// every element disposes it too.
        /// </summary>
        public static List<Image<Bgr, byte>> GetTemplates(this Image<Bgr, byte> image, int minSize, int maxSize)
        {
            var list = new List<Image<Bgr, byte>>() { image };
            var img = image;

            while (true)
            {
                img = img.PyrUp();

                if (Math.Max(img.Width, img.Height) >= maxSize)
                {
                    img.Dispose();
                    break;
                }

                list.Add(img);
            }

            img = image;

            while (true)
            {
                img = img.PyrDown();

                if (Math.Min(img.Width, img.Height) < minSize)
                {
                    img.Dispose();
                    break;
                }

                list.Add(img);
            }
            
            // Landscape inputs are sorted by width and all others by height, from smallest to
            // largest.
            return image.Width > image.Height ? list.OrderBy(p => p.Width).ToList() : list.OrderBy(p => p.Height).ToList() ;
        }
    }
}
