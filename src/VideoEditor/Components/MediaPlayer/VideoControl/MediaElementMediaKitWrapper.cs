/*
 * Wraps a WPFMediaKit MediaUriElement as a MediaElementAbstract and keeps the player's position
 * and the VideoFile's current frame in step. The player is created lazily when Elements is first
 * read. The VideoFile setter subscribes to the file and loads it once the player exists. The
 * player pushes its MediaPosition, in 100-ns units, into CurrentMediaPosition, which turns it into
 * a frame number and writes that to VideoFile.CurrentVideoFrame. A frame set from outside seeks
 * the player and sets _skipChange so the resulting position report is not written back. Loading is
 * bracketed by BeginLoad and EndLoad property notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WPFMediaKit.DirectShow.Controls;
using WPFMediaKit.DirectShow.MediaPlayers;
using VideoEditor.Model;
using VideoEditor.Model.GumModel;
using System.Windows.Media;

namespace VideoEditor.Components.MediaPlayer.VideoControl
{
    public sealed class MediaElementMediaKitWrapper : MediaElementAbstract, IDisposable
    {
        public delegate void UpdatePositionDelegate(uint position);

        private bool _isPlaying;
        private InteropBitmap _source;

        private VideoFile _videoFile;

        private MediaUriElement _player;

        public override BitmapSource ImageSource
        {
            get { return _source; }

            protected set
            {
                if (_source != value)
                {
                    // A value that is not an InteropBitmap is stored as null, and the change is
                    // still raised.
                    _source = value as InteropBitmap;
                    OnPropertyChanged("ImageSource");
                }
            }
        }

        public override bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                if (_isPlaying != value)
                {

                    _isPlaying = value;

                    OnPropertyChanged("IsPlaying");
                }
            }
        }

        public override VideoFile VideoFile
        {
            get { return _videoFile; }
            set
            {
                // The old file is unsubscribed and the new one subscribed, so only the current
                // file drives seeks. MediaChanged is raised even when the file is set to null.
                if (_videoFile != value)
                {
                    if (_videoFile != null)
                    {
                        _videoFile.PropertyChanged -= VideoFilePropertyChanged;
                    }

                    _videoFile = value;

                    if (_videoFile != null)
                    {
                        _videoFile.PropertyChanged += VideoFilePropertyChanged;
                        InitializeCapture();
                    }

                    OnPropertyChanged("VideoFile");

                    if (MediaChanged != null)
                        MediaChanged(this, new EventArgs());
                }
            }
        }

        public Dispatcher Dispatcher { get; set; }

        public override double SpeedRatio
        {
            get
            {
                // Before the player exists the ratio reads as 0 and writes are dropped.
                if (_player == null)
                    return 0;

                return _player.SpeedRatio;
            }
            set
            {
                if (_player != null)
                {

                    if (Math.Abs(_player.SpeedRatio - value) > double.Epsilon)
                    {
                        _player.SpeedRatio = value;
                    }
                }
            }
        }

        public override bool IsMuted
        {
            // Any volume below double.Epsilon counts as muted, including a volume of 0 set outside
            // IsMuted.
            get { return _player != null && _player.Volume < double.Epsilon; }
            set
            {
                if (_player != null)
                {
                    if (value)
                    {
                        // Muting twice keeps the volume saved by the first.
                        if (!IsMuted)
                        {
                            _prevVolume = _player.Volume;
                        }
                        _player.Volume = 0;
                    }
                    else
                    {
                        // Unmuting restores the volume saved at the last mute, or the player's
                        // initial volume if there was no mute.
                        _player.Volume = _prevVolume;
                    }
                }
            }
        }

        /// <summary>
        /// Player position in 100-ns units, written by the OneWayToSource binding set in
        /// InitializeCapture.
        /// </summary>
        private long _currentMediaPosition;
        public long CurrentMediaPosition
        {
            get { return _currentMediaPosition; }
            set
            {
                // A change is ignored once, right after CurrentFrameChanged seeks the player, so
                // the position the player reports for that seek does not write a frame back into
                // VideoFile; the position itself is still kept for the next comparison.
                if (_currentMediaPosition != value && !_skipChange)
                {
                    // Converts 100-ns units to frames. Example: 20,000,000 (2 s) at 25 fps gives
                    // 2e7 × 25 × 1e-7 = 50.
                    CurrentFrame = (int) Math.Round(value*VideoFile.FrameRate*0.0000001);
                    // A jump backwards that lands within the first second of frames is taken as
                    // the looping player wrapping past the end: playback pauses and the file goes
                    // to frame 0. Example: at 25 fps, dropping from 10 s to 0.2 s gives frame 5 <
                    // 25. CurrentFrame keeps 5, so CurrentFrameChanged sees a difference and seeks
                    // the player to 0.
                    if (_currentMediaPosition > value && CurrentFrame < VideoFile.FrameRate)
                    {
                        Pause();
                        _currentMediaPosition = value;
                        VideoFile.CurrentVideoFrame = 0;
                    }
                    else
                    {
                        _currentMediaPosition = value;
                        // CurrentFrame already holds this frame, so CurrentFrameChanged finds no
                        // difference and does not seek back.
                        VideoFile.CurrentVideoFrame = CurrentFrame;
                    }
                }
                else
                {
                    // An equal value leaves a pending skip in place for the next real change.
                    if (_skipChange)
                    {
                        _skipChange = false;
                        _currentMediaPosition = value;
                    }
                }
            }
        }

        /// <summary>
        /// Last frame derived from the player's position. CurrentFrameChanged compares it with the
        /// file's frame to tell outside changes from ones this class made.
        /// </summary>
        public int CurrentFrame { get; set; }
        private bool _skipChange;

        void VideoFilePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CurrentVideoFrame":
                    CurrentFrameChanged();
                    break;
                case "Uri":
                    InitializeCapture();
                    break;
            }
        }

        private readonly DispatcherTimer _timer;

        private double _prevVolume = 0.5;

        public MediaElementMediaKitWrapper()
        {
            // Ticks every 40 ms, 25 times a second, once enabled.
            _timer = new DispatcherTimer { IsEnabled = false, Interval = new TimeSpan(0, 0, 0, 0, 40) };
            _timer.Tick += TimerTick;
        }

        public void Dispose()
        {
            if (_timer.IsEnabled)
            {
                _timer.Stop();
            }

            // Unhooks what the VideoFile setter and CreatePlayer hooked.
            if (_videoFile != null)
            {
                _videoFile.PropertyChanged -= VideoFilePropertyChanged;
            }

            if (_player != null)
            {
                _player.MediaOpened -= PlayerMediaOpened;
                _player.MediaFailed -= PlayerMediaFailed;
                _player.MediaEnded -= PlayerMediaEnded;
            }
        }

        private void InitializeCapture()
        {
            // Without a player nothing loads yet; CreatePlayer calls this again once the player
            // exists.
            if (_player == null)
                return;

            Stop();

            // EndLoad follows on a zero duration, or later from PlayerMediaOpened or
            // PlayerMediaFailed.
            OnPropertyChanged("BeginLoad");
            
            if (VideoFile.Duration == TimeSpan.Zero)
            {
                OnPropertyChanged("EndLoad");
                return;
            }
            _player.Source = VideoFile.Uri;

            // OneWayToSource makes the player the writer of CurrentMediaPosition; this class never
            // pushes a position back through the binding.
            var binding = new Binding("CurrentMediaPosition")
                {
                    Source = this,
                    Mode = BindingMode.OneWayToSource
                };
            _player.SetBinding(MediaUriElement.MediaPositionProperty, binding);

        }

        private void PlayerMediaFailed(object sender, MediaFailedEventArgs e)
        {
            OnPropertyChanged("EndLoad");
        }

        private void PlayerMediaOpened(object sender, RoutedEventArgs e)
        {
            OnPropertyChanged("EndLoad");
        }

        private void CurrentFrameChanged()
        {
            if (_player != null && CurrentFrame != VideoFile.CurrentVideoFrame)
            {
                // Converts a frame to 100-ns units. Example: frame 50 at 25 fps gives 50 × 1e7 /
                // 25 = 20,000,000.
                long time = (long) (VideoFile.CurrentVideoFrame*1e7/VideoFile.FrameRate);
                _player.MediaPosition = time;
                // Marks the next position report from the player as this seek's echo, which
                // CurrentMediaPosition then skips.
                _skipChange = true;
            }
        }

        private void TimerTick(object sender, EventArgs e)
        {
        }

        public override void Play()
        {
            if (_player != null)
            {
                _player.Play();
                IsPlaying = true;
            }
        }

        public override void Pause()
        {
            if (_player != null)
            {
                _player.Pause();
                IsPlaying = false;
            }
        }

        public override void Stop()
        {
            if (_player != null)
            {
                _player.Stop();
                IsPlaying = false;
            }
        }

        protected override void UpdatePosition(int requiredFrame)
        {

        }

        /// <summary>
        /// Scales the current image into a width by height, 96-dpi Pbgra32 bitmap and returns a
        /// writable copy; it returns null while there is no image.
        /// </summary>
        public override WriteableBitmap GetImage(int width, int height)
        {
            if (ImageSource == null)
                return null;

            var dv = new DrawingVisual();
            var renderBitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);

            using (var ctx = dv.RenderOpen())
            {
                ctx.DrawImage(ImageSource, new Rect(0, 0, width, height));
            }

            renderBitmap.Render(dv);

            var wb = new WriteableBitmap(renderBitmap);
            return wb;
        }

        public override event EventHandler MediaChanged;

        private List<FrameworkElement> _elements;

        public override List<FrameworkElement> Elements
        {
            get
            {
                // A missing or empty element list is rebuilt by creating a new player.
                if (_elements == null || _elements.Count == 0)
                {
                    CreatePlayer();
                }

                return _elements;
            }
            protected set
            {
                if (_elements != value)
                {
                    _elements = value;
                    OnPropertyChanged("Elements");
                }
            }
        }

        private void CreatePlayer()
        {
            // Loop makes playback wrap at the end, which CurrentMediaPosition treats as reaching
            // frame 0.
            _player = new MediaUriElement
                          {
                              PreferedPositionFormat = MediaPositionFormat.Frame,
                              Loop = true,
                              LoadedBehavior = MediaState.Pause,
                              VideoRenderer = VideoRendererType.VideoMixingRenderer9
                          };

            _player.BeginInit();
            _player.EndInit();

            // Starts the saved volume from the player's default, so unmuting before any mute keeps
            // that level.
            _prevVolume = _player.Volume;

            _player.MediaOpened += PlayerMediaOpened;
            _player.MediaFailed += PlayerMediaFailed;
            _player.MediaEnded += PlayerMediaEnded;
            var elements = new List<FrameworkElement> { _player };

            // Set through the property so a PropertyChanged for Elements is raised for the new
            // player.
            Elements = elements;

            // A VideoFile set before the player existed is loaded now.
            if (VideoFile != null)
            {
                InitializeCapture();
            }
        }

        void PlayerMediaEnded(object sender, RoutedEventArgs e)
        {
            // At the end the player pauses and the file goes back to frame 0; CurrentFrameChanged
            // then seeks the player if CurrentFrame differs.
            Pause();
            VideoFile.CurrentVideoFrame = 0;
        }

    }
}
