/*
 * View-model state for one markup item on the video canvas: its ActiveObject, the editable figure
 * drawn for that object's content, and the position and visibility of the item's button panel.
 * UpdateAttachedObjects builds a figure for popup, sidebar and image content from fractions of the
 * canvas size, and hooks the figure's move and resize events to write its new geometry back into
 * the content as fractions. CheckButtonsVisibility hides the button panel while it overlaps that
 * figure and pins it hidden through HasImmutableVisibility, so other Visibility writes are ignored
 * until the pin is released. HideItem and ShowItem raise RemoveShape and AddShape for whoever owns
 * Shape.
 */
namespace VideoEditor.Components.Markup.Components.ViewModel
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using VideoEditor.Components.Markup.Components.AutoMarkup;
    using VideoEditor.Components.Markup.Drawing;
    using VideoEditor.Components.Markup.Types;
    using VideoEditor.Model.ActiveObjectModel;

    public sealed class MarkupItem : ViewModelBase
    {
        #region Fields (14)

        private ActiveObject _activeObject;
        private Thickness _anchor;
        private CanvyFigure _attachedContent;
        private bool _canDoAutoMarkup;
        private bool _canDoManualMarkup;
        private bool _hasActiveObject;
        private bool _isEnabled;
        private bool _isOnTime;

        private MarkupControlViewModel _markupControlViewModel;
        private MarkupSection _markupSection;
        private ObjectDetection _objectDetection;

        private Visibility _visibility;

        /// <summary>
        /// The button panel's fixed size in canvas units; ButtonsArea places a panel of this size
        /// at the stored anchor's left and top.
        /// </summary>
        public readonly double ButtonsHeight = 105;

        public readonly double ButtonsWidth = 185;

        #endregion Fields

        #region Constructors (1)

        public MarkupItem()
        {
            _isEnabled = true;
            _visibility = Visibility.Visible;
            // Both markup modes start allowed; ObjectDetection.SelectRect turns auto markup off
            // when the selection has zero area.
            _canDoAutoMarkup = true;
            _canDoManualMarkup = true;
        }

        #endregion Constructors

        #region Properties (21)

        public Rect ButtonsArea
        {
            get { return new Rect(_anchor.Left, _anchor.Top, ButtonsWidth, ButtonsHeight); }
        }

        /// <summary>
        /// While true, the Visibility setter ignores every write; CheckButtonsVisibility sets it
        /// after hiding the panel, and HideItem, ShowItem and a forced check clear it before
        /// writing Visibility.
        /// </summary>
        public bool HasImmutableVisibility { get; set; }

        public bool CanDoAutoMarkup
        {
            get { return _canDoAutoMarkup; }
            set
            {
                if (_canDoAutoMarkup == value)
                    return;
                _canDoAutoMarkup = value;
                RaisePropertyChanged(() => CanDoAutoMarkup);
            }
        }

        public bool CanDoManualMarkup
        {
            get { return _canDoManualMarkup; }
            set
            {
                if (_canDoManualMarkup == value)
                    return;
                _canDoManualMarkup = value;
                RaisePropertyChanged(() => CanDoManualMarkup);
            }
        }

        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                // The pin is tested before the equality check, so a pinned panel stays hidden even
                // when a caller asks to show it.
                if (HasImmutableVisibility)
                    return;
                if (_visibility == value)
                    return;
                _visibility = value;
                RaisePropertyChanged(() => Visibility);
            }
        }

        public MarkupControlViewModel MarkupControlViewModel
        {
            get { return _markupControlViewModel; }
            set
            {
                if (_markupControlViewModel == value)
                    return;
                _markupControlViewModel = value;
            }
        }

        public Thickness Anchor
        {
            get { return _anchor; }
            set
            {
                if (_anchor == value)
                    return;

                const double height1 = 52.5;
                const double height2 = 35;
                // The panel is centred horizontally on the given point and lifted above it: a raw
                // point (300, 200) gives left 207.5, with top 165 for a time item and 147.5
                // otherwise.
                var left = value.Left - ButtonsWidth/2;
                var top = value.Top;

                // IsOnTime is read only when the anchor is set, so changing IsOnTime later does
                // not move an anchor already stored.
                if (_isOnTime) top -= height2;
                else top -= height1;

                // Right and bottom pass through unchanged; ButtonsArea uses only left and top.
                var right = value.Right;
                var bottom = value.Bottom;
                _anchor = new Thickness(
                    left, top,
                    right, bottom);

                RaisePropertyChanged(() => Anchor);
            }
        }

        /// <summary>
        /// IsHidden and IsSelected are plain flags that raise no notification; HideItem and
        /// ShowItem always set them together.
        /// </summary>
        public bool IsHidden { get; set; }

        public Point MouseClickUI { get; set; }

        public int ID { get; set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled == value)
                    return;
                _isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        /// <summary>
        ///     Associated content we're working with
        /// </summary>
        public ActiveObject ActiveObject
        {
            get { return _activeObject; }
            set
            {
                if (_activeObject == value)
                    return;
                _activeObject = value;
                RaisePropertyChanged(() => ActiveObject);
            }
        }

        public bool AttachedContentShown { get; set; }

        /// <summary>
        ///     This content is attached to this markup item
        /// </summary>
        public CanvyFigure AttachedContent
        {
            get { return _attachedContent; }
            set
            {
                if (_attachedContent == value)
                    return;
                _attachedContent = value;
            }
        }


        public bool HasActiveObject
        {
            get { return _hasActiveObject; }
            set
            {
                if (_hasActiveObject == value)
                    return;
                _hasActiveObject = value;
                RaisePropertyChanged(() => HasActiveObject);
            }
        }

        public ObjectDetection ObjectDetection
        {
            get { return _objectDetection; }
            set
            {
                if (_objectDetection == value)
                    return;
                _objectDetection = value;
            }
        }

        public MarkupElement MarkupElement { get; set; }

        public MarkupSection MarkupSection
        {
            get { return _markupSection; }
            set
            {
                if (_markupSection == value)
                    return;
                _markupSection = value;
            }
        }

        public bool IsOnTime
        {
            get { return _isOnTime; }
            set
            {
                if (_isOnTime == value)
                    return;
                _isOnTime = value;
                RaisePropertyChanged(() => IsOnTime);
            }
        }

        public CanvyShapeBase Shape { get; set; }

        public bool IsSelected { get; set; }

        #endregion Properties

        #region Methods (7)

        // Public Methods (5) 

        public override string ToString()
        {
            // Gives, for example, Time (3) for a time item with ID 3 and ID (3) otherwise.
            return string.Format("{0} ({1})", IsOnTime ? "Time" : "ID", ID);
        }

        public void HideItem()
        {
            // The selection and hidden flags are set before RemoveShape fires, so handlers see the
            // item's final state.
            IsSelected = false;
            IsHidden = true;

            // The pin is cleared first so the Hidden write takes effect even if
            // CheckButtonsVisibility had pinned the panel.
            HasImmutableVisibility = false;
            Visibility = Visibility.Hidden;

            OnRemoveShape();
        }

        public void ShowItem()
        {
            IsSelected = true;
            IsHidden = false;

            HasImmutableVisibility = false;
            Visibility = Visibility.Visible;

            // AddShape fires last, after the item is marked selected and visible.
            OnAddShape();
        }

        /// <summary>
        ///     Updated related content attached to current item
        /// </summary>
        /// <param name="canvy">Should be same canvy as we created content which surface is measured accordingly</param>
        public void UpdateAttachedObjects(Canvy canvy)
        {
            // With no active object nothing is rebuilt, and any figure already attached stays on
            // the canvas.
            if (ActiveObject == null)
                return;

            // The old figure is taken off the canvas before a new one is built, so repeated calls
            // do not stack figures.
            if (AttachedContent != null)
                AttachedContent.RemoveFromCanvy(canvy);

            switch (ActiveObject.ContentType)
            {
                case ActiveObjectType.Popup:
                {
                    // Popup content keeps position and size as fractions of the canvas, so
                    // PositionX 0.25 on a canvas 800 wide puts the figure at x 200, and Width 0.5
                    // makes it 400 wide.
                    var fieldContent = (ActiveContentPopup) ActiveObject.Content;
                    var fieldContentCanvy = new CanvyRectangle
                    {
                        Coordinates = new Point(fieldContent.PositionX*canvy.ActualWidth,
                            fieldContent.PositionY*canvy.ActualHeight),
                        RWidth = fieldContent.Width*canvy.ActualWidth,
                        RHeight = fieldContent.Height*canvy.ActualHeight,
                        Fill = new SolidColorBrush(fieldContent.Background),
                        Stroke = new SolidColorBrush(fieldContent.Background),
                        ZIndex = 1
                    };

                    // Handle points draw above the figure, z-index 2 over 1, filled like it and
                    // outlined with the canvas stroke brush.
                    foreach (var point in fieldContentCanvy.Points)
                    {
                        point.ZIndex = 2;
                        point.Fill = fieldContentCanvy.Fill;
                        point.Stroke = canvy.Brushes.Stroke;
                    }

                    AttachedContent = fieldContentCanvy;
                    // Both handlers divide by the canvas size at the time of the event, so a
                    // figure at x 200 on a canvas now 1000 wide stores PositionX 0.2.
                    fieldContentCanvy.ShapeMoved += delegate
                    {
                        fieldContent.PositionX = fieldContentCanvy.Coordinates.X/canvy.ActualWidth;
                        fieldContent.PositionY = fieldContentCanvy.Coordinates.Y/canvy.ActualHeight;
                        fieldContent.Width = fieldContentCanvy.RWidth/canvy.ActualWidth;
                        fieldContent.Height = fieldContentCanvy.RHeight/canvy.ActualHeight;
                    };
                    // Resizing runs the same conversion as moving, since either can change both
                    // position and size.
                    fieldContentCanvy.ShapeResized += delegate
                    {
                        fieldContent.PositionX = fieldContentCanvy.Coordinates.X/canvy.ActualWidth;
                        fieldContent.PositionY = fieldContentCanvy.Coordinates.Y/canvy.ActualHeight;
                        fieldContent.Width = fieldContentCanvy.RWidth/canvy.ActualWidth;
                        fieldContent.Height = fieldContentCanvy.RHeight/canvy.ActualHeight;
                    };
                }
                    break;
                case ActiveObjectType.Sidebar:
                {
                    // A sidebar keeps a single fraction in Size: its share of the width for left
                    // and right, of the height for top and bottom.
                    var fieldContent = (ActiveContentSidebar) ActiveObject.Content;
                    var fieldContentCanvy = new CanvySidebar
                    {
                        Fill = new SolidColorBrush(fieldContent.Background),
                        Stroke = new SolidColorBrush(fieldContent.Background),
                        ZIndex = 1,
                        MaxSize = canvy.RenderSize
                    };
                    // The coordinates sit Size of the canvas in from the chosen side and halfway
                    // along the other axis; for Right with Size 0.2 on an 800 by 600 canvas this
                    // is (640, 300).
                    switch (fieldContent.Location)
                    {
                        case ActiveContentSidebarLocation.Left:
                            fieldContentCanvy.Layout = CanvyLayout.Left;
                            fieldContentCanvy.Coordinates = new Point(fieldContent.Size*canvy.ActualWidth,
                                canvy.ActualHeight/2);
                            break;
                        case ActiveContentSidebarLocation.Top:
                            fieldContentCanvy.Layout = CanvyLayout.Top;
                            fieldContentCanvy.Coordinates = new Point(canvy.ActualWidth/2,
                                fieldContent.Size*canvy.ActualHeight);
                            break;
                        case ActiveContentSidebarLocation.Right:
                            fieldContentCanvy.Layout = CanvyLayout.Right;
                            fieldContentCanvy.Coordinates = new Point(
                                canvy.ActualWidth - fieldContent.Size*canvy.ActualWidth,
                                canvy.ActualHeight/2);
                            break;
                        case ActiveContentSidebarLocation.Bottom:
                            fieldContentCanvy.Layout = CanvyLayout.Bottom;
                            fieldContentCanvy.Coordinates = new Point(canvy.ActualWidth/2,
                                canvy.ActualHeight - fieldContent.Size*canvy.ActualHeight);
                            break;
                    }

                    foreach (var point in fieldContentCanvy.Points)
                    {
                        point.ZIndex = 2;
                        point.Fill = fieldContentCanvy.Fill;
                        point.Stroke = canvy.Brushes.Stroke;
                    }

                    AttachedContent = fieldContentCanvy;
                    fieldContentCanvy.ShapeMoved += delegate
                    {
                        // Only the extent across the sidebar's side is written back, read from its
                        // bounding rectangle; a left sidebar 160 wide on an 800-wide canvas stores
                        // 0.2.
                        switch (fieldContent.Location)
                        {
                            case ActiveContentSidebarLocation.Right:
                            case ActiveContentSidebarLocation.Left:
                                fieldContent.Size = fieldContentCanvy.BoundingRectangle.Width/canvy.ActualWidth;
                                break;
                            case ActiveContentSidebarLocation.Top:
                            case ActiveContentSidebarLocation.Bottom:
                                fieldContent.Size = fieldContentCanvy.BoundingRectangle.Height/canvy.ActualHeight;
                                break;
                        }
                    };
                    // Resizing writes Size back the same way as moving.
                    fieldContentCanvy.ShapeResized += delegate
                    {
                        switch (fieldContent.Location)
                        {
                            case ActiveContentSidebarLocation.Right:
                            case ActiveContentSidebarLocation.Left:
                                fieldContent.Size = fieldContentCanvy.BoundingRectangle.Width/canvy.ActualWidth;
                                break;
                            case ActiveContentSidebarLocation.Top:
                            case ActiveContentSidebarLocation.Bottom:
                                fieldContent.Size = fieldContentCanvy.BoundingRectangle.Height/canvy.ActualHeight;
                                break;
                        }
                    };
                }
                    break;
                case ActiveObjectType.Image:
                {
                    // Image content uses the same fractional layout as popups but is drawn with
                    // the canvas's Fill2 brush instead of a colour from the content.
                    var fieldContent = (ActiveContentImage) ActiveObject.Content;
                    var fieldContentCanvy = new CanvyRectangle
                    {
                        Coordinates = new Point(fieldContent.PositionX*canvy.ActualWidth,
                            fieldContent.PositionY*canvy.ActualHeight),
                        RWidth = fieldContent.Width*canvy.ActualWidth,
                        RHeight = fieldContent.Height*canvy.ActualHeight,
                        Fill = canvy.Brushes.Fill2,
                        Stroke = canvy.Brushes.Fill2,
                        ZIndex = 1
                    };

                    foreach (var point in fieldContentCanvy.Points)
                    {
                        point.ZIndex = 2;
                        point.Fill = canvy.Brushes.Fill2;
                        point.Stroke = canvy.Brushes.Stroke;
                    }

                    AttachedContent = fieldContentCanvy;
                    fieldContentCanvy.ShapeMoved += delegate
                    {
                        fieldContent.PositionX = fieldContentCanvy.Coordinates.X/canvy.ActualWidth;
                        fieldContent.PositionY = fieldContentCanvy.Coordinates.Y/canvy.ActualHeight;
                        fieldContent.Width = fieldContentCanvy.RWidth/canvy.ActualWidth;
                        fieldContent.Height = fieldContentCanvy.RHeight/canvy.ActualHeight;
                    };
                    fieldContentCanvy.ShapeResized += delegate
                    {
                        fieldContent.PositionX = fieldContentCanvy.Coordinates.X/canvy.ActualWidth;
                        fieldContent.PositionY = fieldContentCanvy.Coordinates.Y/canvy.ActualHeight;
                        fieldContent.Width = fieldContentCanvy.RWidth/canvy.ActualWidth;
                        fieldContent.Height = fieldContentCanvy.RHeight/canvy.ActualHeight;
                    };
                }
                    break;
            }

            // The figure is drawn on the canvas and marked shown only when a content case above
            // produced one.
            if (AttachedContent != null)
            {
                AttachedContent.UpdateShape(canvy);
                AttachedContentShown = true;
            }
        }

        public void CheckButtonsVisibility(bool forceVisible = false)
        {
            // Without an attached figure the panel's visibility is left as it is.
            if (AttachedContent == null)
                return;

            var bounds = ButtonsArea;
            var content = AttachedContent.BoundingRectangle;
            // The overlap test compares the anchored panel rectangle from ButtonsArea with the
            // figure's bounding rectangle.
            var intersectsWith = content.IntersectsWith(bounds);

            // A forced check shows the panel even over the figure and releases any pin.
            if (forceVisible)
            {
                HasImmutableVisibility = false;
                Visibility = Visibility.Visible;
            }
            else
            {
                if (intersectsWith)
                {
                    // Hidden is written before the pin is set, because once HasImmutableVisibility
                    // is true the setter ignores writes.
                    Visibility = Visibility.Hidden;
                    HasImmutableVisibility = true;
                }
                else
                {
                    HasImmutableVisibility = false;
                    Visibility = Visibility.Visible;
                }
            }
        }

        // Private Methods (2) 

        private void OnRemoveShape()
        {
            // The handler is copied to a local before the null check so an unsubscribe between
            // check and call cannot leave a null delegate; the args carry the current Shape.
            var handler = RemoveShape;
            if (handler != null) handler(this, new CanvyShapeEventArgs {Shape = Shape});
        }

        private void OnAddShape()
        {
            var handler = AddShape;
            if (handler != null) handler(this, new CanvyShapeEventArgs {Shape = Shape});
        }

        #endregion Methods

        #region Events (2)

        /// <summary>
        /// Raised by HideItem and ShowItem with the item as sender.
        /// </summary>
        public event EventHandler<CanvyShapeEventArgs> RemoveShape;
        public event EventHandler<CanvyShapeEventArgs> AddShape;
        #endregion Events
    }
}
