namespace VideoEditor.Components.Markup.Components.AutoMarkup
{
    using System.Drawing;
    using System.Windows;
    using Emgu.CV;
    using Emgu.CV.Structure;
    using VideoEditor.Components.Markup.AutoTracking;

    /// <summary>
    /// Follows one object across frames for ObjectDetection; MotionTracking does the work.
    /// BoundingRect is in the coordinates of the frames it is given.
    /// </summary>
    public sealed class ObjectTracker
    {
        #region Fields (1)

        private MotionTracking _motionTracking;

        #endregion Fields

        #region Constructors (1)

        public ObjectTracker(double sensitivity)
        {
            Settings = new TrackerSettings { Sensitivity = sensitivity };
        }

        #endregion Constructors

        #region Properties (3)

        /// <summary>
        /// Sensitivity is how much the object's look may change before it counts as lost: the
        /// tracking stops below a correlation of 1 - Sensitivity.
        /// </summary>
        public TrackerSettings Settings { get; private set; }

        public bool HasError { get; private set; }

        public Rect BoundingRect { get; private set; }

        #endregion Properties

        #region Methods (2)

        /// <summary>
        /// Starts over with the object inside rectangle on image.
        /// </summary>
        public void Initialize(Image<Bgr, byte> image, Rectangle rectangle)
        {
            if (_motionTracking != null)
                _motionTracking.Dispose();

            _motionTracking = new MotionTracking();
            _motionTracking.TrackingData.MinCorr = 1 - Settings.Sensitivity;
            _motionTracking.Initialize(image, rectangle);

            HasError = false;
            BoundingRect = _motionTracking.Target;
        }

        public void ProcessNext(Image<Bgr, byte> image)
        {
            _motionTracking.ProcessNext(image);

            HasError = _motionTracking.ObjectLost;
            BoundingRect = _motionTracking.Target;
        }

        #endregion Methods

        public sealed class TrackerSettings
        {
            public double Sensitivity { get; set; }
        }
    }
}
