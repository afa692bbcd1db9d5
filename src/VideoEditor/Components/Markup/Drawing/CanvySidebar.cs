/*
 * Draws a rectangle filling one side of an area of MaxSize, reaching from that border to its
 * single handle. Moving the handle clamps it into the area and pins it to the middle of the inner
 * edge, then rebuilds the rectangle and raises ShapeResized unless IsCreating is set. Changing
 * Layout or MaxSize rebuilds the rectangle from where the handle is.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace VideoEditor.Components.Markup.Drawing
{
    /// <summary>
    /// A sidebar along one side (Layout) of an area of MaxSize. Its one handle, at Coordinates,
    /// is the sidebar's inner edge and moves only across the side.
    /// </summary>
    public sealed class CanvySidebar : CanvyFigure
    {
        private readonly RectangleGeometry _geometry = new RectangleGeometry();
        private readonly CanvyPoint _edge;
        private CanvyLayout _layout;
        private Size _maxSize;

        public CanvySidebar()
        {
            // The handle sits above the sidebar and is its only entry in Points, so Move shifts it
            // and the base class puts it on the canvy.
            _edge = new CanvyPoint { ZIndex = 2 };
            _edge.ShapeMoved += EdgeMoved;
            Points.Add(_edge);
        }

        public CanvyLayout Layout
        {
            get { return _layout; }
            set
            {
                _layout = value;
                UpdateGeometry();
            }
        }

        public Size MaxSize
        {
            get { return _maxSize; }
            set
            {
                _maxSize = value;
                UpdateGeometry();
            }
        }

        public override Point Coordinates
        {
            get { return _edge.Coordinates; }
            // Setting moves the handle, which passes through EdgeMoved and its clamping.
            set { _edge.Coordinates = value; }
        }

        public override double Area
        {
            get { return _geometry.Rect.Width * _geometry.Rect.Height; }
        }

        protected override Geometry DefiningGeometry
        {
            get { return _geometry; }
        }

        public override Point[] Vertices
        {
            get
            {
                var rect = _geometry.Rect;
                return new[] { rect.TopLeft, rect.TopRight, rect.BottomRight, rect.BottomLeft };
            }
        }

        public override void UpdateGeometry()
        {
            var edge = _edge.Coordinates;
            // Left and Top span from 0 to the handle; Right and Bottom span from the handle to
            // MaxSize. E.g. MaxSize 400x300 with the handle at (120,150) gives (0,0,120,300) for
            // Left and (120,0,280,300) for Right. Any other layout value leaves the rectangle as
            // it was.
            switch (_layout)
            {
                case CanvyLayout.Left:
                    _geometry.Rect = new Rect(0, 0, edge.X, _maxSize.Height);
                    break;
                case CanvyLayout.Top:
                    _geometry.Rect = new Rect(0, 0, _maxSize.Width, edge.Y);
                    break;
                case CanvyLayout.Right:
                    // Math.Max keeps the width from going negative when the handle lies beyond
                    // MaxSize.
                    _geometry.Rect = new Rect(edge.X, 0, Math.Max(0, _maxSize.Width - edge.X), _maxSize.Height);
                    break;
                case CanvyLayout.Bottom:
                    _geometry.Rect = new Rect(0, edge.Y, _maxSize.Width, Math.Max(0, _maxSize.Height - edge.Y));
                    break;
            }
            UpdateContentLayout();
        }

        /// <summary>
        /// Keeps the handle in the middle of the inner edge and inside the area.
        /// </summary>
        private void EdgeMoved(object sender, CanvyShapeEventArgs e)
        {
            var edge = _edge.Coordinates;
            var x = Math.Max(0, Math.Min(_maxSize.Width, edge.X));
            var y = Math.Max(0, Math.Min(_maxSize.Height, edge.Y));
            // E.g. Left layout, MaxSize 400x300, handle dragged to (450,80) becomes (400,150).
            // Setting it raises ShapeMoved, which runs this handler again; that pass sets the same
            // point, which raises nothing, so the correction stops there.
            if (_layout == CanvyLayout.Left || _layout == CanvyLayout.Right)
                _edge.Coordinates = new Point(x, _maxSize.Height / 2);
            else
                _edge.Coordinates = new Point(_maxSize.Width / 2, y);

            // During creation and during CanvyFigure.Move only the handle is corrected.
            if (IsCreating)
                return;
            UpdateGeometry();
            OnShapeResized();
        }
    }
}
