/*
 * Draws a polygon through the positions of its CanvyPoint handles and rebuilds one path figure
 * from them whenever a handle moves, unless IsCreating is set. The polygon tool adds the handles
 * one by one and ends with ClosePoly.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace VideoEditor.Components.Markup.Drawing
{
    /// <summary>
    /// Polygon through its handles, open until ClosePoly.
    /// </summary>
    public sealed class CanvyPoly : CanvyFigure
    {
        private readonly PathGeometry _geometry = new PathGeometry();
        private bool _isClosed;

        protected override Geometry DefiningGeometry
        {
            get { return _geometry; }
        }

        public override double Area
        {
            get { return _geometry.GetArea(); }
        }

        /// <summary>
        /// The top-left corner of the bounding rectangle; setting it moves the polygon.
        /// </summary>
        public override Point Coordinates
        {
            get { return BoundingRectangle.Location; }
            set
            {
                var location = BoundingRectangle.Location;
                // Shifts every handle by the difference, e.g. a top-left of (10,20) set to (15,20)
                // moves all handles by (5,0) and raises ShapeMoved once.
                Move(new Point(value.X - location.X, value.Y - location.Y), true);
            }
        }

        public override Point[] Vertices
        {
            get { return Points.Select(p => p.Coordinates).ToArray(); }
        }

        /// <summary>
        /// Adds a vertex; the geometry is rebuilt at once only when updateGeometry is set.
        /// </summary>
        public void AddPoint(CanvyPoint point, bool updateGeometry)
        {
            Points.Add(point);
            // Each later move of this handle rebuilds the outline and raises ShapeResized through
            // PointMoved.
            point.ShapeMoved += PointMoved;
            // A handle added after the polygon is on a canvy must be placed there itself; before
            // that, AddToCanvy places all handles.
            var canvy = Parent as Canvy;
            if (canvy != null)
                point.AddToCanvy(canvy);
            if (updateGeometry)
                UpdateGeometry();
        }

        public void ClosePoly()
        {
            _isClosed = true;
            UpdateGeometry();
        }

        public override void UpdateGeometry()
        {
            // Rebuilt from scratch each time: with no vertices the geometry stays empty, with one
            // it is only a start point, and IsClosed adds the edge from the last vertex back to
            // the first.
            _geometry.Clear();
            if (Points.Count > 0)
            {
                var figure = new PathFigure { StartPoint = Points[0].Coordinates, IsClosed = _isClosed };
                figure.Segments.Add(new PolyLineSegment(Points.Skip(1).Select(p => p.Coordinates), true));
                _geometry.Figures.Add(figure);
            }
            UpdateContentLayout();
        }

        private void PointMoved(object sender, CanvyShapeEventArgs e)
        {
            // While creating, and during CanvyFigure.Move, which sets IsCreating for the whole
            // shift, single handle moves neither redraw nor count as a resize.
            if (IsCreating)
                return;
            UpdateGeometry();
            OnShapeResized();
        }
    }
}
