/*
 * Provides a canvas figure drawn from one PathGeometry created in the constructor; rendering and
 * the area value both read that same geometry object.
 */
using System.Windows;
using System.Windows.Media;

namespace VideoEditor.Components.Markup.Drawing
{
    public sealed class CanvyPolyEx : CanvyFigure
    {
        private readonly PathGeometry _geometry;

        public CanvyPolyEx()
        {
            _geometry = new PathGeometry();
        }

        protected override Geometry DefiningGeometry
        {
            get { return _geometry; }
        }

        public override double Area
        {
            // Computed on every read from the path's current figures, so an empty path gives zero.
            get { return _geometry.GetArea(); }
        }

        public override Point Coordinates
        {
            get; set;
        }

        public override Point[] Vertices
        {
            get { return null; }
        }

        public override void Move(Point offset)
        {
            
        }

        public override void UpdateGeometry()
        {
            
        }
    }
}
