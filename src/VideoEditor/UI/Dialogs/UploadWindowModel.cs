using VideoEditor.Common;

namespace VideoEditor.UI.Dialogs
{
    /// <summary>
    /// The upload window's model, with the members ServerInteractionModule reads and sets.
    /// </summary>
    public class UploadWindowModel : ModelBase
    {
        private double _progressValue;

        public string ProjectTitle { get; set; }

        public string AvsFile { get; set; }

        public string VideoFile { get; set; }

        /// <summary>Size of the video in kilobytes.</summary>
        public long VideoSize { get; set; }

        public bool IsPrivate { get; set; }

        /// <summary>Whether the portal already holds the video, so it is not sent again.</summary>
        public bool FlvExist { get; set; }

        public double ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                OnPropertyChanged("ProgressValue");
            }
        }
    }
}
