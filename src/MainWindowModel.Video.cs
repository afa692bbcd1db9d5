using System.Windows.Input;
using VideoEditor.Commands;
using VideoEditor.Components.VideoViewer;
using VideoEditor.Events;

namespace VideoEditor
{
    /// <summary>
    /// The video viewer and the command that opens a video into the project.
    /// </summary>
    public sealed partial class MainWindowModel
    {
        private ICommand _openVideoCommand;

        private void InitializeVideo()
        {
            VideoViewerModel = new VideoViewerModel(this);
            OpenVideoCommand = new OpenVideoCommand(this);

            EventHub eventController = EventControllerFactory.GetController(this);
            // The viewer takes the window's keys (Space plays and pauses, Ctrl with the arrows,
            // Home and End steps) from the event hub, and acts on them once they are allowed.
            MainWindow.PreviewKeyDown += (sender, e) => eventController.RaiseEvent(typeof(KeyEventHandler), sender, e);
            eventController.AddHandler(typeof(RequestPermissionHandler), (sender, e) => ((RequestPermissionArgs) e).Handled = true);
        }

        #region Properties

        public VideoViewerModel VideoViewerModel { get; private set; }

        /// <summary>
        /// A video to open without asking for it; empty asks.
        /// </summary>
        public string OpenVideoPath { get; set; }

        #endregion

        #region Commands

        /// <summary>
        /// Replaced by the command after each run, which stays in the undo history.
        /// </summary>
        public ICommand OpenVideoCommand
        {
            get { return _openVideoCommand; }
            set
            {
                _openVideoCommand = value;
                OnPropertyChanged("OpenVideoCommand");
            }
        }

        #endregion
    }
}
