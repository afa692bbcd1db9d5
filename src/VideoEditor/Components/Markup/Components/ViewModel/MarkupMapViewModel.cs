/*
 * Keeps shapes on a drawing surface in step with regions that are stored per video frame, so a
 * user can select, create, move and track those regions while the video is shown. The Canvy setter
 * routes the surface's mouse and shape events into this class. The FrameNumber setter pushes each
 * new frame into the data model, then picks a manual-tracking, auto-tracking or normal refresh
 * path from flags on the control view model. Selection runs through SetSelectedActiveObject, which
 * builds a MarkupItem and its figure from stored normalized points when none exists, and then
 * through SelectedMarkupItem, which hides the other items and rebuilds the selected shape with
 * CheckFixMarkupItem. Moves and resizes come back through UpdateMarkupMove, which splits the
 * current section and stores the new geometry as fractions of the canvas size. DataModel,
 * ViewModel, Canvy and MediaElement must all be set before frames change or the mouse is used,
 * because most paths dereference them without null checks.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VideoEditor.Components.Markup.Drawing;
using VideoEditor.Components.Markup.Components.AutoMarkup;
using VideoEditor.Components.Markup.Components.Commands;
using VideoEditor.Components.Markup.Components.Model;
using VideoEditor.Components.Markup.Types;
using VideoEditor.Components.MarkupTimeline;
using VideoEditor.Components.MediaPlayer.VideoControl;
using VideoEditor.Events;
using VideoEditor.Model.ActiveObjectModel;
using ActiveObjectType = VideoEditor.Model.ActiveObjectModel.ActiveObjectType;
using ActiveObject = VideoEditor.Model.ActiveObjectModel.ActiveObject;

#endregion

namespace VideoEditor.Components.Markup.Components.ViewModel
{
    /// <summary>
    /// Owns one MarkupItemContainer and one MarkupLayout, both created in the constructor, and
    /// registers a lock-changed handler with the event controller keyed on this instance. Dispose
    /// removes that handler and queues the rest of the teardown.
    /// </summary>
    public sealed class MarkupMapViewModel : ViewModelBase, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Drawing surface whose events are wired in the Canvy setter; shapes on it use pixel
        /// coordinates, computed as a normalized point times ActualWidth or ActualHeight.
        /// </summary>
        Canvy _canvy;
        MarkupItemContainer _container;
        CreateMarkupCommand _createMarkupCommand;
        MarkupDataModel _dataModel;
        /// <summary>
        /// Holds the Forbidden ID set and the composite hotspot and on-time maps; it also receives
        /// the same DataModel, ViewModel and Canvy instances as this class.
        /// </summary>
        MarkupLayout _markupLayout;
        MediaElementAbstract _mediaElement;
        /// <summary>
        /// Last active object chosen, kept apart from the container's selected item, so that
        /// clearing SelectedMarkupItem directly leaves it in place for the FrameNumber setter to
        /// test later.
        /// </summary>
        ActiveObject _selectedActiveObject;
        MarkupControlViewModel _viewModel;

        #endregion

        #region Constructors

        public MarkupMapViewModel()
        {
            // The container and layout exist before any property setter can run; the
            // ShowAttachedObjects, ViewModel and Canvy setters depend on that.
            _container = new MarkupItemContainer(this);
            _markupLayout = new MarkupLayout();

            // The handler is registered per instance and removed by type in Dispose, so these two
            // calls must stay paired.
            EventControllerFactory.GetController(this).AddHandler(typeof(ActiveObjectLockChangedHandler),
                    HandleActiveObjectLockChanged);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Stored on the layout rather than here. SelectedMarkupItem, SetSelectedActiveObject and
        /// UpdateMarkup read it to decide whether attached objects are drawn and which buttons are
        /// shown.
        /// </summary>
        public bool ShowAttachedObjects
        {
            get
            {
                return _markupLayout.ShowAttachedObjects;
            }

            set
            {
                _markupLayout.ShowAttachedObjects = value;
            }
        }

        public MarkupItemContainer MarkupItemContainer
        {
            get
            {
                return _container;
            }
        }

        public MediaElementAbstract MediaElement
        {
            get
            {
                return _mediaElement;
            }
          
            // Assigning the same reference is ignored. No events are wired for the media element;
            // it is only read for IsPlaying and the video's frame count.
            set
            {
                if (_mediaElement == value) {
                    return;
                }

                _mediaElement = value;
            }
        }

        public Canvy Canvy
        {
            get
            {
                return _canvy;
            }

            // Each subscription here is matched by an unsubscription in Dispose. The layout and
            // container receive the same instance after its events are wired.
            set
            {
                _canvy = value;
                _canvy.ShapeSelected += CanvyShapeSelected;
                _canvy.ShapeCreated += CanvyShapeCreated;
                _canvy.ShapeMoved += CanvyShapeMoved;
                _canvy.ShapeResized += CanvyShapeResized;

                // events
                _canvy.CanvyMouseDown += CanvyMouseDown;
                _canvy.CanvyMouseUp += CanvyMouseUp;
                _canvy.CanvyMouseMove += CanvyMouseMove;
                _canvy.SizeChanged += CanvySizeChanged;

                _markupLayout.Canvy = _canvy;
                _container.Canvy = _canvy;                
            }
        }

        /// <summary>
        /// Reads and writes go straight through to DataModel, so DataModel must be assigned before
        /// this property is touched.
        /// </summary>
        public int FrameNumber
        {
            get
            {
                return DataModel.FrameNumber;
            }

            set
            {
                // Setting the frame it already holds returns early, so re-assigning the current
                // frame refreshes nothing.
                if (DataModel.FrameNumber == value) {
                    return;
                }

                DataModel.FrameNumber = value;

                // Manual and automatic tracking each handle only the selected shape and return
                // early, skipping the layout refresh, the item pass and the clearing of Forbidden
                // below.
                if (_viewModel.IsManualTracking) {
                    UpdateManualMarkup();
                    return;
                }

                if (_viewModel.IsAutoTracking) {
                    UpdateAutoMarkup();
                    return;
                }

                // While a timeline section is being resized, the hotspot map is dropped and the
                // selected item's ID is put into Forbidden for the rest of this frame change;
                // UpdateMarkupItems skips any ID in that set.
                if (_viewModel.TimelineSectionResizing && SelectedMarkupItem != null) {
                    ClearHotspot();
                    // Forbit to change this item
                    _markupLayout.Forbidden.Add(SelectedMarkupItem.ID);
                }

                // Rebuilds both composite maps from the data model for the new frame and re-adds
                // the selected shape to the canvas.
                UpdateMarkup();       


                // The per-item pass and the selection checks run only when no section is being
                // resized, because resizing adjusts the selected section's duration through
                // UpdateMarkupMove.
                if (!_viewModel.TimelineSectionResizing) {
                    UpdateMarkupItems();

                    // Applies only when no item is selected but an active object was chosen
                    // earlier and its section covers the new frame.
                    if (SelectedMarkupItem == null && _selectedActiveObject != null) {
                        var section = _dataModel.GetSection(_selectedActiveObject.ID);
                        if (section != null && (section.ContainsFrame(FrameNumber))) {
                            SetSelectedActiveObject(_selectedActiveObject);
                        }
                    }

                    // A selected item whose section covers the new frame gets its shape rebuilt
                    // from the points stored for this frame.
                    if (SelectedMarkupItem != null) {
                        var section = _dataModel.GetSection(SelectedMarkupItem.ID);
                        if (section != null && (section.ContainsFrame(FrameNumber))) {
                            CheckFixMarkupItem(SelectedMarkupItem);
                        }
                    }
                }

                // Forbidden is emptied on every path that reaches this point, so it only ever
                // holds IDs for the duration of a single frame change.
                _markupLayout.Forbidden.Clear();
            }
        }

        public MarkupDataModel DataModel
        {
            get
            {
                return _dataModel;
            }
            // The same model is handed to the layout. The null check on the layout matters after
            // Dispose has set it to null.
            set
            {
                if (_dataModel == value) {
                    return;
                }
                _dataModel = value;

                if (_markupLayout != null) {
                    _markupLayout.DataModel = _dataModel;
                }
            }
        }

        public MarkupControlViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            // IsManualTracking, IsAutoTracking and TimelineSectionResizing on this view model
            // steer most branches in this class; the layout receives the same instance.
            set
            {
                if (_viewModel == value) {
                    return;
                }
                _viewModel = value;
                _markupLayout.ViewModel = _viewModel;
            }
        }

        public MarkupItem SelectedMarkupItem
        {
            // Returns null once Dispose has released the container.
            get
            {
                if (_container == null) {
                    return null;
                }
                return _container.SelectedItem;
            }

            set
            {
                // Re-assigning the current selection while paused skips the reset below. It only
                // re-shows a hidden, unlocked item whose section covers the frame, then raises the
                // change again. During playback even the same value takes the full path.
                if (!MediaElement.IsPlaying && (SelectedMarkupItem == value)) {
                    if (SelectedMarkupItem != null) {
                        // All the things set to immutable visibility wont be shown until selection changes
                        if (SelectedMarkupItem.IsHidden && !SelectedMarkupItem.ActiveObject.IsLocked) {
                            var section = DataModel.GetSection(SelectedMarkupItem.ID);
                            if (section != null && (section.ContainsFrame(FrameNumber))) {
                                SelectedMarkupItem.HasImmutableVisibility = false;
                                SelectedMarkupItem.ShowItem();
                            }
                        }
                    }

                    _viewModel.RaiseSelectedItemChanged(SelectedMarkupItem);
                    return;
                }
                
                if (SelectedMarkupItem != null) {
                    SelectedMarkupItem.IsSelected = false;
                }

                // Every item is set to Hidden. Apart from the incoming value, each non-on-time
                // item also has its shape and attached content taken off the canvas if they are
                // present there; on-time items keep their shapes.
                var shapes = _canvy.Shapes;
                foreach (var markupItem in MarkupItemContainer.Items) {
                    markupItem.Visibility = Visibility.Hidden;
                    if (markupItem != value && !markupItem.IsOnTime) {
                        var markupItemShape = markupItem.Shape;
                        if (markupItemShape != null && shapes.Contains(markupItemShape)) {
                            markupItemShape.RemoveFromCanvy(_canvy);
                        }
                        var markupItemAttachedContent = markupItem.AttachedContent;
                        if (markupItemAttachedContent != null && shapes.Contains(markupItemAttachedContent)) {
                            markupItemAttachedContent.RemoveFromCanvy(Canvy);
                        }
                    }
                }
             
                _container.SelectedItem = value;
                
                // A null value leaves _selectedActiveObject untouched, so the FrameNumber setter
                // can still find that earlier choice later.
                if (value != null) {
                    _selectedActiveObject = value.ActiveObject;
                }
                
                if (SelectedMarkupItem != null) {
                    SelectedMarkupItem.IsSelected = true;
                    
                    // An element with ID -1 has its shape rebuilt whatever the playback state or
                    // frame.
                    if (SelectedMarkupItem.MarkupElement != null && SelectedMarkupItem.MarkupElement.ID == -1) {
                        CheckFixMarkupItem(SelectedMarkupItem);
                    }
                    // We are forced to change just selected
                    else if (!MediaElement.IsPlaying) {
                        var section = DataModel.GetSection(SelectedMarkupItem.ID);
                        if (section != null && (section.ContainsFrame(FrameNumber))) {
                            CheckFixMarkupItem(SelectedMarkupItem);
                            
                            // A locked item stays hidden: on-time items only get Hidden
                            // visibility, while others go through HideItem. An unlocked item is
                            // made visible and, when enabled, has its attached objects redrawn.
                            if (SelectedMarkupItem.ActiveObject != null && SelectedMarkupItem.ActiveObject.IsLocked) {
                                if (SelectedMarkupItem.IsOnTime) {
                                    SelectedMarkupItem.Visibility = Visibility.Hidden;
                                }
                                else {
                                    SelectedMarkupItem.HideItem();
                                }
                            }
                            else {
                                SelectedMarkupItem.HasImmutableVisibility = false;
                                SelectedMarkupItem.Visibility = Visibility.Visible;

                                if (ShowAttachedObjects && !SelectedMarkupItem.IsOnTime) {
                                    SelectedMarkupItem.UpdateAttachedObjects(Canvy);
                                }
                            }
                        }
                    }
                }

                // Raised on every path through the setter, including when the selection is
                // cleared.
                _viewModel.RaiseSelectedItemChanged(SelectedMarkupItem);
            }
        }

        public CreateMarkupCommand CreateMarkupCommand
        {
            get
            {
                // Created on first read with the DataModel and view model current at that moment;
                // an existing command is not updated if either is replaced later.
                return _createMarkupCommand ??
                       (_createMarkupCommand =
                        new CreateMarkupCommand(DataModel, _viewModel));
            }
            set
            {
                if (_createMarkupCommand == value) {
                    return;
                }
                _createMarkupCommand = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Teardown of the container, canvas subscriptions and layout is queued to the dispatcher
        /// service, while the lock handler is removed at once. Until the queued work runs, the
        /// fields are still live; ActiveObjectPropertyChanged copes with a container that is
        /// already null.
        /// </summary>
        public void Dispose()
        {
            // All this dispatch things are workarounds to reduce small freeze on project close
            TypeHandlerRegistry.Resolve<DispatcherService>().Dispatch(() => {
                if (_container != null) {
                    _container.Clear();
                    _container = null;
                }

                if (_canvy != null) {
                    _canvy.ShapeSelected -= CanvyShapeSelected;
                    _canvy.ShapeCreated -= CanvyShapeCreated;
                    _canvy.ShapeMoved -= CanvyShapeMoved;
                    _canvy.ShapeResized -= CanvyShapeResized;
                    _canvy.CanvyMouseDown -= CanvyMouseDown;
                    _canvy.CanvyMouseUp -= CanvyMouseUp;
                    _canvy.CanvyMouseMove -= CanvyMouseMove;
                    _canvy.SizeChanged -= CanvySizeChanged;
                    // Shapes are cleared only after all the canvas handlers above have been
                    // detached.
                    _canvy.ClearCanvyShapes();
                    _canvy = null;
                }

                _markupLayout = null;
            });
                        
            EventControllerFactory.GetController(this).RemoveHandler(typeof(ActiveObjectLockChangedHandler));
        }

        /// <summary>
        /// Refreshes both maps, then updates only a non-on-time item: locking hides it, and
        /// unlocking rebuilds and shows it if it is selected and has a section. That section is not
        /// checked against the current frame. Event args of any other type make the cast throw
        /// InvalidCastException.
        /// </summary>
        void HandleActiveObjectLockChanged(object sender, EventArgs eventArgs)
        {
            UpdateMarkup();
            
            var args = (ActiveObjectLockArgs)eventArgs;
            var markupItem = _container[args.ActiveObject.ID];
            
            if (markupItem != null && !markupItem.IsOnTime) {               
                if (args.IsLocked) {
                    markupItem.HideItem();
                }
                else {
                    var section = _dataModel.GetSection(markupItem.ID);
                    if (section != null && markupItem.IsSelected) {
                        CheckFixMarkupItem(markupItem);
                        markupItem.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Shapes are stored in pixels scaled from normalized points, so a resize needs a rebuild.
        /// For example, x 0.25 is 200 px on an 800 px canvas and 250 px on a 1000 px one. The
        /// on-time map is cleared, both maps are rebuilt and the selected shape is recreated.
        /// Errors are logged and swallowed.
        /// </summary>
        void CanvySizeChanged(object sender, SizeChangedEventArgs e)
        {
            try {
                // A disposed model or one with no timelines leaves nothing to redraw.
                if (_dataModel.IsDisposed) {
                    return;
                }

                if (_dataModel.Timelines.Count == 0) {
                    return;
                }

                ClearOnTime();
                UpdateMarkup();

                if (SelectedMarkupItem != null) {
                    CheckFixMarkupItem(SelectedMarkupItem);
                }
            }
            catch (Exception ex) {
                VideoEditor.Log.VideoEditorLog.WriteException(ex);
            }
        }

        /// <summary>
        /// Restores the selected item's visibility after a release, when the left button is up, the
        /// item is unlocked, nothing is tracking or playing and its section covers the current
        /// frame. Holding either Ctrl key leaves visibility unchanged.
        /// </summary>
        void CanvyMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (SelectedMarkupItem != null && SelectedMarkupItem.ActiveObject != null &&
                !SelectedMarkupItem.ActiveObject.IsLocked &&
                Mouse.LeftButton != MouseButtonState.Pressed && !_viewModel.IsAutoTracking &&
                !_viewModel.IsManualTracking && !MediaElement.IsPlaying) {
                var section = _dataModel.GetSection(SelectedMarkupItem.ID);
                if (section == null) {
                    return;
                }

                if (!section.ContainsFrame(FrameNumber)) {
                    return;
                }

                if (!(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))) {
                    SelectedMarkupItem.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Both methods forward to the container unchanged.
        /// </summary>
        public void EnableMarkupItems()
        {
            _container.EnableMarkupItems();
        }

        public void DisableMarkupItems()
        {
            _container.DisableMarkupItems();
        }

        /// <summary>
        /// For each item: IDs in Forbidden are skipped, locked non-on-time shapes are taken off the
        /// canvas, and items without a section covering the frame are hidden. The rest are rebuilt,
        /// then shown or hidden depending on the selection.
        /// </summary>
        void UpdateMarkupItems()
        {
            foreach (var markupItem in _container.Items) {
                if (_markupLayout.Forbidden.Contains(markupItem.ID)) {
                    continue;
                }

                if (!markupItem.IsOnTime && markupItem.Shape != null && markupItem.ActiveObject!=null && 
                                            markupItem.ActiveObject.IsLocked) {
                    markupItem.Shape.RemoveFromCanvy(_canvy);
                }

                var section = _dataModel.GetSection(markupItem.ID);
                
                if (section == null) {
                    markupItem.HideItem();
                }
                else if (!section.ContainsFrame(FrameNumber)) {
                    markupItem.HideItem();
                }
                else {                         
                    CheckFixMarkupItem(markupItem);
                    
                    // A rebuilt item that is hidden comes back only while paused, unlocked and
                    // with no section being resized.
                    if (markupItem.IsHidden && !MediaElement.IsPlaying && 
                        markupItem.ActiveObject != null && !markupItem.ActiveObject.IsLocked &&
                        !_viewModel.TimelineSectionResizing) {
                        markupItem.ShowItem();
                    }

                    // With nothing selected, every in-range item is hidden again, including one
                    // just shown above in the same pass.
                    if (SelectedMarkupItem == null) {
                        if (markupItem.IsOnTime) {
                            markupItem.Visibility = Visibility.Hidden;
                        }
                        else {
                            markupItem.HideItem();                            
                        }
                        
                        continue;
                    }

                    // Items are matched to the selection by ID, not by reference.
                    if (markupItem.ID == SelectedMarkupItem.ID) {
                        if (!MediaElement.IsPlaying && markupItem.ActiveObject != null && !markupItem.ActiveObject.IsLocked && !_viewModel.TimelineSectionResizing) {
                            if (markupItem.IsHidden) {
                                markupItem.ShowItem();
                            }

                            markupItem.HasImmutableVisibility = false;
                            markupItem.Visibility = Visibility.Visible;
                        }
                    }
                    else {
                        if (markupItem.IsOnTime) {
                            markupItem.HasImmutableVisibility = false;
                            markupItem.Visibility = Visibility.Hidden;
                        }
                        else {
                            markupItem.HideItem();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only figures that map to a container item count, and only on-time items are selected
        /// here; hotspot items are selected through the mouse-down hit test.
        /// </summary>
        void CanvyShapeSelected(object sender, CanvyShapeEventArgs e)
        {         
            var figure = e.Shape as CanvyFigure;
            if (figure == null) {
                return;
            }

            var markupItem = _container[figure];
            if (markupItem == null) {
                return;
            }
        
            if (markupItem.IsOnTime) {
                SelectedMarkupItem = markupItem;
            }
        }

        public void ClearHotspot()
        {
            // The layout has no hotspot map until the next UpdateHotspotLayout rebuilds it from
            // the data model.
            _markupLayout.HotspotMarkup = null;
        }

        public void ClearOnTime()
        {
            // The layout has no on-time map until the next UpdateOnTimeLayout.
            _markupLayout.OnTimeMarkup = null;
        }

        /// <summary>
        /// Drops the hotspot map and hides every other item through HideItem; the selected item is
        /// left as it is.
        /// </summary>
        public void HideAllButSelectedItem()
        {
            if (SelectedMarkupItem == null) {
                return;
            }

            ClearHotspot();
                   
            foreach (var item in _container.Items) {
                if (item == SelectedMarkupItem) {
                    continue;
                }
                item.HideItem();
            }
        }

        void CanvyMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only left-button presses that no other handler has marked handled go on to
            // selection.
            if (e.ChangedButton != MouseButton.Left || e.Handled) {
                return;
            }

            // A permission request goes out through the event controller; selection continues only
            // if some receiver sets Handled on the shared args object.
            var permissionArgs = new
                RequestPermissionArgs() { Sender = this, EventType = typeof(MouseButtonEventHandler) };
            EventControllerFactory.GetController(this).RaiseEvent(typeof(RequestPermissionHandler), this, permissionArgs);
            if (!permissionArgs.Handled) {
                return;
            }

            SelectOnHitTest(e);
        }

        /// <summary>
        /// Looks for the ID in the composite maps the layout held at its last update, not in the
        /// data model directly; it returns true if either map contains it.
        /// </summary>
        public bool CheckFrameForActiveObject(int id)
        {
            var resultExists = false;
            var markupMap = _markupLayout.HotspotMarkup;
            if (markupMap != null) {
                if (markupMap.MarkupElements.Count(p => p.ID == id) != 0) {
                    resultExists = true;
                }
            }

            var onTimeMap = _markupLayout.OnTimeMarkup;
            if (onTimeMap != null) {
                if (onTimeMap.Elements.Count(p => p.ID == id) != 0) {
                    resultExists = true;
                }
            }

            return resultExists;
        }

        public void DeleteActiveObject(int id)
        {
            // SingleOrDefault throws if more than one timeline has this ID. The container item is
            // removed and the maps rebuilt even when no timeline matched.
            var timelineContainer =
                DataModel.Timelines.SingleOrDefault(p => p.ID == id);
            if (timelineContainer != null) {
                DataModel.RemoveMarkupTimeline(timelineContainer.Timeline);
            }
            _container.Remove(id);
            UpdateMarkup();
        }

        /// <summary>
        /// Advances the selected item's detector by one step, then moves the shape by the offset
        /// between its current location and the tracked box, clamped so the shape stays inside the
        /// canvas. Shape and ObjectDetection must both be set.
        /// </summary>
        void UpdateAutoMarkup()
        {
            if (SelectedMarkupItem == null) {
                return;
            }

            // Get bounding rectangle for selected shape
            var shape = SelectedMarkupItem.Shape;
            var objectDetection = SelectedMarkupItem.ObjectDetection;
            objectDetection.ProcessNext();

            // Check if selected rectangle out of bounds
            var autoMarkupRect = shape.BoundingRectangle;
            var current = autoMarkupRect.Location;
            var next = objectDetection.ObjectBoundingBox.Location;
            var deltax = next.X - current.X;
            var deltay = next.Y - current.Y;
            
            // Clamp example: Left is 10 and the tracked box sits at X -5, so deltax is -15; since
            // 10 - 15 < 0, deltax becomes -10 and the shape lands at 0. The right and bottom
            // checks run last, so they win when a shape is larger than the canvas.
            if (autoMarkupRect.Left + deltax < 0) {
                deltax = -autoMarkupRect.Left;
            }

            if (autoMarkupRect.Top + deltay < 0) {
                deltay = -autoMarkupRect.Top;
            }

            if (autoMarkupRect.Right + deltax > Canvy.ActualWidth) {
                deltax = Canvy.ActualWidth - autoMarkupRect.Right;
            }

            if (autoMarkupRect.Bottom + deltay > Canvy.ActualHeight) {
                deltay = Canvy.ActualHeight - autoMarkupRect.Bottom;
            }

            shape.Move(new Point(deltax, deltay), true);
        }

        void CanvyMouseMove(object sender, MouseEventArgs e)
        {
            // Nothing is tracked or hovered while the container is empty.
            if (_container.Count == 0) {
                return;
            }

            // In manual tracking the selected shape follows the pointer relative to the stored
            // click point. CanvySidebar shapes never move, and others are clamped to the canvas
            // or, when editing outside it is allowed, to its drawing area.
            if (_viewModel.IsManualTracking) {
                var shape = SelectedMarkupItem.Shape;
                var point = e.GetPosition(_canvy);
                var clickPoint = SelectedMarkupItem.MouseClickUI;
                var deltax = point.X - clickPoint.X;
                var deltay = point.Y - clickPoint.Y;

                if (shape is CanvySidebar) {
                    deltax = 0;
                    deltay = 0;
                }
                else {
                    var rectangle = shape.BoundingRectangle;
                    if (!_canvy.AllowEditOutsideCanvy) {
                        if (rectangle.Left + deltax < 0) {
                            deltax = -rectangle.Left;
                        }

                        if (rectangle.Top + deltay < 0) {
                            deltay = -rectangle.Top;
                        }

                        if (rectangle.Right + deltax > _canvy.ActualWidth) {
                            deltax = Canvy.ActualWidth - rectangle.Right;
                        }

                        if (rectangle.Bottom + deltay > _canvy.ActualHeight) {
                            deltay = Canvy.ActualHeight - rectangle.Bottom;
                        }
                    }
                    else {
                        var drawingArea = _canvy.DrawingArea;
                        if (rectangle.Left + deltax < drawingArea.Left) {
                            deltax = drawingArea.Left - rectangle.Left;
                        }

                        if (rectangle.Top + deltay < drawingArea.Top) {
                            deltay = drawingArea.Top - rectangle.Top;
                        }

                        if (rectangle.Right + deltax > drawingArea.Right) {
                            deltax = drawingArea.Right - rectangle.Right;
                        }

                        if (rectangle.Bottom + deltay > drawingArea.Bottom) {
                            deltay = drawingArea.Bottom - rectangle.Bottom;
                        }
                    }
                }

                // Offsets of 0.0001 px or less on both axes are not passed to Move.
                if (Math.Abs(deltax) > 0.0001 || Math.Abs(deltay) > 0.0001) {
                    shape.Move(new Point(deltax, deltay), true);
                }

                // The click point advances by the applied offset, not the raw pointer move. With a
                // click at x 100, the pointer at 130 and 10 px of room, the shape moves 10 and the
                // click point becomes 110, so the next move measures from there.
                SelectedMarkupItem.MouseClickUI = new Point(clickPoint.X + deltax, clickPoint.Y + deltay);
            }
            else {
                // When hovering with no button or Ctrl held, paused, not tracking, and with an
                // unlocked visible selection, the item's visibility is Hidden while the pointer is
                // over one of its vertices and Visible otherwise.
                if (e.LeftButton != MouseButtonState.Pressed &&
                    !Keyboard.PrimaryDevice.IsKeyDown(Key.LeftCtrl) &&
                    !Keyboard.PrimaryDevice.IsKeyDown(Key.RightCtrl) &&
                    !MediaElement.IsPlaying && !_viewModel.IsAutoTracking &&
                    !_viewModel.IsManualTracking && SelectedMarkupItem != null &&
                    SelectedMarkupItem.Shape != null &&
                    !SelectedMarkupItem.IsHidden &&
                    (SelectedMarkupItem.ActiveObject == null || !SelectedMarkupItem.ActiveObject.IsLocked)) {
                    var point = e.GetPosition(_canvy);
                    var shape = SelectedMarkupItem.Shape;
                    var pointInVertices = shape.Points.Count(p => (p.HitTest(point) != null)) != 0;

                    // Prevent adding to DataModel
                    var section = DataModel.GetSection(SelectedMarkupItem.ID);
                    if (section != null) {
                        SelectedMarkupItem.Visibility = pointInVertices ? Visibility.Hidden : Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Scales the click into canvas fractions; for example, (400,150) on 800x600 becomes
        /// (0.5,0.25). On-time elements are tested before hotspots, and among hits the highest
        /// ZIndex wins. With equal ZIndex the later element wins, because OrderBy is stable and
        /// LastOrDefault takes the end. A miss clears the selection.
        /// </summary>
        void SelectOnHitTest(MouseButtonEventArgs e)
        {
            var point = e.GetPosition(_canvy);
            point = new Point(point.X / _canvy.ActualWidth, point.Y / _canvy.ActualHeight);
            var onTimeMap = DataModel.GetCompositeOnTime();
            if (onTimeMap != null) {
                var elements = onTimeMap.Elements;
                var onTimeElement = elements.Where(p => p.OnTimeElement.Rectangle.Contains(point))
                                            .OrderBy(q => q.OnTimeElement.ZIndex).LastOrDefault();
                if (onTimeElement != null) {
                    var container = DataModel[onTimeElement.ID];
                    if (container != null) {
                        SetSelectedActiveObject(container.ActiveObject);
                        return;
                    }
                }
            }

            var hotspotMap = DataModel.GetCompositeHotspot();
            if (hotspotMap != null) {
                var elements = hotspotMap.MarkupElements;
                var hotspotElement = elements.Where(p => p.Contains(point))
                                             .OrderBy(q => q.ZIndex).LastOrDefault();
                if (hotspotElement != null) {
                    var container = DataModel[hotspotElement.ID];
                    if (container != null) {
                        SetSelectedActiveObject(container.ActiveObject);
                        return;
                    }
                }
            }

            // Reset selection
            SetSelectedActiveObject(null);
        }

        /// <summary>
        /// Choosing the current object again only rebuilds its shape. Otherwise the item is taken
        /// from the container or, if missing, built from the timeline section that covers the
        /// current frame; it is then selected and its shape rebuilt.
        /// </summary>
        public void SetSelectedActiveObject(ActiveObject selectedActiveObject)
        {
            if (_selectedActiveObject == selectedActiveObject) {
                if (SelectedMarkupItem != null) {
                    CheckFixMarkupItem(SelectedMarkupItem);
                }
                return;
            }
            _selectedActiveObject = selectedActiveObject;

            // Create new MarkupItem for active content
            MarkupItem markupItem = null;
            // Becomes true even when no timeline container exists; in that case markupItem stays
            // null and nothing is added.
            var createMarkupItem = false;
            if (_selectedActiveObject != null) {
                markupItem = _container[_selectedActiveObject.ID];
     
                if (markupItem == null) {
                    createMarkupItem = true;
                 
                    var timelineContainer = _dataModel[_selectedActiveObject.ID];
                    if (timelineContainer != null) {
                        var timeline = timelineContainer.Timeline;
                        var activeObject = timelineContainer.ActiveObject;
                        // SingleOrDefault throws if two sections of the timeline both contain the
                        // current frame.
                        var markupSection =
                            timeline.Sections.SingleOrDefault(p => p.ContainsFrame(FrameNumber));
                        markupItem = new MarkupItem() {
                            MarkupControlViewModel = _viewModel,
                            ActiveObject = activeObject,
                            HasActiveObject = (activeObject != null && activeObject.ContentType != ActiveObjectType.None),
                            ID = _selectedActiveObject.ID,
                            IsHidden = false,
                            IsSelected = true,
                            MarkupSection = markupSection
                        };

                        if (markupSection is MarkupSectionHotSpot) {
                            var mapSection = (MarkupSectionHotSpot)markupSection;
                            var markupElement =
                                mapSection.MarkupElements.SingleOrDefault(p => p.ID == _selectedActiveObject.ID);

                            if (markupElement != null) {
                                CanvyFigure figure = null;
                                // Four points in the order upper-left, upper-right, lower-right,
                                // lower-left, with matching edges within 0.0001, become a
                                // rectangle. For example, (0.1,0.2),(0.4,0.2),(0.4,0.5),(0.1,0.5)
                                // on 800x600 gives a 240x180 px rectangle at (80,120).
                                if (markupElement.Points.Count == 4) {
                                    // Check if it is a square
                                    var ul = markupElement.Points[0];
                                    var ur = markupElement.Points[1];
                                    var dr = markupElement.Points[2];
                                    var dl = markupElement.Points[3];

                                    var deltax = ur.X - ul.X;
                                    var deltay = dr.Y - ur.Y;

                                    var isSquare = Math.Abs(ul.Y - ur.Y) < 0.0001 &&
                                                   Math.Abs(ur.X - dr.X) < 0.0001 &&
                                                   Math.Abs(dr.Y - dl.Y) < 0.0001 &&
                                                   Math.Abs(dl.X - ul.X) < 0.0001;


                                    if (isSquare) {
                                        // If the points run the other way, the width or height is
                                        // negative. The corner is then taken from the element's
                                        // bounding rectangle and both sizes are made positive, so
                                        // ul.X 0.4 with ur.X 0.1 gives a width of 0.3.
                                        if (deltax < 0 || deltay < 0) {
                                            // This was initialized for previously incorrect elements
                                            var elementBounds = markupElement.BoundingRectangle;
                                            ul = elementBounds.TopLeft;
                                            deltax = Math.Abs(deltax);
                                            deltay = Math.Abs(deltay);
                                        }

                                        figure =
                                            new CanvyRectangle() {
                                                ZIndex = 1,
                                                Coordinates = new Point(ul.X * _canvy.ActualWidth,
                                                                        ul.Y * _canvy.ActualHeight),
                                                RWidth = deltax * _canvy.ActualWidth,
                                                RHeight = deltay * _canvy.ActualHeight
                                            };
                                    }
                                }

                                // Any other outline becomes a polygon. Every point is scaled to
                                // pixels and added with false, and the geometry is updated and
                                // closed only after all points are in.
                                if (figure == null) {
                                    figure = new CanvyPoly() {
                                        ZIndex = 1,
                                        Fill = _canvy.Brushes.Fill1,
                                        Stroke = _canvy.Brushes.Stroke
                                    };

                                    foreach (var point in markupElement.Points) {
                                        ((CanvyPoly)figure).AddPoint(new CanvyPoint() {
                                            Coordinates =
                                                new Point(point.X * _canvy.ActualWidth,
                                                          point.Y * _canvy.ActualHeight)
                                        }, false);
                                    }

                                    ((CanvyPoly)figure).UpdateGeometry();
                                    ((CanvyPoly)figure).ClosePoly();
                                }

                                // Vertex handles take the figure's stroke brush and sit at ZIndex
                                // 2, above the figure at 1.
                                foreach (var point in figure.Points) {
                                    point.Fill = figure.Stroke;
                                    point.Stroke = figure.Stroke;
                                    point.ZIndex = 2;
                                }

                                _canvy.CreateShape(figure);
                                var center = figure.Center;
                                var boundingRectangle = figure.BoundingRectangle;
                                // The detector is seeded with the new figure's pixel bounds and
                                // set to reinitialize, which later lets UpdateAutoMarkup track
                                // from there.
                                var objectDetection = new ObjectDetection(_viewModel) {
                                    Canvy = Canvy,
                                    MediaElement = MediaElement,
                                    ReInitialize = true
                                };

                                objectDetection.SelectRect(boundingRectangle);
                                // The anchor is the figure's pixel centre, carried in the Left and
                                // Top of a Thickness.
                                markupItem.Anchor = new Thickness(center.X, center.Y, 0, 0);
                                markupItem.ObjectDetection = objectDetection;
                                markupItem.Shape = figure;
                                markupItem.MarkupElement = markupElement;
                                if (ShowAttachedObjects) {
                                    markupItem.UpdateAttachedObjects(_canvy);
                                }
                            }
                        }
                        else if (markupSection is MarkupSectionOnTime) {
                            markupItem.IsOnTime = true;
                        }
                    }                   
                }                
            }
            
            // Only newly built items are added, so an item taken from the container is never added
            // twice.
            if (markupItem != null) {
                if (createMarkupItem) {
                    _container.Add(markupItem);
                }
            }

            // The setter hides the other items; the shape is then rebuilt once more for the
            // current frame.
            SelectedMarkupItem = markupItem;
            if (SelectedMarkupItem != null) {
                CheckFixMarkupItem(SelectedMarkupItem);
            }
        }

        /// <summary>
        /// Throws away the item's shape and recreates it from the normalized points of its hotspot
        /// element for the current frame. On-time items, locked items, items without a hotspot
        /// section, and items whose ID has no element are left as they are.
        /// </summary>
        void CheckFixMarkupItem(MarkupItem item)
        {
            // Standard checks no fix
            if (item.IsOnTime) {
                return;
            }

            if (item.ActiveObject != null && item.ActiveObject.IsLocked) {
                return;
            }

            var section = _dataModel.GetSection(item.ID) as MarkupSectionHotSpot;
            if (section == null) {
                return;
            }


            // SingleOrDefault throws if the section holds two elements with the item's ID.
            var markupElement =
                section.MarkupElements.SingleOrDefault(p => p.ID == item.ID);


            if (markupElement == null) {
                return;
            }

            // Remove old shape
            if (item.Shape != null) {
                // The old shape is taken off the canvas before its replacement is created, so each
                // rebuild leaves one shape per item.
                item.Shape.RemoveFromCanvy(_canvy);
            }

            // Create new
            CanvyFigure figure = null;
            if (markupElement.Points.Count == 4) {
                // Check if it is a square
                var ul = markupElement.Points[0];
                var ur = markupElement.Points[1];
                var dr = markupElement.Points[2];
                var dl = markupElement.Points[3];

                var deltax = ur.X - ul.X;
                var deltay = dr.Y - ur.Y;

                var isSquare = Math.Abs(ul.Y - ur.Y) < 0.0001 &&
                               Math.Abs(ur.X - dr.X) < 0.0001 &&
                               Math.Abs(dr.Y - dl.Y) < 0.0001 &&
                               Math.Abs(dl.X - ul.X) < 0.0001;

                if (isSquare) {
                    // Same correction as in SetSelectedActiveObject: the corner comes from the
                    // bounding rectangle and the sizes are made positive.
                    if (deltax < 0 || deltay < 0) {
                        // This was initialized for previously incorrect elements
                        var boundingRectangle = markupElement.BoundingRectangle;
                        ul = boundingRectangle.TopLeft;
                        deltax = Math.Abs(deltax);
                        deltay = Math.Abs(deltay);
                    }

                    // Rectangle built from the stored corner and sizes, each scaled by the
                    // canvas's actual width or height, and filled and stroked with the canvas's
                    // brushes.
                    figure =
                        new CanvyRectangle() {
                            Fill = _canvy.Brushes.Fill1,
                            Stroke = _canvy.Brushes.Stroke,
                            ZIndex = 1,
                            Coordinates = new Point(ul.X * _canvy.ActualWidth,
                                                    ul.Y * _canvy.ActualHeight),
                            RWidth = deltax * _canvy.ActualWidth,
                            RHeight = deltay * _canvy.ActualHeight
                        };
                }
            }

            if (figure == null) {
                figure = new CanvyPoly() {
                    ZIndex = 1,
                    Fill = _canvy.Brushes.Fill1,
                    Stroke = _canvy.Brushes.Stroke
                };

                foreach (var point in markupElement.Points) {
                    ((CanvyPoly)figure).AddPoint(new CanvyPoint() {
                        Coordinates =
                            new Point(point.X * _canvy.ActualWidth, point.Y * _canvy.ActualHeight)
                    }, false);
                }
                
                ((CanvyPoly)figure).UpdateGeometry();
                ((CanvyPoly)figure).ClosePoly();
            }

            foreach (var point in figure.Points) {
                point.Fill = figure.Stroke;
                point.Stroke = figure.Stroke;
                point.ZIndex = 2;
            }

            // The item's Shape and Anchor are replaced only after the new figure is on the canvas.
            _canvy.CreateShape(figure);
            item.Shape = figure;
            var center = figure.Center;
            item.Anchor = new Thickness(center.X, center.Y, 0, 0);

            // Register for locking event, once: a handler added before is taken off first
            if (item.ActiveObject != null) {
                item.ActiveObject.PropertyChanged -= ActiveObjectPropertyChanged;
                item.ActiveObject.PropertyChanged += ActiveObjectPropertyChanged;
            }
        }

        /// <summary>
        /// Copies a change of the lock flag onto the item's shape; other property changes and
        /// missing items or shapes are ignored.
        /// </summary>
        void ActiveObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VideoEditor.Model.ActiveObjectModel.ActiveObject.IsLockedPropertyName) {
                var activeObject = (ActiveObject)sender;
                var item = _container == null ? null : _container[activeObject.ID];
                if (item != null && item.Shape != null) {
                    item.Shape.IsLocked = activeObject.IsLocked;
                }
            }
        }

        /// <summary>
        /// Only figures trigger a geometry update; other shape types are ignored.
        /// </summary>
        void CanvyShapeResized(object sender, CanvyShapeEventArgs e)
        {
            var shape = e.Shape;
            if (shape is CanvyFigure) {
                UpdateMarkupMove(shape);
            }
        }

        void CanvyShapeMoved(object sender, CanvyShapeEventArgs e)
        {
            var shape = e.Shape;
            if (shape is CanvyFigure) {
                UpdateMarkupMove(shape);
            }
        }

        /// <summary>
        /// Reading CreateMarkupCommand here creates the command on first use.
        /// </summary>
        void CanvyShapeCreated(object sender, CanvyShapeEventArgs e)
        {
            var shape = e.Shape;
            if (shape is CanvyFigure) {
                CreateMarkupCommand.Execute(shape);
            }
        }

        /// <summary>
        /// Saves the selected shape's position through UpdateMarkupMove, then repairs the following
        /// section. Because UpdateMarkupMove replaces the item's section, the section read here is
        /// the newly split one.
        /// </summary>
        void UpdateManualMarkup()
        {
            if (SelectedMarkupItem == null) {
                return;
            }

            UpdateMarkupMove(SelectedMarkupItem.Shape);
            
            var section = SelectedMarkupItem.MarkupSection;
            var sections = section.MarkupTimeline.Sections;

            if (sections.Count < 2) {
                return;
            }
            
            // If the next section does not start where this one ends, it is taken out, split at
            // this section's end, and the second result is inserted right after this one. For
            // example, with this section ending at 120 and the next starting at 100, the next is
            // split at 120.
            var index = sections.IndexOf(section);           
            if (index < sections.Count-1) {
                var nextSection = sections[index + 1];
                if (nextSection.StartingFrame != section.EndFrame) {
                    sections.Remove(nextSection);
                    var result = nextSection.Split(section.EndFrame);
                    var resultSection = result[1];
                    if (resultSection != null) {              
                        sections.Insert(++index, resultSection);                                                
                    }
                }
            }
        }

        /// <summary>
        /// Saves a moved or resized shape back to the model for the current frame and updates the
        /// matching item; shapes not in the container are ignored.
        /// </summary>
        void UpdateMarkupMove(CanvyShapeBase shape)
        {
            var markupItem = _container[shape];
            if (markupItem == null) {
                return;
            }

            // During a section resize only the duration changes, to the current frame minus the
            // start; a start of 40 at frame 100 gives 60.
            if (_viewModel.TimelineSectionResizing) {
                markupItem.MarkupSection.Duration = FrameNumber - markupItem.MarkupSection.StartingFrame;
                UpdateHotspotLayout();
                return;
            }

            var markupSection = DataModel.GetSection(markupItem.ID);

            if (markupSection == null) {
                return;
            }

            // The section is split by the data model; the new geometry goes only into the returned
            // section, so the earlier frames keep the old shape.
            var newSection = DataModel.SplitSection(markupSection);
            // On-time items get a copy of their old element with its rectangle normalized by
            // canvas size, so x 200 on an 800 px canvas is stored as 0.25.
            if (markupItem.IsOnTime) {
                var mapSection = (MarkupSectionOnTime)newSection;
                var mapSectionFrom = (MarkupSectionOnTime)markupItem.MarkupSection;
                mapSection.OnTimeElement = (OnTimeElement)mapSectionFrom.OnTimeElement.Clone();

                var rect = shape.BoundingRectangle;
                mapSection.OnTimeElement.Rectangle = new Rect(rect.X/_canvy.ActualWidth, rect.Y/_canvy.ActualHeight,
                                                              rect.Width/_canvy.ActualWidth,
                                                              rect.Height/_canvy.ActualHeight);
            }
            else {
                // Hotspot items get a fresh map holding one element built from the shape's
                // vertices scaled against the canvas's RenderSize.
                var mapSection = (MarkupSectionHotSpot)newSection;
                var markupMap = new MarkupMap() { MarkupSection = mapSection };
                mapSection.SetMarkupMap(markupMap);

                var markupElement = new MarkupElement() {
                    ID = newSection.ID,
                    MarkupMap = mapSection.MarkupMap
                };

                markupElement.AddPoints(shape.Vertices, _canvy.RenderSize);                    
                mapSection.MarkupMap.ClearMarkup();
                mapSection.AddMarkupElement(markupElement);
                markupItem.MarkupElement = markupElement;
            }

            markupItem.MarkupSection = newSection;
            var center = shape.Center;
            markupItem.Anchor = new Thickness(center.X, center.Y, 0, 0);
            if (!markupItem.IsOnTime && markupItem.ObjectDetection != null) {
                var rect = shape.BoundingRectangle;
                var canvyRect = _canvy.BoundingRectangle;
                // Auto markup needs the shape fully inside the canvas and a frame before the last
                // one; with 300 frames, the frame must be below 299.
                markupItem.CanDoAutoMarkup = canvyRect.Contains(rect) &&
                                             FrameNumber < MediaElement.VideoFile.DurationFrames - 1;
                if (markupItem.CanDoAutoMarkup) {
                    markupItem.ObjectDetection.ReInitialize = true;
                    markupItem.ObjectDetection.SelectRect(rect);
                }
            }

            // Button visibility is not updated while auto tracking runs.
            if (!_viewModel.IsAutoTracking) {
                markupItem.CheckButtonsVisibility(false);
            }
         
            UpdateHotspotLayout();
            // The item is hidden while the left button is held, which means during a drag.
            if (Mouse.LeftButton == MouseButtonState.Pressed) {
                markupItem.Visibility = Visibility.Hidden;
            }

            // Reports the new section as updated to every listener on the event controller.
            EventControllerFactory.GetController(this).RaiseEvent(
                typeof(MarkupSectionsCollectionChangedHandler),
                this,
                new MarkupSectionsEventArgs() {
                    Sections = new[] { newSection },
                    Type = ProjectChange.Updated
                }
            );
        }

        /// <summary>
        /// Takes a pixel point and returns the ID of the last hotspot element in list order that
        /// contains it, or -1 if none does. Unlike SelectOnHitTest, ZIndex is not used.
        /// </summary>
        public int GetHotspotHitTestID(Point point)
        {
            point = new Point(point.X / _canvy.ActualWidth, point.Y / _canvy.ActualHeight);
            var id = -1;
            var map = _dataModel.GetCompositeHotspot();
            if (map != null) {
                var hitElements =
                    map.MarkupElements.Where(p => p.Contains(point)).ToList();
                if (hitElements.Count != 0) {
                    var element = hitElements[hitElements.Count - 1];
                    id = element.ID;
                }
            }
            return id;
        }

        /// <summary>
        /// Rebuilds both maps, then, for a selected unlocked hotspot item whose section covers the
        /// frame, removes and re-adds its shape and, while paused, refreshes its buttons and the
        /// CanDoManualMarkup flag.
        /// </summary>
        public void UpdateMarkup()
        {            
            UpdateHotspotLayout();
            UpdateOnTimeLayout();
            
            if (SelectedMarkupItem != null) {
                 if (!SelectedMarkupItem.IsOnTime) {
                     if (SelectedMarkupItem.ActiveObject != null && !SelectedMarkupItem.ActiveObject.IsLocked) {
                         var section = DataModel.GetSection(SelectedMarkupItem.ID);
                         if (section != null && (section.ContainsFrame(FrameNumber))) {
                             var shape = SelectedMarkupItem.Shape;
                             if (shape != null) {
                                 shape.RemoveFromCanvy(_canvy);
                                 shape.AddToCanvy(_canvy);
                             }
                             if (!MediaElement.IsPlaying) {
                                 SelectedMarkupItem.CheckButtonsVisibility(!ShowAttachedObjects);

                                 // When editing outside is not allowed, manual markup needs the
                                 // shape inside the canvas and a frame before the last one; a null
                                 // shape leaves the flag unchanged. Otherwise only the frame check
                                 // applies.
                                 if (!_canvy.AllowEditOutsideCanvy) {
                                     if (SelectedMarkupItem.Shape != null) {                            
                                         var shapeRect = SelectedMarkupItem.Shape.BoundingRectangle;
                                         var canvyRect = _canvy.BoundingRectangle;                            
                                         SelectedMarkupItem.CanDoManualMarkup = canvyRect.Contains(shapeRect) &&
                                                                                FrameNumber <
                                                                                MediaElement.VideoFile.DurationFrames -
                                                                                1;
                                     }
                                 }
                                 else {
                                     SelectedMarkupItem.CanDoManualMarkup = FrameNumber <
                                                                            MediaElement.VideoFile.DurationFrames - 1;
                                 }
                             }
                         }
                     }
                }
            }
        }

        void UpdateHotspotLayout()
        {
            // Each call replaces the layout's map with a fresh composite taken from the data
            // model.
            _markupLayout.HotspotMarkup = _dataModel.GetCompositeHotspot();
        }

        void UpdateOnTimeLayout()
        {
            // Each call replaces the layout's on-time map with a fresh composite taken from the
            // data model.
            _markupLayout.OnTimeMarkup = _dataModel.GetCompositeOnTime();
        }


        public void AddItem(MarkupItem markupItem)
        {
            // The undo of the object's delete may have put its container back already.
            if (DataModel[markupItem.ID] == null) {
                // The timeline is reached through the item's element, map and section, so
                // MarkupElement must be set.
                DataModel.AddMarkupTimeline(markupItem.MarkupElement.MarkupMap.MarkupSection.MarkupTimeline);
            }
            // Only the hotspot map is refreshed here.
            _container.Add(markupItem);
            UpdateHotspotLayout();
        }

        /// <summary>
        /// Removes the item's timeline from the model and the item from the container, then
        /// rebuilds both maps; MarkupSection must be set.
        /// </summary>
        public void RemoveItem(MarkupItem markupItem)
        {
            DataModel.RemoveMarkupTimeline(markupItem.MarkupSection.MarkupTimeline);
            _container.Remove(markupItem.ID);
            UpdateHotspotLayout();
            UpdateOnTimeLayout();
        }        

        #endregion
    }
}
