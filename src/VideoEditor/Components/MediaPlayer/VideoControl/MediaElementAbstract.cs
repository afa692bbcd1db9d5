using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using Emgu.CV;
using Emgu.CV.Structure;
using VideoEditor.Model;

namespace VideoEditor.Components.MediaPlayer.VideoControl
{
    /// <summary>
    /// The player behind the video viewer: it plays VideoFile, keeps VideoFile.CurrentVideoFrame in
    /// step with the frame it shows and puts what it shows into Elements.
    /// </summary>
    public abstract class MediaElementAbstract : INotifyPropertyChanged
    {
        public abstract VideoFile VideoFile { get; set; }

        public abstract bool IsPlaying { get; set; }

        public abstract double SpeedRatio { get; set; }

        public abstract bool IsMuted { get; set; }

        public abstract BitmapSource ImageSource { get; protected set; }

        /// <summary>
        /// The visuals the view shows for the player.
        /// </summary>
        public abstract List<FrameworkElement> Elements { get; protected set; }

        /// <summary>
        /// The frame shown now, for tracking; null where the player gives no frames.
        /// </summary>
        public virtual Image<Bgr, byte> EmguImage
        {
            get { return null; }
        }

        public abstract event EventHandler MediaChanged;

        /// <summary>
        /// Raised once the player has opened its VideoFile.
        /// </summary>
        public event EventHandler Initialized;

        public abstract void Play();

        public abstract void Pause();

        public abstract void Stop();

        /// <summary>
        /// Pauses only while the video plays.
        /// </summary>
        public void SoftPause()
        {
            if (IsPlaying)
                Pause();
        }

        public abstract WriteableBitmap GetImage(int width, int height);

        /// <summary>
        /// Shows the required frame.
        /// </summary>
        protected abstract void UpdatePosition(int requiredFrame);

        protected void OnInitialized()
        {
            if (Initialized != null)
                Initialized(this, EventArgs.Empty);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
