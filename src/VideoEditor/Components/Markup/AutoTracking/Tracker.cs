/*
 * Keeps the tracking data passed to the constructor and provides helpers that turn WPF points into
 * single-precision drawing points and test whether a point is missing from a list.
 */
namespace VideoEditor.Components.Markup.AutoTracking
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Emgu.CV;

    public sealed class Tracker
    {
        private readonly TrackingData _data;

        public Tracker(TrackingData trackingData)
        {
            this._data = trackingData;
        }

        private static System.Drawing.PointF ToDrawingPoint(Point p)
        {
            // Each double coordinate is narrowed to float, so precision beyond about seven
            // significant digits is lost.
            return new System.Drawing.PointF((float) p.X, (float) p.Y);
        }

        private sealed class KnownPointsFilter
        {
            public List<Point> Points;

            public bool IsNew(Point p)
            {
                // Contains uses exact Point equality, so (1, 2) and (1.0000001, 2) count as
                // different points.
                return !this.Points.Contains(p);
            }
        }
    }
}
