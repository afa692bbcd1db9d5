using System.Windows.Input;
using VideoEditor.Commands;
using VideoEditor.UI.Portal;
using VideoEditor.UI.Service;

namespace VideoEditor
{
    /// <summary>
    /// The upload of the project to the video portal and the portal's projects window.
    /// </summary>
    public sealed partial class MainWindowModel
    {
        private void InitializeUpload()
        {
            SendProjectToWebCommand = new SendProjectToWebCommand(this);
            GoToVideoPortalCommand = new GoToVideoPortalCommand(this);
            DownloadProjectCommand = new DownloadProjectCommand(this);
            DeleteProjectCommand = new DeleteProjectCommand(this);
            ShowProjectsCommand = new RelayCommand(p => ShowProjects(), p => User.IsOnline);
            ShareProjectCommand = new ShareProjectCommand(this);
        }

        #region Upload commands

        public SendProjectToWebCommand SendProjectToWebCommand { get; private set; }

        /// <summary>
        /// Opens the project's page on the portal, from the upload and the projects windows.
        /// </summary>
        public ICommand ShareProjectCommand { get; private set; }

        public ICommand GoToVideoPortalCommand { get; private set; }

        public ICommand DownloadProjectCommand { get; private set; }

        public ICommand DeleteProjectCommand { get; private set; }

        public ICommand ShowProjectsCommand { get; private set; }

        #endregion

        private void ShowProjects()
        {
            var window = new ProjectsWindow { Owner = MainWindow };
            window.DataContext = new ProjectsListModel(this, window, ProjectsWindowMode.Download);
            window.Show();
        }
    }
}
