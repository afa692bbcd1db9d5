using System;
using System.Windows;
using System.Windows.Controls;

namespace VideoEditor.Components.Markup.Drawing
{
    /// <summary>
    /// A figure of a Canvy with handles: moving the figure raises ShapeMoved, moving a handle
    /// raises ShapeResized. While IsCreating is set, handle moves do not change the figure.
    /// </summary>
    public abstract class CanvyFigure : CanvyShapeBase
    {
        private UIElement _content;

        protected CanvyFigure()
        {
            IsAutoFixing = true;
        }

        public event EventHandler<CanvyShapeEventArgs> ShapeResized;

        public abstract double Area { get; }

        public abstract Point Coordinates { get; set; }

        public bool IsCreating { get; set; }

        /// <summary>
        /// Whether the figure keeps its minimal size.
        /// </summary>
        public bool IsAutoFixing { get; private set; }

        public abstract void UpdateGeometry();

        public virtual void Move(Point offset)
        {
            Move(offset, true);
        }

        /// <summary>
        /// Moves every handle by the offset; the handles do not resize the figure meanwhile.
        /// </summary>
        public override void Move(Point offset, bool raiseEvent = true)
        {
            var isCreating = IsCreating;
            IsCreating = true;
            foreach (var point in Points)
                point.Coordinates = new Point(point.Coordinates.X + offset.X, point.Coordinates.Y + offset.Y);
            IsCreating = isCreating;
            UpdateGeometry();
            if (raiseEvent)
                RaiseShapeMoved();
        }

        /// <summary>
        /// Shows the content (an image) over the figure's area.
        /// </summary>
        public void SetContent(UIElement content)
        {
            _content = content;
            UpdateContentLayout();
        }

        /// <summary>
        /// Brings the figure up to date on the canvy, putting it there if it is not.
        /// </summary>
        public void UpdateShape(Canvy canvy)
        {
            UpdateGeometry();
            AddToCanvy(canvy);
        }

        public override void AddToCanvy(Canvy canvy)
        {
            if (_content != null && !canvy.Children.Contains(_content))
                canvy.Children.Add(_content);
            base.AddToCanvy(canvy);
        }

        public override void RemoveFromCanvy(Canvy canvy)
        {
            if (_content != null)
                canvy.Children.Remove(_content);
            base.RemoveFromCanvy(canvy);
        }

        protected void OnShapeResized()
        {
            var handler = ShapeResized;
            if (handler != null)
                handler(this, new CanvyShapeEventArgs { Shape = this });
        }

        /// <summary>
        /// Redraws the figure after its geometry changed and lays its content over it.
        /// </summary>
        protected void UpdateContentLayout()
        {
            InvalidateMeasure();
            InvalidateVisual();
            if (_content == null)
                return;

            var rect = BoundingRectangle;
            Canvas.SetLeft(_content, rect.X);
            Canvas.SetTop(_content, rect.Y);
            Panel.SetZIndex(_content, ZIndex);
            var element = _content as FrameworkElement;
            if (element != null)
            {
                element.Width = rect.Width;
                element.Height = rect.Height;
            }
        }
    }
}
