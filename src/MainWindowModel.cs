using System.Windows.Input;
using GuiLabs.Undo;
using VideoEditor.Commands;
using VideoEditor.Common;
using VideoEditor.UI.Dialogs;

namespace VideoEditor
{
    /// <summary>
    /// The model of the main window: the open project, the undo history, the commands the window
    /// binds and the state the commands share.
    /// </summary>
    public sealed partial class MainWindowModel : ModelBase
    {
        public MainWindowModel(MainWindow mainWindow)
        {
            MainWindow = mainWindow;
            ActionManager = new ActionManager();
            ProgressDialogModel = new ProgressDialogModel();

            UndoCommand = new UndoCommand(this);
            RedoCommand = new RedoCommand(this);
            InitializeVideo();
            InitializePortal();
            InitializeMarkup();
            InitializeObjects();
            InitializeProject();
            InitializeLicence();
            InitializeUpload();
            InitializeMisc();
            InitializeDialogs();
        }

        #region Properties

        public MainWindow MainWindow { get; private set; }

        public ActionManager ActionManager { get; private set; }

        public ProgressDialogModel ProgressDialogModel { get; private set; }

        private bool _showRegServComment;

        /// <summary>Whether the widgets popup is open.</summary>
        public bool ShowRegServComment
        {
            get { return _showRegServComment; }
            set
            {
                _showRegServComment = value;
                OnPropertyChanged("ShowRegServComment");
            }
        }

        #endregion

        #region Commands

        public ICommand UndoCommand { get; private set; }

        public ICommand RedoCommand { get; private set; }

        #endregion

        /// <summary>Pauses the video before a command changes the project.</summary>
        public void PauseVideo()
        {
            EventControllerFactory.GetController(this).RaiseEvent(
                typeof(Components.MediaPlayer.StopVideoPlayingHandler), this, System.EventArgs.Empty);
        }
    }
}
