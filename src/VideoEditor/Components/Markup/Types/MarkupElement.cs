using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace VideoEditor.Components.Markup.Types
{
    /// <summary>
    /// A data container that represents a single element within a <see cref="MarkupMap"/>.
    /// </summary>
    [Serializable]
    public sealed class MarkupElement : ICloneable, IDisposable
    {
        // NonSerialized indicates the field should not be serialized.
        [NonSerialized]
        private MarkupMap _markupMap;

        /// <summary>
        /// Constructs an instance of a <see cref="MarkupElement"/>, where all values are set to their default.
        /// </summary>
        public MarkupElement()
        {
            // Points must be initialized here - otherwise it's null.
            // Actually, it will throw a null reference exception when adding points.
            Points = new List<Point>();
        }

        /// <summary>
        /// Gets or sets the collection of points that define this element.
        /// </summary>
        public List<System.Windows.Point> Points
        {
            get;
            set;
        }

        public int ZIndex { get; set; }
        public int ID { get; set; }

        /// <summary>
        /// Gets the bounding rectangle for this element.
        /// </summary>
        public Rect BoundingRectangle
        {
            get
            {
                // Min and Max throw on an empty Points list, so this member, HitTest and Contains
                // need at least one point. For example, (1,2) and (5,8) give Rect(1,2,4,6).
                var left = Points.Min(p => p.X);
                var top = Points.Min(p => p.Y);
                var right = Points.Max(p => p.X);
                var bottom = Points.Max(p => p.Y);

                return new Rect(left, top, right - left, bottom - top);
            }
        }


        /// <summary>
        /// Gets or sets the parent <see cref="MarkupMap"/> that this element belongs to.
        /// </summary>
        public MarkupMap MarkupMap
        {
            get { return _markupMap; }
            set { _markupMap = value; }
        }

        /// <summary>
        /// Returns the approximate center of the element.
        /// </summary>
        public Point Center
        {
            get
            {
                // This is the mean of the vertices, not the area centroid. For example, (0,0),
                // (0,0) and (4,0) give (1.33,0).
                return new Point(Points.Average(p => p.X), Points.Average(p => p.Y));
            }
        }

        /// <summary>
        /// Copies the property values of the current <see cref="MarkupElement"/> to a new instance of a <see cref="MarkupElement"/> class instance.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            var markupElement = new MarkupElement();
            markupElement.ID = ID;
            markupElement.ZIndex = ZIndex;
            // The clone gets its own list, so point edits on either side stay separate. The parent
            // map is not carried over.
            markupElement.Points = new List<Point>(Points);
            return markupElement;
        }

        #region IDisposable Pattern

        public void Dispose()
        {
            this.Points = null;
        }

        ~MarkupElement()
        {
            this.Dispose();
        }

        #endregion

        // Scanline algorithm to test if point is in polygon.
        public MarkupElement HitTest(Point point)
        {
            // 1. Check bounding rectangle.
            if (!(point.X >= BoundingRectangle.Left && point.X <= BoundingRectangle.Right &&
                    point.Y >= BoundingRectangle.Top && point.Y <= BoundingRectangle.Bottom))
                return null;

            // 2. Scanline algorithm
            int n = this.Points.Count;
            double x = point.X;
            double y = point.Y;
            bool c = false;
            // j trails i and starts at the last point, so the closing edge is tested too. An odd
            // count of crossings to the right of x means inside. The first condition skips
            // horizontal edges, so the division never has a zero divisor.
            for (int i = 0, j = n - 1; i < n; j = i++)
            {
                var point2 = Points[i];
                var point3 = Points[j];
                if ((point2.Y > point.Y) != (point3.Y > point.Y) &&
                    (x < (point3.X - point2.X) * (y - point2.Y) / (point3.Y - point2.Y) + point2.X))
                    c = !c;
            }
            // Returns the element itself on a hit, so callers can use the result directly.
            return (!c) ? null : this;
        }

        public void AddPoint(System.Windows.Point point)
        {
            Points.Add(new System.Windows.Point(point.X, point.Y));
        }

        public void ClearPoints()
        {
            Points.Clear();
        }

        public void AddPoints(System.Windows.Point[] points)
        {
            foreach (var p in points)
                AddPoint(p);
        }

        public void RemovePoint(System.Windows.Point point)
        {
            // Removes only the first exactly equal point and does nothing if there is none.
            Points.Remove(point);
        }

        public void RemovePoints(System.Windows.Point[] points)
        {
            foreach (var p in points)
                RemovePoint(p);
        }

        /// <summary>
        /// Determines whether a given point is contained within our elements bounding rectangle.
        /// </summary>
        /// <param name="point">The point to test.</param>
        /// <returns>True if contained within this- false otherwise.</returns>
        public bool Contains(Point point)
        {
            // This tests only the bounding box, so points outside a concave shape but inside its
            // box still count.
            return BoundingRectangle.Contains(point);
        }

        /// <summary>
        /// Determine if these two elements are equal. 
        /// </summary>
        /// <param name="markupElement">The element to check against.</param>
        /// <returns>True if both elements have the same points, up to a common offset.</returns>
        public bool IsEqual(MarkupElement markupElement)
        {
            if (markupElement == null)
                return false;

            if (Points.Count != markupElement.Points.Count)
                return false;

            // Points are paired by index, so the same outline started at another vertex compares
            // unequal. For example, (0,0),(2,1) against (5,5),(7,6) gives a constant offset of
            // (-5,-5), which counts as equal.
            var n = Points.Count;

            var v1 = new double[n];
            var v2 = new double[n];
            for (var i = 0; i < n; i++)
            {
                v1[i] = Points[i].X - markupElement.Points[i].X;
                v2[i] = Points[i].Y - markupElement.Points[i].Y;
            }

            var epsilon = 0.0001;
            bool v1_same = true;
            bool v2_same = true;
            for (var i = 1; i < n; i++)
            {
                v1_same &= Math.Abs(v1[0] - v1[i]) < epsilon;
                v2_same &= Math.Abs(v2[0] - v2[i]) < epsilon;
            }

            if (v1_same && v2_same)
            {
                return true;
            }

            return false;
        }

        public bool Equals(MarkupElement other)
        {
            if (object.ReferenceEquals(null, other))
                return false;

            if (object.ReferenceEquals(this, other))
                return true;

            // Points is compared by list reference, so a clone never equals its source here.
            return object.Equals(other._markupMap, this._markupMap) && object.Equals(other.Points, this.Points) && other.ZIndex == ZIndex && other.ID == ID;
        }
    }
}
