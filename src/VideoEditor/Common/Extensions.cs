using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Common
{
    /// <summary>
    /// Converts values to the text the AVSX file holds and back. Numbers use the invariant
    /// culture, so a file reads the same on every system.
    /// </summary>
    public static class Extensions
    {
        #region To AVSX

        public static string ToAvsx(this double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        public static string ToAvsx(this bool value)
        {
            return value ? "true" : "false";
        }

        /// <summary>
        /// Gives "#AARRGGBB", which ColorConverter reads back.
        /// </summary>
        public static string ToAvsx(this Color value)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", value.A, value.R, value.G, value.B);
        }

        /// <summary>
        /// Enums are stored by member name, the form Enum.TryParse reads back.
        /// </summary>
        public static string ToAvsx(this Enum value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Link targets are stored as the HTML target names the reader maps back.
        /// </summary>
        public static string ToAvsx(this ActiveContentLinkTarget value)
        {
            switch (value)
            {
                case ActiveContentLinkTarget.Self:
                    return "_self";
                case ActiveContentLinkTarget.None:
                    return "_none";
                default:
                    return "_blank";
            }
        }

        /// <summary>
        /// Points are stored as "x,y x,y ...".
        /// </summary>
        public static string ToAvsx(this IEnumerable<Point> points)
        {
            return string.Join(" ", points.Select(p => p.X.ToAvsx() + "," + p.Y.ToAvsx()).ToArray());
        }

        #endregion

        #region From AVSX

        public static double FromAvsxToDouble(string value)
        {
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static List<Point> FromAvsxToPoints(string value)
        {
            var points = new List<Point>();
            foreach (var pair in value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var xy = pair.Split(',');
                points.Add(new Point(FromAvsxToDouble(xy[0]), FromAvsxToDouble(xy[1])));
            }
            return points;
        }

        #endregion
    }
}
