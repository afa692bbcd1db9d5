/*
 * Puts WPF's MediaElement behind the player abstraction. The element is the only thing shown and
 * draws itself, and playback, speed and muting go straight to it. While it plays, a 40 ms timer
 * turns the player's position into a frame number and writes it to VideoFile.CurrentVideoFrame.
 * When that property is changed from elsewhere, the player seeks to the new frame instead.
 * _currentFrame holds the frame both directions last agreed on, so a value the timer writes back
 * does not send the player seeking again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using VideoEditor.Components.MediaPlayer.VideoControl;
using VideoEditor.Model;

namespace VideoEditor.Components.MediaPlayer
{
    /// <summary>
    /// Plays the video with WPF's MediaElement (the codecs of Windows Media Player).
    /// </summary>
    public sealed class MediaElementWrapper : MediaElementAbstract
    {
        private readonly MediaElement _player;

        /// <summary>
        /// Follows the player's position into VideoFile.CurrentVideoFrame while it plays.
        /// </summary>
        private readonly DispatcherTimer _timer;

        private VideoFile _videoFile;
        private List<FrameworkElement> _elements;
        private bool _isPlaying;

        /// <summary>
        /// The frame the player is at.
        /// </summary>
        private int _currentFrame;

        public MediaElementWrapper()
        {
            // Manual states let Play, Pause and Stop alone drive the player; scrubbing makes a
            // seek while paused show the new frame.
            _player = new MediaElement
                          {
                              LoadedBehavior = MediaState.Manual,
                              UnloadedBehavior = MediaState.Manual,
                              ScrubbingEnabled = true,
                              Stretch = Stretch.Fill
                          };
            _player.MediaOpened += PlayerMediaOpened;
            _player.MediaEnded += PlayerMediaEnded;

            // Polls the player 25 times a second, since MediaElement raises no event as its
            // position moves.
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(40) };
            _timer.Tick += TimerTick;

            Elements = new List<FrameworkElement> { _player };
        }

        public override VideoFile VideoFile
        {
            get { return _videoFile; }
            set
            {
                if (_videoFile == value)
                    return;

                // Playback stops before the file is swapped, and the old file's change events are
                // dropped so they no longer move this player.
                Stop();
                if (_videoFile != null)
                    _videoFile.PropertyChanged -= VideoFilePropertyChanged;

                _videoFile = value;

                if (_videoFile != null)
                    _videoFile.PropertyChanged += VideoFilePropertyChanged;

                OnPropertyChanged("VideoFile");
                if (MediaChanged != null)
                    MediaChanged(this, EventArgs.Empty);

                OpenMedia();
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
            get { return _player.SpeedRatio; }
            set { _player.SpeedRatio = value; }
        }

        public override bool IsMuted
        {
            get { return _player.IsMuted; }
            set { _player.IsMuted = value; }
        }

        /// <summary>
        /// The player draws itself; it gives no bitmap.
        /// </summary>
        public override BitmapSource ImageSource { get; protected set; }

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

        public override event EventHandler MediaChanged;

        public override void Play()
        {
            // With no file there is no source to play.
            if (_videoFile == null)
                return;
            _player.Play();
            IsPlaying = true;
            _timer.Start();
        }

        public override void Pause()
        {
            _timer.Stop();
            _player.Pause();
            IsPlaying = false;
        }

        public override void Stop()
        {
            _timer.Stop();
            _player.Stop();
            IsPlaying = false;
        }

        /// <summary>
        /// Renders the player into a new width×height Pbgra32 bitmap at 96 DPI.
        /// </summary>
        public override WriteableBitmap GetImage(int width, int height)
        {
            var visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                // The player is painted through a VisualBrush stretched to the requested size, so
                // the bitmap holds what the element is showing.
                context.DrawRectangle(new VisualBrush(_player), null, new Rect(0, 0, width, height));
            }
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return new WriteableBitmap(bitmap);
        }

        protected override void UpdatePosition(int requiredFrame)
        {
            // Without a file or a positive frame rate a frame cannot be turned into time, so the
            // request is ignored.
            if (_videoFile == null || _videoFile.FrameRate <= 0)
                return;
            // Frame to time: frame 50 at 25 fps is 2 s. _currentFrame takes the frame first, as
            // the one the player now stands on.
            _currentFrame = requiredFrame;
            _player.Position = TimeSpan.FromSeconds(requiredFrame / _videoFile.FrameRate);
        }

        private void OpenMedia()
        {
            // A new source counts from frame 0 until MediaOpened seeks to the file's own frame.
            _currentFrame = 0;
            _player.Source = _videoFile == null ? null : _videoFile.Uri;
            // A manual player opens its source once it is played or paused.
            if (_videoFile != null)
                _player.Pause();
        }

        private void PlayerMediaOpened(object sender, RoutedEventArgs e)
        {
            // Opening is asynchronous, so the seek to the file's current frame and OnInitialized
            // wait for this event.
            UpdatePosition(_videoFile.CurrentVideoFrame);
            OnInitialized();
        }

        /// <summary>
        /// At the end the video stops and goes back to its first frame.
        /// </summary>
        private void PlayerMediaEnded(object sender, RoutedEventArgs e)
        {
            // Setting frame 0 reaches VideoFilePropertyChanged, which seeks the player back to the
            // start unless _currentFrame is already 0.
            Pause();
            _videoFile.CurrentVideoFrame = 0;
        }

        private void TimerTick(object sender, EventArgs e)
        {
            // Time to frame, rounded: 2.03 s at 25 fps is 50.75, so frame 51. _currentFrame is set
            // before the VideoFile, so the change event this raises matches it and does not seek
            // the player back.
            _currentFrame = (int) Math.Round(_player.Position.TotalSeconds * _videoFile.FrameRate);
            _videoFile.CurrentVideoFrame = _currentFrame;
        }

        private void VideoFilePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CurrentVideoFrame":
                    if (_videoFile.CurrentVideoFrame != _currentFrame)
                        UpdatePosition(_videoFile.CurrentVideoFrame);
                    break;
                case "Uri":
                    // A new source is reopened; stopping first halts the timer so it does not read
                    // the position of the media being replaced.
                    Stop();
                    OpenMedia();
                    break;
            }
        }
    }
}
