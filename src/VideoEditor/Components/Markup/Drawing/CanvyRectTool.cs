/*
 * Lets the user draw a rectangle on a Canvy surface by pressing the left button, dragging and
 * releasing. Mouse-down clamps the press point into the canvas, adds a rectangle of up to the
 * default size there and may capture the mouse. Mouse-move drags the bottom-right corner. Mouse-up
 * fixes the corner, raises ShapeCreated and lets go of the shape. The _rect field is the state
 * these handlers share: it is non-null only between press and release, IsProcessingShape reports
 * it, and Abort removes it.
 */
using System.Windows;
using System.Windows.Input;

namespace VideoEditor.Components.Markup.Drawing
{
    #region CanvyRectTool
    public sealed class CanvyRectTool : CanvyToolBase
    {
        #region Private Fields

        /// <summary>
        /// Whether the press captured the mouse, so the release frees only a capture this tool
        /// took.
        /// </summary>
        private bool _mouseIsCaptured;

        /// <summary>
        /// Press position after it is clamped into the canvas bounds.
        /// </summary>
        private Point _point0;
        /// <summary>
        /// Shape being drawn; null when no drag is in progress.
        /// </summary>
        private CanvyRectangle _rect;

        /// <summary>
        /// Starting width and height of a new rectangle, made smaller when the press is near the
        /// right or bottom edge.
        /// </summary>
        public readonly double DefaultRectangleSize = 30;

        #endregion // Private Fields

        #region Constructor

        public CanvyRectTool(Canvy canvy)
            : base(canvy)
        {

        }

        #endregion // Constructor

        #region Public Methods

        public override CanvyToolType ToolType
        {
            get { return CanvyToolType.Rect; }
        }

        public override bool IsProcessingShape
        {
            get { return _rect != null; }
        }

        /// <summary>
        /// Removes a half-drawn rectangle from the canvas and forgets it; when no drag is under
        /// way, only the base abort runs.
        /// </summary>
        public override void Abort()
        {
            base.Abort();

            if (_rect == null)
            {
                return;
            }

            _rect.RemoveFromCanvy(Canvy);
            _rect = null;
        }
        
        /// <summary>
        /// Adds a ready-made rectangle directly, without the mouse handlers and without raising
        /// ShapeCreated.
        /// </summary>
        public void CreateRectangle(CanvyRectangle rectangle)
        {
            rectangle.AddToCanvy(Canvy);
        }

        #endregion // Public Methods

        #region Event Handling

        public override void HandleToolMouseDown(MouseButtonEventArgs e)
        {
            // A non-left button starts nothing, so _rect stays null and the later move and up
            // handlers return early.
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            _mouseIsCaptured = Canvy.CaptureMouse();

            OnBeginProcessingShape();

            _point0 = e.GetPosition(Canvy);

            // Clamps the press into [0, ActualWidth] × [0, ActualHeight] so the shape never starts
            // outside the canvas.
            if (_point0.X < 0)
            {
                _point0.X = 0;
            }
            if (_point0.Y < 0)
            {
                _point0.Y = 0;
            }
            if (_point0.X > Canvy.ActualWidth)
            {
                _point0.X = Canvy.ActualWidth;
            }
            if (_point0.Y > Canvy.ActualHeight)
            {
                _point0.Y = Canvy.ActualHeight;
            }

            var rectangleWidth = DefaultRectangleSize;

            // Shrinks the default size so the rectangle stops at the edge: with ActualWidth 500
            // and a press at X 485, the width becomes 15 instead of 30.
            if (_point0.X + rectangleWidth > Canvy.ActualWidth)
            {
                rectangleWidth = Canvy.ActualWidth - _point0.X;
            }

            var rectangleHeight = DefaultRectangleSize;

            if (_point0.Y + rectangleHeight > Canvy.ActualHeight)
            {
                rectangleHeight = Canvy.ActualHeight - _point0.Y;
            }

            _rect = new CanvyRectangle
            {
                Coordinates = _point0,
                IsCreating = true,
                ZIndex = 1,
                RWidth = rectangleWidth,
                RHeight = rectangleHeight,
                Fill = Canvy.Brushes.Fill1,
                Stroke = Canvy.Brushes.Stroke
            };

            // Colours the rectangle's handle points with its stroke brush.
            foreach( var point in _rect.Points)
            {
                point.Fill = _rect.Stroke;
            }

            _rect.AddToCanvy(Canvy);
        }

        public override void HandleToolMouseUp(MouseButtonEventArgs e)
        {
            var mouseLoc = e.GetPosition(Canvy);

            // A release with no left press before it has nothing to finish.
            if (_rect == null)
            {
                return;
            }

            // Same clamping as on press, so the final corner stays inside the canvas.
            if (mouseLoc.X < 0)
            {
                mouseLoc.X = 0;
            }
            if (mouseLoc.Y < 0)
            {
                mouseLoc.Y = 0;
            }
            if (mouseLoc.X > Canvy.ActualWidth)
            {
                mouseLoc.X = Canvy.ActualWidth;
            }
            if (mouseLoc.Y > Canvy.ActualHeight)
            {
                mouseLoc.Y = Canvy.ActualHeight;
            }

            // A release exactly on the top-left point keeps the starting size instead of
            // collapsing the rectangle to nothing.
            if (_rect.TopLeft != mouseLoc)
            {
                _rect.BottomRight = mouseLoc;
            }

            _rect.IsCreating = false;
            // Handlers receive the shape with IsCreating already false; _rect is cleared
            // afterwards, so IsProcessingShape turns false.
            Canvy.RaiseShapeCreated(this, new CanvyShapeEventArgs { Shape = _rect });
            _rect = null;

            Canvy.StitchMouseToCanvyBordersWhileCreatingShape = false;

            // Releases the capture only if mouse-down obtained it.
            if (_mouseIsCaptured)
            {
                Canvy.ReleaseMouseCapture();
            }
        }

        public override void HandleToolMouseMove(MouseEventArgs e)
        {
            var mouseLoc = e.GetPosition(Canvy);

            // Set on every move, even with no shape in progress; the release clears it again.
            Canvy.StitchMouseToCanvyBordersWhileCreatingShape = true;

            if (_rect == null)
            {
                return;
            }

            if (mouseLoc.X < 0)
            {
                mouseLoc.X = 0;
            }
            if (mouseLoc.Y < 0)
            {
                mouseLoc.Y = 0;
            }
            if (mouseLoc.X > Canvy.ActualWidth)
            {
                mouseLoc.X = Canvy.ActualWidth;
            }
            if (mouseLoc.Y > Canvy.ActualHeight)
            {
                mouseLoc.Y = Canvy.ActualHeight;
            }

            // Same guard as on release: the corner follows the pointer unless the pointer sits on
            // the top-left point.
            if (_rect.TopLeft != mouseLoc)
            {
                _rect.BottomRight = mouseLoc;
            }
        }

        #endregion // Event Handling
    }
    #endregion // CanvyRectTool
}
