/*
 * Hosts the markup shapes on a WPF canvas and sends every mouse event on it first to the tool that
 * ToolType picks, then to the Canvy mouse events. Shapes go onto it through CreateShape, which
 * hooks their move and resize events so that listeners hear them with the canvy as sender. The
 * rectangle and polygon tools are made once with the canvy and kept; switching ToolType aborts
 * whatever the old tool had begun. Tools report a finished shape through RaiseShapeCreated, and
 * shapes report a click through RaiseShapeSelected.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VideoEditor.Components.Markup.Drawing
{
    /// <summary>
    /// The drawing surface of the markup: holds the shapes, passes the mouse to the active tool
    /// and tells about shapes created, selected, moved and resized.
    /// </summary>
    public sealed class Canvy : Canvas
    {
        /// <summary>
        /// Side length of the square vertex handles; CanvyPoint centres its handle on its
        /// coordinates, so a click within half of it (4 units) on each axis hits the handle.
        /// </summary>
        public static readonly double DefaultVertexSize = 8;

        /// <summary>
        /// Every shape on the canvy; CanvyShapeBase.AddToCanvy checks it so that a shape is not
        /// added twice.
        /// </summary>
        private readonly List<CanvyShapeBase> _shapes = new List<CanvyShapeBase>();
        private readonly CanvyRectTool _rectTool;
        private readonly CanvyPolyTool _polyTool;
        private CanvyToolType _toolType;

        public Canvy()
        {
            // A background lets the empty surface take the mouse.
            Background = System.Windows.Media.Brushes.Transparent;
            Brushes = new CanvyBrushes();
            _rectTool = new CanvyRectTool(this);
            _polyTool = new CanvyPolyTool(this);

            // Shapes handle the clicks on them; the canvy still hears of every click.
            AddHandler(MouseDownEvent, new MouseButtonEventHandler(HandleMouseDown), true);
            AddHandler(MouseUpEvent, new MouseButtonEventHandler(HandleMouseUp), true);
            AddHandler(MouseMoveEvent, new MouseEventHandler(HandleMouseMove), true);
        }

        public event EventHandler<CanvyShapeEventArgs> ShapeCreated;
        public event EventHandler<CanvyShapeEventArgs> ShapeSelected;
        public event EventHandler<CanvyShapeEventArgs> ShapeMoved;
        public event EventHandler<CanvyShapeEventArgs> ShapeResized;
        public event MouseButtonEventHandler CanvyMouseDown;
        public event MouseButtonEventHandler CanvyMouseUp;
        public event MouseEventHandler CanvyMouseMove;

        public CanvyBrushes Brushes { get; private set; }

        /// <summary>
        /// Whether shapes may be edited beyond the canvy, inside DrawingArea.
        /// </summary>
        public bool AllowEditOutsideCanvy { get; set; }

        public Rect DrawingArea { get; set; }

        public bool StitchMouseToCanvyBordersWhileCreatingShape { get; set; }

        public Rect BoundingRectangle
        {
            // The canvy's own extent from the origin; dragged shapes are kept inside it unless
            // AllowEditOutsideCanvy is set.
            get { return new Rect(0, 0, ActualWidth, ActualHeight); }
        }

        public List<CanvyShapeBase> Shapes
        {
            get { return _shapes; }
        }

        /// <summary>
        /// The tool the mouse draws with; changing it aborts the shape the old tool was drawing.
        /// </summary>
        public CanvyToolType ToolType
        {
            get { return _toolType; }
            set
            {
                // Setting the same type again returns here, so a shape being drawn is not thrown
                // away.
                if (_toolType == value)
                    return;
                // The old tool is aborted before the field changes; ActiveTool reads the field, so
                // this order decides which tool each call reaches.
                var tool = ActiveTool;
                if (tool != null)
                    tool.Abort();
                _toolType = value;
                tool = ActiveTool;
                if (tool != null)
                    tool.IsActive = true;
            }
        }

        public CanvyToolBase ActiveTool
        {
            get
            {
                switch (_toolType)
                {
                    case CanvyToolType.Rect:
                        return _rectTool;
                    case CanvyToolType.Poly:
                        return _polyTool;
                }
                // Any other tool type gives no tool, so mouse events go only to the Canvy events.
                return null;
            }
        }

        /// <summary>
        /// Puts the shape on the canvy and passes its moves and resizes on as the canvy's.
        /// </summary>
        public void CreateShape(CanvyShapeBase shape)
        {
            // Removing the handler before adding it keeps a shape passed in twice from relaying
            // each move twice.
            shape.ShapeMoved -= RelayShapeMoved;
            shape.ShapeMoved += RelayShapeMoved;
            var figure = shape as CanvyFigure;
            if (figure != null)
            {
                figure.ShapeResized -= RelayShapeResized;
                figure.ShapeResized += RelayShapeResized;
            }
            // A shape already in Shapes is not added again; only its handles are put on again.
            shape.AddToCanvy(this);
        }

        public void ClearCanvyShapes()
        {
            _shapes.Clear();
            // Children also holds figure contents and handles, so they are removed along with the
            // shapes.
            Children.Clear();
        }

        /// <summary>
        /// The sender is whatever the caller passes (the polygon tool passes itself), unlike the
        /// other events, whose sender is the canvy.
        /// </summary>
        public void RaiseShapeCreated(object sender, CanvyShapeEventArgs e)
        {
            var handler = ShapeCreated;
            if (handler != null)
                handler(sender, e);
        }

        public void RaiseShapeSelected(CanvyShapeBase shape)
        {
            var handler = ShapeSelected;
            if (handler != null)
                handler(this, new CanvyShapeEventArgs { Shape = shape });
        }

        private void RelayShapeMoved(object sender, CanvyShapeEventArgs e)
        {
            // The shape's arguments pass on unchanged, so e.Shape still names the moved shape
            // while the sender becomes the canvy.
            var handler = ShapeMoved;
            if (handler != null)
                handler(this, e);
        }

        private void RelayShapeResized(object sender, CanvyShapeEventArgs e)
        {
            var handler = ShapeResized;
            if (handler != null)
                handler(this, e);
        }

        private void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            var tool = ActiveTool;
            // A left click on an enabled, unlocked shape is marked handled by the shape, so the
            // tool skips it and a click on a shape starts no new drawing; the Canvy event still
            // fires.
            if (tool != null && !e.Handled)
                tool.HandleMouseDown(this, e);
            var handler = CanvyMouseDown;
            if (handler != null)
                handler(this, e);
        }

        private void HandleMouseUp(object sender, MouseButtonEventArgs e)
        {
            var tool = ActiveTool;
            // Button releases and moves reach the tool even when a shape has handled them.
            if (tool != null)
                tool.HandleMouseUp(this, e);
            var handler = CanvyMouseUp;
            if (handler != null)
                handler(this, e);
        }

        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            var tool = ActiveTool;
            if (tool != null)
                tool.HandleMouseMove(this, e);
            var handler = CanvyMouseMove;
            if (handler != null)
                handler(this, e);
        }
    }
}
