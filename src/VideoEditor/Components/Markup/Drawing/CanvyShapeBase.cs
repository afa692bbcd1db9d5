using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace VideoEditor.Components.Markup.Drawing
{
    /// <summary>
    /// A shape on a Canvy. While its events are enabled and it is not locked, the left button
    /// drags it over the Canvy (or over the drawing area where editing outside it is allowed).
    /// </summary>
    public abstract class CanvyShapeBase : Shape
    {
        private List<CanvyPoint> _points = new List<CanvyPoint>();
        private Point _dragPoint;

        public event EventHandler<CanvyShapeEventArgs> ShapeMoved;

        public int ZIndex
        {
            get { return Panel.GetZIndex(this); }
            set { Panel.SetZIndex(this, value); }
        }

        /// <summary>
        /// A shape without events lets the mouse through to the Canvy under it.
        /// </summary>
        public bool EnableEvents
        {
            get { return IsHitTestVisible; }
            set { IsHitTestVisible = value; }
        }

        public bool IsLocked { get; set; }

        /// <summary>
        /// The handles of the shape.
        /// </summary>
        public virtual List<CanvyPoint> Points
        {
            get { return _points; }
            set { _points = value; }
        }

        public abstract Point[] Vertices { get; }

        public Rect BoundingRectangle
        {
            get { return Vertices.BoundingRectangle(); }
        }

        public Point Center
        {
            get
            {
                var rect = BoundingRectangle;
                return new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
            }
        }

        /// <summary>
        /// Puts the shape and its handles on the canvy; a shape already on it stays as it is.
        /// </summary>
        public virtual void AddToCanvy(Canvy canvy)
        {
            if (!canvy.Shapes.Contains(this))
            {
                canvy.Shapes.Add(this);
                canvy.Children.Add(this);
            }
            foreach (var point in Points)
                point.AddToCanvy(canvy);
        }

        public virtual void RemoveFromCanvy(Canvy canvy)
        {
            canvy.Shapes.Remove(this);
            canvy.Children.Remove(this);
            foreach (var point in Points)
                point.RemoveFromCanvy(canvy);
        }

        public virtual void Move(Point offset, bool raiseEvent = true)
        {
        }

        protected void RaiseShapeMoved()
        {
            var handler = ShapeMoved;
            if (handler != null)
                handler(this, new CanvyShapeEventArgs { Shape = this });
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            var canvy = Parent as Canvy;
            if (canvy == null || IsLocked)
                return;

            canvy.RaiseShapeSelected(this);
            _dragPoint = e.GetPosition(canvy);
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var canvy = Parent as Canvy;
            if (canvy == null || !IsMouseCaptured)
                return;

            var point = e.GetPosition(canvy);
            var area = canvy.AllowEditOutsideCanvy ? canvy.DrawingArea : canvy.BoundingRectangle;
            var rect = BoundingRectangle;
            var deltax = Math.Max(area.Left - rect.Left, Math.Min(area.Right - rect.Right, point.X - _dragPoint.X));
            var deltay = Math.Max(area.Top - rect.Top, Math.Min(area.Bottom - rect.Bottom, point.Y - _dragPoint.Y));
            if (Math.Abs(deltax) < 0.0001 && Math.Abs(deltay) < 0.0001)
                return;

            Move(new Point(deltax, deltay), true);
            _dragPoint = new Point(_dragPoint.X + deltax, _dragPoint.Y + deltay);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!IsMouseCaptured)
                return;
            ReleaseMouseCapture();
            e.Handled = true;
        }
    }
}
