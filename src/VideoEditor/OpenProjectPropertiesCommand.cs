/*
 * Opens a DownloadWindow showing the current project's properties, with a new
 * ProjectPropertiesModel built from the list model. Each command instance tracks one window, and a
 * second Execute restores and focuses it while it is still loaded. CanExecute requires the user to
 * be online and a current project to exist.
 */
using System.Windows;
using VideoEditor.UI.Portal;

namespace VideoEditor
{
    public sealed class OpenProjectPropertiesCommand : ModelCommandBase<ProjectsListModel>
    {
        private DownloadWindow _currentWindow;

        public OpenProjectPropertiesCommand(ProjectsListModel model)
            : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            // The model is built before the reuse check, so when an open window is reused it keeps
            // its earlier DataContext and this model is dropped.
            var prModel = new ProjectPropertiesModel(Model.MainModel);
            prModel.CurrentProjectData = Model.CurrentProjectData;
            prModel.PortalAddress = Model.MainModel.User.PortalAddress;
            prModel.ProgressVisibility = Visibility.Collapsed;
            prModel.DestAvsxName = Model.CurrentProjectData.AvsxPath;
            prModel.DestFlvName = Model.CurrentProjectData.FlvPath;
            prModel.Mode = Model.Mode;
            prModel.ParentModel = Model;
            // Once the tracked window is no longer loaded, a new window replaces it.
            if (_currentWindow != null && _currentWindow.IsLoaded)
            {
                if (_currentWindow.WindowState != WindowState.Normal)
                {
                    _currentWindow.WindowState = WindowState.Normal;
                }
                _currentWindow.Focus();
                return;
            }
            // Owned by the list's window, so it stays above that window; Show opens it without
            // blocking.
            _currentWindow = new DownloadWindow { DataContext = prModel, Owner = Model.CurrentWindow };
            _currentWindow.Show();
        }

        public override bool CanExecute(object parameter)
        {
            return Model.MainModel.User.IsOnline && Model.CurrentProjectData != null;
        }
    }
}
