/*
 * Follows a user-selected region across video frames for automatic markup. SelectRect stores the
 * area in canvas coordinates; InitializeCore, when ReInitialize is set, converts it to image
 * pixels and starts ObjectTracker on the current frame; each ProcessNextCore call feeds the next
 * frame and converts the tracker's rectangle back into ObjectBoundingBox in canvas coordinates.
 * The conversions scale by the ratio of image size to Canvy's actual size, so MediaElement and
 * Canvy must both be set before initializing or processing. On a missing frame or a tracker error,
 * tracking is stopped through the view model and the previous box is restored.
 */
namespace VideoEditor.Components.Markup.Components.AutoMarkup
{
    using System;
    using System.Drawing;
    using System.Windows;
    using VideoEditor.Components.Markup.Components.ViewModel;
    using VideoEditor.Components.Markup.Drawing;
    using VideoEditor.Components.MediaPlayer.VideoControl;
    using Point = System.Windows.Point;
    using Rectangle = System.Windows.Rect;

    public sealed class ObjectDetection
    {
        #region Fields (7)

        private readonly MarkupControlViewModel _markupControlViewModel;
        private readonly ObjectTracker _tracking;

        private bool _isEnabled;
        private MediaElementAbstract _mediaElement;
        private Rectangle _objectBoundingBox;
        private Rectangle _prevObjectBoundingBox;
        private Rectangle _rectangle;

        #endregion Fields

        #region Constructors (1)

        public ObjectDetection(MarkupControlViewModel markupControlViewModel)
        {
            _markupControlViewModel = markupControlViewModel;
            // The tracker starts with the view model's current sensitivity, and InitializeCore
            // copies it again so later changes apply when tracking is restarted.
            _tracking = new ObjectTracker(_markupControlViewModel.TrackingSensitivity);

            _isEnabled = true;
        }

        #endregion Constructors

        #region Properties (6)

        /// <summary>
        /// Initialize does nothing unless this is true; InitializeCore clears it only after the
        /// tracker has started.
        /// </summary>
        public bool ReInitialize { get; set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled == value)
                    return;
                _isEnabled = value;
            }
        }

        public MediaElementAbstract MediaElement
        {
            get { return _mediaElement; }
            set
            {
                if (_mediaElement == value)
                    return;
                _mediaElement = value;
            }
        }

        public Canvy Canvy { get; set; }

        public Rectangle ObjectBoundingBox
        {
            get { return _objectBoundingBox; }
        }

        public ObjectTracker ObjectTracker
        {
            get { return _tracking; }
        }

        #endregion Properties

        #region Methods (10)

        // Public Methods (6) 

        public void Scale(double mx, double my)
        {
            // Only the stored selection is scaled, not ObjectBoundingBox; for example mx 2 and my
            // 0.5 turn (10, 20, 30, 40) into (20, 10, 60, 20).
            _rectangle = new Rectangle(_rectangle.X*mx, _rectangle.Y*my, _rectangle.Width*mx, _rectangle.Height*my);
        }

        /// <summary>
        ///     Storing original selected area
        /// </summary>
        public void SelectRect(Rectangle rectangle)
        {
            // While detection is disabled or manual tracking is on, the earlier selection stays in
            // place.
            if (!IsEnabled) return;

            if (_markupControlViewModel.IsManualTracking) { return; }

            var selectedMarkupItem = _markupControlViewModel.SelectedMarkupItem;
            // A zero-area selection, such as a click without a drag, turns auto markup off for the
            // selected item.
            if (selectedMarkupItem != null)
                selectedMarkupItem.CanDoAutoMarkup = !(rectangle.Width*rectangle.Height == 0);

            _rectangle = rectangle;
            // The current and previous boxes both start at the selection, so a failure on the
            // first frame falls back to it.
            _objectBoundingBox = _rectangle;
            _prevObjectBoundingBox = _objectBoundingBox;
        }

        public bool Initialize()
        {
            try
            {
                // Any exception while starting is reported as false; ReInitialize is then still
                // true, so the next call tries again.
                InitializeCore();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public void InitializeCore()
        {
            if (!ReInitialize)
                return;

            _tracking.Settings.Sensitivity = _markupControlViewModel.TrackingSensitivity;
            _tracking.Initialize(MediaElement.EmguImage, TransformToImage(_rectangle));

            ReInitialize = false;
        }

        public void ProcessNext()
        {
            try
            {
                // Exceptions from a frame are swallowed here, so callers get no signal that a
                // frame failed.
                ProcessNextCore();
            }
            catch (Exception)
            {
            }
        }

        public void ProcessNextCore()
        {
            if (!IsEnabled) return;

            var emguImage = MediaElement.EmguImage;
            if (emguImage == null)
            {
                _markupControlViewModel.StopAutoTracking();
                _objectBoundingBox = _prevObjectBoundingBox;
                return;
            }

            _tracking.ProcessNext(emguImage);

            if (_tracking.HasError)
            {
                _markupControlViewModel.StopAutoTracking();
                _objectBoundingBox = _prevObjectBoundingBox;
                return;
            }

            // The old box becomes the fallback before the tracker's new rectangle, given in image
            // pixels, is converted to canvas coordinates.
            _prevObjectBoundingBox = _objectBoundingBox;
            _objectBoundingBox = TransformToScreen(_tracking.BoundingRect);
        }

        // Private Methods (4) 

        private System.Drawing.Point TransformToImage(Point point)
        {
            // Image pixels per canvas unit: an image 1280 wide on a canvas 640 wide gives xRatio
            // 2, so canvas x 100 maps to pixel 200; the int cast drops any fraction.
            var xRatio = MediaElement.EmguImage.Width/Canvy.ActualWidth;
            var yRatio = MediaElement.EmguImage.Height/Canvy.ActualHeight;

            var x = (int) (point.X*xRatio);
            var y = (int) (point.Y*yRatio);
            return new System.Drawing.Point(x, y);
        }

        private System.Drawing.Rectangle TransformToImage(Rectangle rectangle)
        {
            System.Drawing.Point p1 = TransformToImage(rectangle.Location);
            // The far corner is converted on its own and the size taken as the difference, so
            // width and height come from two truncated corners rather than from scaling the size.
            System.Drawing.Point p2 = TransformToImage(new Point(rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height));

            return new System.Drawing.Rectangle(p1.X, p1.Y, p2.X - p1.X, p2.Y - p1.Y);
        }

        private Point TransformToScreen(Point point)
        {
            // Dividing by the same ratio reverses TransformToImage, so pixel 200 on that 1280-wide
            // image returns to canvas x 100, with no rounding in this direction.
            var xRatio = MediaElement.EmguImage.Width/Canvy.ActualWidth;
            var yRatio = MediaElement.EmguImage.Height/Canvy.ActualHeight;

            var x = (point.X/xRatio);
            var y = (point.Y/yRatio);

            return new Point(x, y);
        }

        private Rectangle TransformToScreen(Rectangle rectangle)
        {
            Point p1 = TransformToScreen(rectangle.Location);
            Point p2 = TransformToScreen(new Point(rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height));

            return new Rectangle(p1.X, p1.Y, p2.X - p1.X, p2.Y - p1.Y);
        }

        #endregion Methods
    }
}
