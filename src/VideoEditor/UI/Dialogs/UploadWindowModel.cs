using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using VideoEditor.Common;
using VideoEditor.ServerInteraction;

namespace VideoEditor.UI.Dialogs
{
    /// <summary>
    /// The upload window's model: the project and video SendProjectToWebCommand hands over, the
    /// state the newer upload shows (StartUploadCommand, ServiceApi.UploadProject) and what
    /// ServerInteractionModule reads and sets.
    /// </summary>
    public class UploadWindowModel : ModelBase
    {
        private string _projectTitle;
        private string _message;
        private string _headMessage;
        private SolidColorBrush _headMessageBrush = Brushes.Black;
        private bool _enabledUpdate = true;
        private bool _enabledCancel;
        private Visibility _progressVisibility = Visibility.Collapsed;
        private double _progressValue;

        public UploadWindowModel()
        {
            StartUploadCommand = new StartUploadCommand(this);
        }

        public UploadWindow CurrentWindow { get; set; }

        public MainWindowModel MainModel { get; set; }

        public ICommand StartUploadCommand { get; private set; }

        /// <summary>The project's title on the portal; the project's file name until the user gives one.</summary>
        public string ProjectTitle
        {
            get { return _projectTitle ?? Path.GetFileNameWithoutExtension(MainModel.Project.FileName); }
            set
            {
                _projectTitle = value;
                OnPropertyChanged("ProjectTitle");
            }
        }

        public string AvsFile { get; set; }

        /// <summary>Size of the project file in kilobytes.</summary>
        public long AvsSize { get; set; }

        public string VideoFile { get; set; }

        /// <summary>Size of the video in kilobytes.</summary>
        public long VideoSize { get; set; }

        public bool IsPrivate { get; set; }

        /// <summary>Whether the portal already holds the video, so it is not sent again.</summary>
        public bool FlvExist { get; set; }

        /// <summary>The state of the connection and the result of the older upload.</summary>
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        /// <summary>The state and result of the newer upload.</summary>
        public string HeadMessage
        {
            get { return _headMessage; }
            set
            {
                _headMessage = value;
                OnPropertyChanged("HeadMessage");
            }
        }

        public SolidColorBrush HeadMessageBrush
        {
            get { return _headMessageBrush; }
            set
            {
                _headMessageBrush = value;
                OnPropertyChanged("HeadMessageBrush");
            }
        }

        /// <summary>Whether an upload can be started.</summary>
        public bool EnabledUpdate
        {
            get { return _enabledUpdate; }
            set
            {
                _enabledUpdate = value;
                OnPropertyChanged("EnabledUpdate");
            }
        }

        /// <summary>Whether a running upload can be left.</summary>
        public bool EnabledCancel
        {
            get { return _enabledCancel; }
            set
            {
                _enabledCancel = value;
                OnPropertyChanged("EnabledCancel");
            }
        }

        public Visibility ProgressVisibility
        {
            get { return _progressVisibility; }
            set
            {
                _progressVisibility = value;
                OnPropertyChanged("ProgressVisibility");
            }
        }

        public double ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                OnPropertyChanged("ProgressValue");
            }
        }

        /// <summary>The end of the newer upload, as its answer or its failure gives it.</summary>
        public void ShowUploadResult(AddProjectResult result)
        {
            ProgressVisibility = Visibility.Collapsed;
            EnabledCancel = false;
            EnabledUpdate = true;
            if (result == AddProjectResult.UploadSuccess)
            {
                ProgressValue = 100;
            }
            HeadMessageBrush = result == AddProjectResult.UploadSuccess ? Brushes.Green : Brushes.Red;
            HeadMessage = ResultMessage(result);
        }

        /// <summary>The text the upload window shows for the result of an upload.</summary>
        public static string ResultMessage(AddProjectResult result)
        {
            switch (result)
            {
                case AddProjectResult.UploadSuccess:
                    return "The project has been uploaded to the video portal.";
                case AddProjectResult.UserNotRegistered:
                    return "The video portal does not know this user.";
                case AddProjectResult.UserLoginError:
                    return "The video portal refused the login.";
                case AddProjectResult.UserNotActivatedLimitExcept:
                    return "Your account is not activated and has reached its limit of projects on the video portal.";
                case AddProjectResult.TimeoutExpired:
                    return "The video portal did not answer in time.";
                case AddProjectResult.LargeVideo:
                    return "The video is larger than 220 MB and cannot be uploaded.";
                default:
                    return "The project could not be uploaded.";
            }
        }
    }
}
