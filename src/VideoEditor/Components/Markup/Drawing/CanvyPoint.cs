using System.Windows;
using System.Windows.Media;

namespace VideoEditor.Components.Markup.Drawing
{
    /// <summary>
    /// A square handle of Canvy.DefaultVertexSize around its coordinates. Every change of the
    /// coordinates raises ShapeMoved, which the figure owning the handle follows.
    /// </summary>
    public sealed class CanvyPoint : CanvyShapeBase
    {
        private readonly RectangleGeometry _geometry = new RectangleGeometry();
        private Point _coordinates;

        public CanvyPoint()
        {
            _geometry.Rect = Handle;
        }

        public Point Coordinates
        {
            get { return _coordinates; }
            set
            {
                if (_coordinates == value)
                    return;
                _coordinates = value;
                _geometry.Rect = Handle;
                InvalidateMeasure();
                InvalidateVisual();
                RaiseShapeMoved();
            }
        }

        protected override Geometry DefiningGeometry
        {
            get { return _geometry; }
        }

        public override Point[] Vertices
        {
            get { return new[] { _coordinates }; }
        }

        private Rect Handle
        {
            get
            {
                return new Rect(_coordinates.X - Canvy.DefaultVertexSize / 2, _coordinates.Y - Canvy.DefaultVertexSize / 2,
                                Canvy.DefaultVertexSize, Canvy.DefaultVertexSize);
            }
        }

        /// <summary>
        /// This handle when the point lies on it, otherwise null.
        /// </summary>
        public CanvyPoint HitTest(Point point)
        {
            return Handle.Contains(point) ? this : null;
        }

        public override void Move(Point offset, bool raiseEvent = true)
        {
            Coordinates = new Point(_coordinates.X + offset.X, _coordinates.Y + offset.Y);
        }
    }
}
