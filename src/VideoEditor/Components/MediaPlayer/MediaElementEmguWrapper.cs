/*
 * Shows a video frame by frame from Emgu CV's Capture. Each frame read becomes a Bgr24
 * BitmapSource, and an Image element built in the constructor and bound to ImageSource displays
 * it. Positioning goes through UpdatePosition, which reads the next frame straight on and seeks
 * first for any other frame. During playback a DispatcherTimer and a Stopwatch work out which
 * frame the elapsed time has reached, and the code reads forward to it. _capturedFrame is shared
 * by all these paths: it tells the next read whether a seek is needed, and it lets
 * VideoFilePropertyChanged ignore the frame numbers TimerTick writes back into the VideoFile.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using VideoEditor.Components.MediaPlayer.VideoControl;
using VideoEditor.Log;
using VideoEditor.Model;

namespace VideoEditor.Components.MediaPlayer
{
    /// <summary>
    /// Plays the video by reading its frames with Emgu CV's Capture and showing each as a bitmap;
    /// it plays no sound.
    /// </summary>
    public sealed class MediaElementEmguWrapper : MediaElementAbstract
    {
        /// <summary>
        /// Each tick works out from _playTime which frame is due, so late ticks skip frames rather
        /// than slowing the video.
        /// </summary>
        private readonly DispatcherTimer _timer;
        private readonly Stopwatch _playTime = new Stopwatch();

        private Capture _capture;
        private VideoFile _videoFile;
        private Image<Bgr, byte> _emguImage;
        private BitmapSource _imageSource;
        private List<FrameworkElement> _elements;
        private bool _isPlaying;
        /// <summary>
        /// Only kept for the IsMuted property; no code here reads it.
        /// </summary>
        private bool _isMuted;
        private double _speedRatio = 1;

        /// <summary>
        /// The frame held in _emguImage; -1 before the first.
        /// </summary>
        private int _capturedFrame = -1;

        /// <summary>
        /// The frame playing started from, at _playTime zero.
        /// </summary>
        private int _playStartFrame;

        public MediaElementEmguWrapper()
        {
            _timer = new DispatcherTimer();
            _timer.Tick += TimerTick;

            var image = new Image { Stretch = Stretch.Fill };
            // The binding follows ImageSource through the PropertyChanged raised in its setter, so
            // each frame shown replaces the picture.
            image.SetBinding(Image.SourceProperty, new Binding("ImageSource") { Source = this });
            Elements = new List<FrameworkElement> { image };
        }

        public override VideoFile VideoFile
        {
            get { return _videoFile; }
            set
            {
                if (_videoFile == value)
                    return;

                // Playback halts before the capture is replaced; a timer still running after a
                // failed open would call QueryFrame on a null capture.
                Stop();
                if (_videoFile != null)
                    _videoFile.PropertyChanged -= VideoFilePropertyChanged;

                _videoFile = value;

                if (_videoFile != null)
                    _videoFile.PropertyChanged += VideoFilePropertyChanged;

                OnPropertyChanged("VideoFile");
                if (MediaChanged != null)
                    MediaChanged(this, EventArgs.Empty);

                InitializeCapture();
            }
        }

        public override bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                if (_isPlaying == value)
                    return;
                _isPlaying = value;
                OnPropertyChanged("IsPlaying");
            }
        }

        public override double SpeedRatio
        {
            get { return _speedRatio; }
            set
            {
                _speedRatio = value;
                // While playing, timing restarts from the frame shown, so the new speed applies
                // only from now on; otherwise _playStartFrame plus the whole elapsed time at the
                // new ratio would make the picture jump.
                if (IsPlaying)
                    StartTimer();
            }
        }

        public override bool IsMuted
        {
            get { return _isMuted; }
            set { _isMuted = value; }
        }

        public override BitmapSource ImageSource
        {
            get { return _imageSource; }
            protected set
            {
                if (_imageSource == value)
                    return;
                _imageSource = value;
                OnPropertyChanged("ImageSource");
            }
        }

        public override List<FrameworkElement> Elements
        {
            get { return _elements; }
            protected set
            {
                if (_elements == value)
                    return;
                _elements = value;
                OnPropertyChanged("Elements");
            }
        }

        public override Image<Bgr, byte> EmguImage
        {
            get { return _emguImage; }
        }

        public override event EventHandler MediaChanged;

        public override void Play()
        {
            if (_capture == null)
                return;
            IsPlaying = true;
            StartTimer();
        }

        public override void Pause()
        {
            _timer.Stop();
            IsPlaying = false;
        }

        public override void Stop()
        {
            // Stopping is only pausing here: the frame shown and the VideoFile position stay where
            // they are.
            Pause();
        }

        /// <summary>
        /// Scales the current frame into a new width×height Pbgra32 bitmap at 96 DPI; null while
        /// no frame is shown.
        /// </summary>
        public override WriteableBitmap GetImage(int width, int height)
        {
            if (ImageSource == null)
                return null;

            var visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                // The frame is stretched to the requested size whatever its own proportions.
                context.DrawImage(ImageSource, new Rect(0, 0, width, height));
            }
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return new WriteableBitmap(bitmap);
        }

        protected override void UpdatePosition(int requiredFrame)
        {
            // Without a capture (no file, or opening failed) nothing is read and _capturedFrame
            // keeps its value.
            if (_capture == null)
                return;

            // Frames are read one after another; any other frame is sought first.
            if (requiredFrame != _capturedFrame + 1)
                _capture.SetCaptureProperty(CAP_PROP.CV_CAP_PROP_POS_FRAMES, requiredFrame);
            // Example: with frame 41 shown, a request for 42 reads straight on, while a request
            // for 10 or 43 seeks first.
            ShowFrame(_capture.QueryFrame(), requiredFrame);
        }

        private void InitializeCapture()
        {
            if (_capture != null)
            {
                _capture.Dispose();
                _capture = null;
            }
            // Resetting to -1 makes the first request for frame 0 a plain read with no seek, since
            // 0 equals -1 + 1.
            _capturedFrame = -1;
            _emguImage = null;
            ImageSource = null;

            if (_videoFile == null || _videoFile.Uri == null)
                return;

            // An opening error is logged and leaves _capture null, so Play and UpdatePosition do
            // nothing and OnInitialized is not raised.
            try
            {
                _capture = new Capture(_videoFile.Uri.LocalPath);
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
                return;
            }

            // The first frame shown is the one the VideoFile already stands at, so a reopened file
            // keeps its position.
            UpdatePosition(_videoFile.CurrentVideoFrame);
            OnInitialized();
        }

        private void ShowFrame(Image<Bgr, byte> frame, int frameNumber)
        {
            // The frame number is taken even when the read failed, so later sequential reads and
            // the timer count from there while the old picture stays on screen.
            _capturedFrame = frameNumber;
            if (frame == null)
                return;

            _emguImage = frame;
            byte[] pixels = frame.Bytes;
            // The stride is the byte count of one row: a 640×480 frame of 921,600 bytes gives
            // 1,920 bytes a row, three per pixel.
            ImageSource = BitmapSource.Create(frame.Width, frame.Height, 96, 96, PixelFormats.Bgr24, null,
                                              pixels, pixels.Length / frame.Height);
        }

        private void VideoFilePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CurrentVideoFrame":
                    // A frame set from outside (stepping, the timeline) is sought and shown.
                    if (_videoFile.CurrentVideoFrame != _capturedFrame)
                    {
                        // TimerTick writes back the frame it has just shown, which equals
                        // _capturedFrame and is ignored here; any other value is sought, and a
                        // running playback is retimed from it so it does not jump back.
                        UpdatePosition(_videoFile.CurrentVideoFrame);
                        if (IsPlaying)
                            StartTimer();
                    }
                    break;
                case "Uri":
                    // A new source needs a new capture; playback halts first for the same reason
                    // as in the VideoFile setter.
                    Stop();
                    InitializeCapture();
                    break;
            }
        }

        /// <summary>
        /// Plays on from the frame shown: each tick shows the frame the time played has reached
        /// at the speed set, reading past the frames in between.
        /// </summary>
        private void StartTimer()
        {
            // A missing or zero frame rate falls back to 25 fps. The interval is one frame's time
            // at the current speed but never under 10 ms: 25 fps at speed 1 gives 40 ms, and at
            // speed 8 the 5 ms becomes 10.
            double framesPerSecond = _videoFile.FrameRate > 0 ? _videoFile.FrameRate : 25;
            // Timing counts from the frame shown now, at zero elapsed time.
            _playStartFrame = _capturedFrame;
            _playTime.Restart();
            _timer.Interval = TimeSpan.FromMilliseconds(Math.Max(10, 1000 / (framesPerSecond * _speedRatio)));
            _timer.Start();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            double framesPerSecond = _videoFile.FrameRate > 0 ? _videoFile.FrameRate : 25;
            // The frame due is the start frame plus the whole frames elapsed at the speed set:
            // started at 100, 0.5 s later at 25 fps and speed 2, it is 100 + 25 = 125. Ticks
            // before a new frame is due return early.
            var frameNumber = _playStartFrame + (int) (_playTime.Elapsed.TotalSeconds * framesPerSecond * _speedRatio);
            if (frameNumber <= _capturedFrame)
                return;

            Image<Bgr, byte> frame = null;
            // The frames in between are read one QueryFrame each and dropped, and _capturedFrame
            // counts each one; only the last is shown. A null read ends the loop.
            while (_capturedFrame < frameNumber)
            {
                frame = _capture.QueryFrame();
                _capturedFrame++;
                if (frame == null)
                    break;
            }

            // At the end the video stops and goes back to its first frame.
            if (frame == null || (_videoFile.DurationFrames > 0 && _capturedFrame >= _videoFile.DurationFrames))
            {
                Pause();
                // Setting frame 0 reaches VideoFilePropertyChanged, which seeks the capture back
                // and shows the first frame; IsPlaying is already false, so no timer is restarted.
                _videoFile.CurrentVideoFrame = 0;
                return;
            }

            ShowFrame(frame, _capturedFrame);
            // This value equals _capturedFrame, so the property change it raises is not sought
            // again.
            _videoFile.CurrentVideoFrame = _capturedFrame;
        }
    }
}
