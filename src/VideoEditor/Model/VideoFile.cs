using System;
using System.Collections.Generic;
using System.Windows;
using VideoEditor.Common;
using VideoEditor.Components.Markup.Components.Interop;

namespace VideoEditor.Model
{
    /// <summary>
    /// A video of the project: its file, its frame rate and length, and the frames of markup the
    /// project file stores for it.
    /// </summary>
    public sealed partial class VideoFile : ModelBase, IFrameNumberChanger
    {
        private int _currentVideoFrame;
        private Uri _uri;

        public VideoFile(int id)
        {
            ID = id;
            Frames = new List<Frame>();
            InfoParameters = new List<InfoParametersRecord>();
        }

        public int ID { get; private set; }

        /// <summary>
        /// Setting the file reads its frame rate, length, size and media information.
        /// </summary>
        public Uri Uri
        {
            get { return _uri; }
            set
            {
                _uri = value;
                ReadMediaInfo();
                OnPropertyChanged("Uri");
            }
        }

        public double FrameRate { get; set; }

        public int DurationFrames { get; set; }

        /// <summary>
        /// Zero while the frame rate is unknown.
        /// </summary>
        public TimeSpan Duration
        {
            get { return FrameRate > 0 ? TimeSpan.FromSeconds(DurationFrames / FrameRate) : TimeSpan.Zero; }
        }

        public Size Size { get; private set; }

        public int CurrentVideoFrame
        {
            get { return _currentVideoFrame; }
            set
            {
                if (_currentVideoFrame == value)
                    return;
                _currentVideoFrame = value;
                OnPropertyChanged("CurrentVideoFrame");
            }
        }

        public List<Frame> Frames { get; private set; }

        public List<InfoParametersRecord> InfoParameters { get; private set; }
    }
}
