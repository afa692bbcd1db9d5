using VideoEditor.Commands;
using VideoEditor.Log;

namespace VideoEditor
{
    /// <summary>
    /// The new, open, save and export project commands.
    /// </summary>
    public sealed partial class MainWindowModel
    {
        /// <summary>
        /// The folder a project was last saved to.
        /// </summary>
        public string LastProjectFolder
        {
            get { return SettingsProject.Instance.LastSavePath; }
        }

        private void InitializeProjectCommands()
        {
            NewProjectCommand = new NewProjectCommand(this);
            OpenProjectCommand = new OpenProjectCommand(this);
            OpenProjectHideDialogCommand = new OpenProjectHideDialogCommand(this);
            SaveProjectCommand = new SaveProjectCommand(this);
            ExportProjectInfoCommand = new ExportProjectInfoCommand(this);

            // Opens App.StartupProjectPath once the window is shown; without one nothing runs, so
            // the undo history starts empty.
            if (!string.IsNullOrEmpty(App.StartupProjectPath))
                MainWindow.Loaded += (sender, e) => OpenProjectHideDialogCommand.Execute(null);
        }
    }
}
