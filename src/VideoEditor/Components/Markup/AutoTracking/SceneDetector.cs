namespace VideoEditor.Components.Markup.AutoTracking
{
    /// <summary>
    /// Tells whether the picture changed as a whole between the previous and the current frame
    /// (a cut), by the correlation of the two frames.
    /// </summary>
    public sealed class SceneDetector
    {
        #region Data members

        private readonly TrackingData _data;

        #endregion

        #region Constructors and Destructors

        public SceneDetector(TrackingData data)
        {
            _data = data;
        }

        #endregion

        #region Properties

        public bool SceneChanged { get; private set; }

        #endregion

        #region Public methods

        public void Process()
        {
            SceneChanged = Calc.Correlation(_data.Frame2, _data.Frame1).Correlation < _data.SceneChangeThreshold;
        }

        #endregion
    }
}
