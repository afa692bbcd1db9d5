/*
 * Follows a rectangular object through video frames, working on copies scaled down so both sides
 * fit within CalcImgSize. Every helper (detector, scene detector, verifier) shares the single
 * TrackingData instance. Initialize must run first with the first frame and the target rectangle.
 * Each ProcessNext then detects the object, checks how well it matches the original template,
 * smooths the position through the verifier, and re-checks the match before committing. Target
 * maps the tracked rectangle back to full-frame coordinates.
 */
namespace VideoEditor.Components.Markup.AutoTracking
{
    using System;
    using System.Drawing;
    using System.Windows;

    using Emgu.CV;
    using Emgu.CV.Structure;

    public sealed class MotionTracking : IDisposable
    {
        #region Data Members

        private readonly TrackingData _data;

        private readonly Detector _detector;

        private readonly SceneDetector _sceneDetector;

        private readonly Verifier _verifier;

        /// <summary>
        /// Set when the starting rectangle is too small. From then on, every ProcessNext reports
        /// the object as lost.
        /// </summary>
        private bool _badROI;

        private MatchResult _matchResult;

        private bool _objectLost;

        #endregion

        #region Constructors and Destructors

        public MotionTracking()
        {
            _data = new TrackingData();
            _verifier = new Verifier(_data);
            _detector = new Detector(_data);
            _sceneDetector = new SceneDetector(_data);
        }
        
        #endregion

        #region Properties

        public TrackingData TrackingData
        {
            get
            {
                return _data;
            }
        }

        public Rect Target
        {
            get
            {
                // Multiplies by Mx and My to undo the downscaling. For example, with Mx = 4, a
                // scaled X of 100 becomes 400.
                return new Rect(_data.Target.X * _data.Mx, _data.Target.Y * _data.My, _data.Target.Width * _data.Mx, _data.Target.Height * _data.My);
            }
        }

        public bool ObjectLost
        {
            get
            {
                return _objectLost;
            }
        }

        public MatchResult MatchResult
        {
            get
            {
                return _matchResult;
            }
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Only the shared TrackingData is disposed.
        /// </summary>
        public void Dispose()
        {
            if (_data != null)
            {
                _data.Dispose();
            }
        }

        public void Initialize(Image<Bgr, byte> firstFrame, Rectangle target)
        {
            _badROI = false;
            // Picks the smaller factor so both sides fit. For example, a 1920×1080 frame with a
            // CalcImgSize of 480 gets Scale = min(0.25, 0.444) = 0.25, giving 480×270.
            _data.Scale = Math.Min((double) _data.CalcImgSize / firstFrame.Width,
                (double) _data.CalcImgSize / firstFrame.Height);

            _data.Frame1 = firstFrame.Resize(_data.Scale, Emgu.CV.CvEnum.INTER.CV_INTER_LINEAR);

            // These ratios come from the resized size actually produced, not from Scale, so
            // rounding in the resize is absorbed.
            double mx = (double)firstFrame.Width / _data.Frame1.Width;
            double my = (double)firstFrame.Height / _data.Frame1.Height;
            
            _data.Mx = mx;
            _data.My = my;
            // Converts the target into scaled coordinates. With mx = my = 4, (400, 200, 80, 40)
            // becomes (100, 50, 20, 10).
            _data.Target = new Rect(target.X / mx, target.Y / my, target.Width / mx, target.Height / my);

            // The verifier is seeded before the size check, so it holds the start position even
            // for a bad ROI.
            _verifier.Add(_data.Target.Location);

            Rectangle rect = Calc.ToRectangleInteger(_data.Target);
            // A target narrower or shorter than 5 pixels on the scaled frame is rejected.
            if (rect.Width < 5 || rect.Height < 5)
            {
                _badROI = true;
                return;
            }

            // This crop is the reference template that every later correlation compares against.
            _data.ObjectImage0 = _data.Frame1.Copy(rect); 
            _data.ObjectPosition0 = _data.Target.Location;
            _data.ObjectWidth0 = _data.ObjectImage0.Width;
            _data.ObjectHeight0 = _data.ObjectImage0.Height;
            _detector.Initialize();
            // Only Initialize clears the lost flag. ProcessNext sets it but never resets it.
            _objectLost = false;    
        }

        public void ProcessNext(Image<Bgr, byte> frame)
        {
            if (_badROI)
            {
                _objectLost = true;
                return;
            }

            _data.Frame2 = frame.Resize(_data.Scale, Emgu.CV.CvEnum.INTER.CV_INTER_LINEAR);
            // Cleared so the features of this frame are filled in afresh during detection.
            _data.ObjectFeatures2 = null;

            // Detect scene change
            _sceneDetector.Process();
            _detector.MatchObject();

            // Determine correlation
            _matchResult = Calc.Correlation(_data.ObjectImage0, _data.ObjectImage2);
            // A scene change alone does not lose the object. The object is lost only when the
            // scene changed and the match correlation is below MinCorr.
            if (_sceneDetector.SceneChanged && _matchResult.Correlation < _data.MinCorr)
            {
                _objectLost = true;
                return;
            }

            System.Windows.Point newPlace = Calc.CenterMass(_data.ObjectFeatures2, Calc.ToSizeDouble(_data.Frame2.Size));
            _verifier.Add(newPlace);
            // The verifier filters the position only when the match is weak, below
            // TemplateCorrThreshold; a strong match keeps the raw position. The new point was
            // already added, so the moving average includes it.
            System.Windows.Point verifiedPlace = _matchResult.Correlation<_data.TemplateCorrThreshold ? _verifier.Check(newPlace) : newPlace;
            var verRect = new Rectangle(
                (int) verifiedPlace.X,
                (int) verifiedPlace.Y,
                _data.SelectedTemplate.Width,
                _data.SelectedTemplate.Height);

            // The verified position is checked again against the original template, because the
            // verifier may have replaced the detected position with the moving average.
            Image<Bgr, byte> verImg = _data.Frame2.Copy(verRect);
            double corrTest = Calc.Correlation(_data.ObjectImage0, verImg).Correlation;
            verImg.Dispose();
            if (corrTest < _data.MinCorr)
            {
                _objectLost = true;
                return;
            }

            // State is committed only after both checks pass, so a lost frame leaves Target and
            // Frame1 at the last good values.
            _data.Target = new Rect(verifiedPlace.X, verifiedPlace.Y, _data.SelectedTemplate.Width, _data.SelectedTemplate.Height);
            _data.Frame1 = _data.Frame2.Copy();
            _data.ObjectFeatures1 = _data.ObjectFeatures2;
            _data.FrameIndex++;
        }

        #endregion
    }
}
