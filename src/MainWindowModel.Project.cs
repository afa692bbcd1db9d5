using System.IO;
using System.Windows.Input;
using VideoEditor.Commands;
using VideoEditor.Model;

namespace VideoEditor
{
    /// <summary>
    /// The open project and the commands that make, open and save projects.
    /// </summary>
    public sealed partial class MainWindowModel
    {
        private ProjectModel _project;
        private int _projectId;
        private ICommand _newProjectCommand;
        private ICommand _openProjectCommand;

        /// <summary>
        /// Starts with a new, empty project.
        /// </summary>
        private void InitializeProject()
        {
            var project = new ProjectModel { FileName = string.Format("NewProject{0}.avsx", ProjectId) };
            project.CheckProject();
            Project = project;

            SaveAsProjectCommand = new SaveAsProjectCommand(this);
            InitializeProjectCommands();
        }

        #region Properties

        /// <summary>
        /// Setting another project tells the other parts through ProjectChangedHandler.
        /// </summary>
        public ProjectModel Project
        {
            get { return _project; }
            set
            {
                _project = value;
                OnPropertyChanged("Project");
                OnPropertyChanged("ProjectName");
                EventControllerFactory.GetController(this).RaiseEvent(typeof(ProjectChangedHandler), this, new ProjectChangedArgs());
            }
        }

        public string ProjectName
        {
            get { return _project == null ? string.Empty : _project.FileName; }
        }

        /// <summary>
        /// The number for the name of the next new project: each read gives the next one.
        /// </summary>
        public int ProjectId
        {
            get { return ++_projectId; }
        }

        /// <summary>
        /// The size of the project's file in bytes; 0 while it has none.
        /// </summary>
        public long ProjectFileSize
        {
            get { return _project != null && File.Exists(_project.LocalFile) ? new FileInfo(_project.LocalFile).Length : 0; }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Replaced by the command after each run, which stays in the undo history.
        /// </summary>
        public ICommand NewProjectCommand
        {
            get { return _newProjectCommand; }
            set
            {
                _newProjectCommand = value;
                OnPropertyChanged("NewProjectCommand");
            }
        }

        /// <summary>
        /// Replaced by the command after each run, which stays in the undo history.
        /// </summary>
        public ICommand OpenProjectCommand
        {
            get { return _openProjectCommand; }
            set
            {
                _openProjectCommand = value;
                OnPropertyChanged("OpenProjectCommand");
            }
        }

        /// <summary>
        /// Opens App.StartupProjectPath at start-up.
        /// </summary>
        public ICommand OpenProjectHideDialogCommand { get; private set; }

        public ICommand SaveProjectCommand { get; private set; }

        public ICommand SaveAsProjectCommand { get; private set; }

        public ICommand ExportProjectInfoCommand { get; private set; }

        #endregion
    }
}
