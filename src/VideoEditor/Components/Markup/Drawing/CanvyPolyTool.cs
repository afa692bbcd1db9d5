/*
 * Builds a CanvyPoly from left clicks on the canvy. The first click creates the polygon and its
 * first handle, and later clicks add handles until the closing click. That click hands the polygon
 * over through Canvy.RaiseShapeCreated and leaves the tool ready for a new one. Until then the
 * polygon and its handles take no mouse input, and Abort takes an unfinished polygon off the
 * canvy.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace VideoEditor.Components.Markup.Drawing
{
    #region CanvyPolyTool
    /// <summary>
    /// Each left click adds a vertex; a click on the first vertex or a double click closes the
    /// polygon once it has three vertices.
    /// </summary>
    public sealed class CanvyPolyTool : CanvyToolBase
    {
        #region Private Fields

        /// <summary>
        /// The polygon being drawn, or null between polygons; IsProcessingShape reports exactly
        /// this.
        /// </summary>
        private CanvyPoly _poly;

        #endregion // Private Fields

        #region Constructor

        public CanvyPolyTool(Canvy canvy)
            : base(canvy)
        {
        }

        #endregion // Constructor

        #region Public Methods

        public override CanvyToolType ToolType
        {
            get { return CanvyToolType.Poly; }
        }

        public override bool IsProcessingShape
        {
            get { return _poly != null; }
        }

        public override void Abort()
        {
            base.Abort();

            if (_poly == null)
            {
                return;
            }

            // Removes the polygon together with every handle added so far.
            _poly.RemoveFromCanvy(Canvy);
            _poly = null;
        }

        #endregion // Public Methods

        #region Event Handling

        public override void HandleToolMouseDown(MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            var clickPoint = e.GetPosition(Canvy);
            // Clicks are clamped onto the canvy, e.g. on a canvy 640 wide x = -5 becomes 0 and x =
            // 700 becomes 640.
            clickPoint = new Point(Math.Max(0, Math.Min(Canvy.ActualWidth, clickPoint.X)),
                                   Math.Max(0, Math.Min(Canvy.ActualHeight, clickPoint.Y)));

            if (_poly == null)
            {
                OnBeginProcessingShape();

                // The polygon takes no clicks while it is drawn, so they reach this tool.
                _poly = new CanvyPoly
                {
                    IsCreating = true,
                    EnableEvents = false,
                    ZIndex = 1,
                    Fill = Canvy.Brushes.Fill1,
                    Stroke = Canvy.Brushes.Stroke
                };
                _poly.AddToCanvy(Canvy);
            }
            else if (_poly.Points.Count > 2 && (e.ClickCount > 1 || _poly.Points[0].HitTest(clickPoint) != null))
            {
                _poly.ClosePoly();
                _poly.IsCreating = false;
                // Only now do the polygon and its handles take the mouse, so it can be selected,
                // dragged and reshaped.
                _poly.EnableEvents = true;
                foreach (var point in _poly.Points)
                {
                    point.EnableEvents = true;
                }

                Canvy.RaiseShapeCreated(this, new CanvyShapeEventArgs { Shape = _poly });
                // Clearing the field lets the next click start a new polygon; the closing click
                // adds no vertex.
                _poly = null;
                return;
            }

            // Handles sit above the polygon's ZIndex 1 and are filled with its stroke brush.
            _poly.AddPoint(new CanvyPoint
            {
                Coordinates = clickPoint,
                EnableEvents = false,
                ZIndex = 2,
                Fill = _poly.Stroke,
                Stroke = _poly.Stroke
            }, true);
        }

        public override void HandleToolMouseUp(MouseButtonEventArgs e)
        {
        }

        public override void HandleToolMouseMove(MouseEventArgs e)
        {
        }

        #endregion // Event Handling
    }
    #endregion // CanvyPolyTool
}
