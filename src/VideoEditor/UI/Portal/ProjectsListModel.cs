using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using VideoEditor.Common;

namespace VideoEditor.UI.Portal
{
    /// <summary>
    /// The projects window's model. The program names no portal request that lists a user's
    /// projects, so the list starts empty.
    /// </summary>
    public sealed class ProjectsListModel : ModelBase
    {
        private ProjectData _currentProjectData;

        public ProjectsListModel(MainWindowModel mainModel, Window currentWindow, ProjectsWindowMode mode)
        {
            MainModel = mainModel;
            CurrentWindow = currentWindow;
            Mode = mode;
            ProjectsList = new ObservableCollection<ProjectData>();
            OpenProjectPropertiesCommand = new OpenProjectPropertiesCommand(this);
        }

        public MainWindowModel MainModel { get; private set; }

        public Window CurrentWindow { get; private set; }

        public ProjectsWindowMode Mode { get; private set; }

        public ObservableCollection<ProjectData> ProjectsList { get; private set; }

        /// <summary>The project selected in the list.</summary>
        public ProjectData CurrentProjectData
        {
            get { return _currentProjectData; }
            set
            {
                _currentProjectData = value;
                OnPropertyChanged("CurrentProjectData");
            }
        }

        public ICommand OpenProjectPropertiesCommand { get; private set; }
    }
}
