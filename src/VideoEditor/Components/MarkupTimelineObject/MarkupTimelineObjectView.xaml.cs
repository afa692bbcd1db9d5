/*
 * Lets the user move and resize a timeline item, a ListBoxItem inside a DataGrid row, with the
 * mouse. When the DataContext changes, the view finds the surrounding ScrollViewer, the shared
 * cursor grid and the scroll area by name, and caches them. Pressing on the canvas starts a move
 * and pressing on an edge panel starts a resize; both capture the mouse and store drag state in
 * the fields. The move handlers then clamp the item to the timeline, place the cursor and
 * auto-scroll near the viewer's edges. Releasing the button, or a set Model.ForceMouseRelease,
 * ends the drag and calls Model.SaveChanges.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VideoEditor.UI.Service;

namespace VideoEditor.Components.MarkupTimelineObject
{
    public sealed partial class MarkupTimelineObjectView
    {
        #region Fields (10) 
        /// <summary>
        /// Pixels taken off the pointer's X, measured against the DataGrid, when a single click
        /// places the cursor.
        /// </summary>
        private const int TimelineShift = 10;
        private Grid _cursor;
        private Grid _scrollArea;
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// Pointer X at drag start, measured against the canvas for moves and against the ListBox
        /// for resizes.
        /// </summary>
        private double _startPosition;
        /// <summary>
        /// Left edge of the item at resize start, plus its width when the right handle is held;
        /// keeps the dragged edge from going left of 0.
        /// </summary>
        private double _cursorShift = 0;
        /// <summary>
        /// Copy of _startPosition for resizing; every resize delta is measured from it.
        /// </summary>
        private double _cursorStart = 0;
        /// <summary>
        /// Item's left margin during a drag; moves update it step by step, resizes keep it as the
        /// starting value.
        /// </summary>
        private double _itemShift = 0;
        /// <summary>
        /// Item grid width at resize start; each resize step computes the new width from it, not
        /// from the current width.
        /// </summary>
        private double _itemWidth = 0;
        /// <summary>
        /// True when the grabbed resize panel is left-aligned; it chooses between the two resize
        /// paths.
        /// </summary>
        private bool _leftResizer = false;
        #endregion Fields 

        #region Constructors (1) 

        public MarkupTimelineObjectView()
        {
            InitializeComponent();
            DataContextChanged += MarkupTimelineObjectViewDataContextChanged;
        }

        #endregion Constructors 

        #region Properties (1) 

        private MarkupTimelineObjectModel Model
        {
            get { return (MarkupTimelineObjectModel)DataContext; }
        }


        #endregion //Properties 

        #region Event Handling (16) 

        private void MarkupTimelineObjectViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Lookups run only when a DataGrid parent exists; otherwise the cached elements keep
            // their earlier values.
            var grid = UIHelper.FindVisualParent<DataGrid>(this);
            if (grid != null)
            {
                _scrollViewer = UIHelper.FindVisualParent<ScrollViewer>(grid, p => p.Name == ReservedStatics.blo("L\\MPSSiVZH"));
                _cursor = UIHelper.FindVisualChildByName<Grid>(_scrollViewer, ReservedStatics.blo("iV[ZP|JMLPM"));
                _scrollArea = UIHelper.FindChild<Grid>(_scrollViewer, p => p.Name == ReservedStatics.blo("L\\MPSSxMV["));
         }
        }

        private void ListboxScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Marked handled so scrolling inside the item does not bubble to outer handlers.
            e.Handled = true;
        }

        private void ControlMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dataGrid = UIHelper.FindVisualParent<DataGrid>((UIElement)sender);
            if (dataGrid == null) return;
            // Not marked handled, so other handlers still see the click after the row is selected.
            dataGrid.SelectedItem = Model.ActiveObject;
        }

        private void ControlMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handled before anything else; ClickFrame is X divided by frame width, truncated,
            // e.g. X 95 at width 10 gives frame 9.
            e.Handled = true;
            // The frame under the pointer, for the timeline's "here" scenario commands.
            Model.TimelineModel.ClickFrame = (int)(e.GetPosition(this).X / Model.TimelineModel.TimelineFrameWidth);
            var dataGrid = UIHelper.FindVisualParent<DataGrid>((UIElement)sender);
            if (dataGrid == null) return;
            dataGrid.SelectedItem = Model.ActiveObject;
        }

        private void CanvasMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            var grid = (FrameworkElement) sender;
            var item = UIHelper.FindVisualParent<ListBoxItem>(grid);
            var row = UIHelper.FindVisualParent<DataGridRow>(item);
            if (row != null)
            {
                row.Focus();
            }
            // A double click only snaps the cursor to the item's start and returns before capture,
            // so no move begins.
            if (e.ClickCount > 1)
            {
                _cursor.Margin = item.Margin;
                return;
            }
            var dataGrid = UIHelper.FindVisualParent<DataGrid>(grid);
            // A single click puts the cursor under the pointer, shifted left by TimelineShift.
            _cursor.Margin =  new Thickness(e.GetPosition(dataGrid).X - TimelineShift, 0, 0, 0);
            // Capture sends later move and up events here even when the pointer leaves the canvas;
            // the start X and the current margin seed the move.
            grid.CaptureMouse();
            _startPosition = e.GetPosition(grid).X;
            _itemShift = item.Margin.Left;
        }

        private void CanvasMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var grid = (FrameworkElement)sender;
            
            // Without capture there is no drag to end, so a stray button-up does nothing.
            if (grid.IsMouseCaptured)
            {
                e.Handled = true;
                ReleaseShiftCapture(grid);
            }
        }

        private void ReleaseShiftCapture(FrameworkElement element)
        {
            var item = UIHelper.FindVisualParent<ListBoxItem>(element);
            var itemGrid = UIHelper.FindVisualChildByName<Grid>(item, ReservedStatics.blo("LZ\\KVPQ"));
            element.ReleaseMouseCapture();
            var model = Model.TimelineModel;
            var timelineWidth = model.ScaleWidth;
            // Keeps the right edge inside the timeline, e.g. ScaleWidth 500, width 80, shift 450
            // becomes 420.
            if (_itemShift + itemGrid.Width > timelineWidth)
            {
                _itemShift = timelineWidth - itemGrid.Width;
            }
            Thickness margin = new Thickness(_itemShift, 0, 0, 0);
            item.Margin = margin;
            if (Math.Abs(item.Margin.Left - _itemShift) > double.Epsilon)
            {
                _cursor.Margin = margin;
            }
            
            // The force flag is cleared and the position saved only after the margin is written.
            Model.ForceMouseRelease = false;
            Model.SaveChanges();
        }

        private void CanvasMouseMove(object sender, MouseEventArgs e)
        {
            var grid = (FrameworkElement) sender;
            if (grid.IsMouseCaptured)
            {
                e.Handled = true;
                // Ends the drag if the button came up without a button-up reaching here, or if the
                // model asks for release.
                if (e.LeftButton != MouseButtonState.Pressed || Model.ForceMouseRelease)
                {
                    ReleaseShiftCapture(grid);
                    Model.ForceMouseRelease = false;
                    return;
                }
                double px = e.GetPosition(grid).X;
                var item = UIHelper.FindVisualParent<ListBoxItem>((UIElement) sender);
                var itemGrid = UIHelper.FindVisualChildByName<Grid>(item, ReservedStatics.blo("LZ\\KVPQ"));
                // Positive delta means the pointer moved left. The canvas moves with the item, so
                // this is the movement since the last applied shift.
                double delta = _startPosition - px;
                // Stops at the left end, e.g. shift 20 with delta 35 moves only 20, giving margin
                // 0.
                if (_itemShift < delta)
                {
                    delta = _itemShift;
                }
                var model = Model.TimelineModel;
                double timelineWidth = model.ScaleWidth;
                // Stops at the right end, e.g. shift 400, width 80, ScaleWidth 500 and delta -40
                // become delta -20, giving shift 420 and a right edge at 500.
                if (_itemShift + itemGrid.Width - timelineWidth > delta)
                {
                    delta = _itemShift + itemGrid.Width - timelineWidth;
                }
                _itemShift -= delta;
                Thickness margin = new Thickness(_itemShift, 0, 0, 0);
                item.Margin = margin;
                _cursor.Margin = margin;
                // Pointer X in viewer coordinates, clamped at 0, drives auto-scroll.
                double deltaPos = e.GetPosition(_scrollViewer).X;
                if (deltaPos < 0)
                {
                    deltaPos = 0;
                }
                // The edge zone is 30 pixels or one frame width, whichever is larger; e.g. pointer
                // at 10 scrolls left by 20, and at 790 in an 800-wide viewer scrolls right by 20.
                double minScrolling = 30;
                if (minScrolling < Model.TimelineModel.TimelineFrameWidth)
                {
                    minScrolling = Model.TimelineModel.TimelineFrameWidth;
                }
                if (deltaPos < minScrolling)
                {
                    _scrollViewer.ScrollToHorizontalOffset(_scrollViewer.HorizontalOffset - minScrolling + deltaPos);
                }
                else
                {
                    if (deltaPos > _scrollViewer.ActualWidth - minScrolling)
                    {
                        _scrollViewer.ScrollToHorizontalOffset(_scrollViewer.HorizontalOffset + deltaPos - _scrollViewer.ActualWidth + minScrolling);
                    }
                }
            }
        }

        private void CanvasMouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        private void CanvasMouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        private void StackPanelMouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.SizeWE;
        }

        private void StackPanelMouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        private void StackPanelMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            var stackPanel = (FrameworkElement) sender;
            var row = UIHelper.FindVisualParent<DataGridRow>(stackPanel);
            if (row != null)
            {
                row.Focus();
            }
            // Which edge is being dragged is read from the panel's alignment.
            _leftResizer = stackPanel.HorizontalAlignment == HorizontalAlignment.Left;
            var listBox = UIHelper.FindVisualParent<ListBox>((UIElement) sender);
            _startPosition = e.GetPosition(listBox).X;
            var item = UIHelper.FindVisualParent<ListBoxItem>((UIElement) sender);
            var itemGrid = UIHelper.FindVisualChildByName<Grid>(item, ReservedStatics.blo("LZ\\KVPQ"));
            _itemShift = item.Margin.Left;
            _itemWidth = itemGrid.Width;
            _cursorStart = _startPosition;
            _cursorShift = _itemShift;
            // For the right handle, the left-of-zero check is measured from the item's right edge.
            if (stackPanel.HorizontalAlignment == HorizontalAlignment.Right)
            {
                _cursorShift += _itemWidth;
            }
            // Cursor goes to the item's first frame for the left handle, or to its last frame
            // (right edge minus one frame width) for the right one.
            Thickness margin = _leftResizer
                ? item.Margin
                : new Thickness(item.Margin.Left + itemGrid.Width - Model.TimelineModel.TimelineFrameWidth, 0, 0, 0);
            _cursor.Margin = margin;
            stackPanel.CaptureMouse();
        }

        private void StackPanelMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            var element = (FrameworkElement) sender;
            ReleaseCapture(element);
        }

        /// <summary>
        /// Ends a resize: it puts the cursor on the same edge as at the start, clears the force
        /// flag and saves.
        /// </summary>
        private void ReleaseCapture(FrameworkElement element)
        {
            element.ReleaseMouseCapture();
            var item = UIHelper.FindVisualParent<ListBoxItem>(element);
            var itemGrid = UIHelper.FindVisualChildByName<Grid>(item, ReservedStatics.blo("LZ\\KVPQ"));
            var margin = _leftResizer
                ? item.Margin
                : new Thickness(item.Margin.Left + itemGrid.Width - Model.TimelineModel.TimelineFrameWidth, 0, 0, 0);
            _cursor.Margin = margin;
            Model.ForceMouseRelease = false;
            Model.SaveChanges();
        }

        private void StackPanelMouseMove(object sender, MouseEventArgs e)
        {
            var element = (FrameworkElement) sender;
            if (element.IsMouseCaptured)
            {
                e.Handled = true;
                if (e.LeftButton != MouseButtonState.Pressed || Model.ForceMouseRelease)
                {
                    ReleaseCapture(element);
                    Model.ForceMouseRelease = false;
                    return;
                }
                var listBox = UIHelper.FindVisualParent<ListBox>((UIElement) sender);
                // The ListBox does not move, so delta is the total movement since the press;
                // positive means leftward.
                double delta = _cursorStart - e.GetPosition(listBox).X;
                // Keeps the grabbed edge from passing the timeline start.
                if (_cursorShift - delta < 0)
                {
                    delta = _cursorShift;
                }
                var item = UIHelper.FindVisualParent<ListBoxItem>((UIElement) sender);
                var itemGrid = UIHelper.FindVisualChildByName<Grid>(item, ReservedStatics.blo("LZ\\KVPQ"));
                double shift = item.Margin.Left;
                double tfw = Model.TimelineModel.TimelineFrameWidth;
                double timelineWidth = Model.TimelineModel.ScaleWidth;
                double newShift = _itemShift;
                double newWidth;
                if (_leftResizer)
                {
                    // The left edge cannot go below 0.
                    if (_itemShift <= delta)
                    {
                        delta = _itemShift;
                    }
                    // Keeps the width at least one frame, e.g. width 50, frame 10 and delta -45
                    // become delta -40, giving width 10.
                    if (_itemWidth + delta <= tfw)
                    {
                        delta = tfw - _itemWidth;
                    }
                    // The new left edge is capped so at least one frame still fits before
                    // ScaleWidth.
                    newShift = _itemShift - delta;
                    if (newShift > timelineWidth - tfw)
                    {
                        newShift = timelineWidth - tfw;
                    }
                    item.Margin = new Thickness(newShift, 0, 0, 0);
                    shift = item.Margin.Left;
                    if (Math.Abs(shift - newShift) > tfw)
                    {
                        item.Margin = new Thickness(newShift, 0, 0, 0);
                        shift = item.Margin.Left;
                    }
                    // Growing leftward must not push the right edge past the timeline's end.
                    if (shift + _itemWidth + delta > timelineWidth)
                    {
                        delta = timelineWidth - shift - _itemWidth;
                    }
                    newWidth = _itemWidth + delta;
                    itemGrid.Width = newWidth;
                }
                else
                {
                    // Right handle: the right edge stays within ScaleWidth, e.g. shift 100, width
                    // 80, ScaleWidth 200 and delta -40 become delta -20, giving width 100.
                    if (shift + _itemWidth - delta > timelineWidth)
                    {
                        delta = shift + _itemWidth - timelineWidth;
                    }
                    // As on the left side, the width never drops below one frame width.
                    if (_itemWidth - delta <= tfw)
                    {
                        delta = _itemWidth - tfw;
                    }
                    newWidth = _itemWidth - delta;
                    itemGrid.Width = newWidth;
                }
                // The cursor follows the dragged edge; for the right handle newShift still equals
                // the starting left edge.
                _cursor.Margin = _leftResizer ? new Thickness(newShift, 0, 0, 0) : new Thickness(newShift + newWidth - Model.TimelineModel.TimelineFrameWidth, 0, 0, 0);
                double point = e.GetPosition(_scrollViewer).X;
                double pointInTimeline = e.GetPosition(_scrollArea).X;
                if (point < 0)
                {
                    point = 0;
                }
                double minScrolling = 30;
                if (minScrolling < Model.TimelineModel.TimelineFrameWidth)
                {
                    minScrolling = Model.TimelineModel.TimelineFrameWidth;
                }
                // Left auto-scroll is skipped only when the pointer is left of the item's start
                // while the cursor is not at 0; after scrolling, the right-edge check is not
                // reached.
                if (point < minScrolling)
                {
                    if (!(pointInTimeline < newShift) || !(Math.Abs(_cursor.Margin.Left) > double.Epsilon))
                    {
                        _scrollViewer.ScrollToHorizontalOffset(_scrollViewer.HorizontalOffset - minScrolling + point);
                        return;
                    }
                }
                // Right auto-scroll is skipped only when the pointer is past the item's right edge
                // and the item is exactly one frame wide.
                if (point > _scrollViewer.ActualWidth - minScrolling)
                {
                    if (!(pointInTimeline > newShift + itemGrid.Width) || !(Math.Abs(itemGrid.Width - tfw) < double.Epsilon))
                    {
                        _scrollViewer.ScrollToHorizontalOffset(_scrollViewer.HorizontalOffset + point - _scrollViewer.ActualWidth + minScrolling);
                    }
                }
            }
        }

        #endregion Event Handling 
    }
}
