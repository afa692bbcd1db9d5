/*
 * Replaces the open project with a fresh, empty one as an undoable action. Execute pauses
 * playback, keeps the current project, runs the base Execute, and records this instance with the
 * ActionManager. ExecuteCore first offers to save when the project is changed or has a selected
 * video with a URI. Yes saves, asking for a path if there is none. Cancel, or cancelling that save
 * dialog, stops the command. No discards the project. UnExecuteCore puts back the kept project and
 * its selected video.
 */
using System.Windows;
using Microsoft.Win32;
using Microsoft.Windows.Controls;
using VideoEditor.Model;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

// ReSharper disable CheckNamespace
namespace VideoEditor.Commands
// ReSharper restore CheckNamespace
{
    public sealed class NewProjectCommand : EditorCommand<MainWindowModel>
    {
        /// <summary>
        /// The project this command replaced, which UnExecuteCore restores.
        /// </summary>
        private ProjectModel _project;
        #region ctor
        public NewProjectCommand(MainWindowModel model) : base(model)
        {
        }
        #endregion ctor

        public override void Execute(object parameter)
        {
            Model.PauseVideo();

            _project = Model.Project;
            base.Execute(parameter);
            Model.ActionManager.RecordAction(this);
        }

        protected override void ExecuteCore()
        {
            // && binds tighter than ||, so the test reads: changed, or a selected video that has a
            // URI.
            if (Model.Project.IsChanged ||
                Model.Project.Videos.SelectedItem != null && Model.Project.Videos.SelectedItem.Uri != null)
            {
                MessageBoxResult res = MessageBox.Show(System.Windows.Application.Current.MainWindow,
                                                       Resources.LocalizedStrings.QSaveCurrent, "New project",
                                                       MessageBoxButton.YesNoCancel, MessageBoxImage.Question,
                                                       MessageBoxResult.No);
                if (res == MessageBoxResult.Yes)
                {
                    string path = Model.Project.LocalFile;
                    if (string.IsNullOrEmpty(path))
                    {
                        var fileDialog = new SaveFileDialog
                                             {
                                                 FileName = Model.Project.FileName,
                                                 Filter = "Avsx files (*.avsx)|*.avsx",
                                                 Title = "Save project file"
                                             };
                        bool? dialogRes = fileDialog.ShowDialog();
                        if (dialogRes != null && dialogRes.Value)
                        {
                            path = fileDialog.FileName;
                        }
                        else
                        {
                            // Cancelling the save dialog stops the whole command and keeps the
                            // current project open.
                            return;
                        }
                    }
                    Model.Project.Save(path, true);
                    Model.OnPropertyChanged("ProjectName");
                }

                // No skips both branches and goes on to replace the project unsaved.
                if (res == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            // Set again so that _project holds the project as it is just before the replacement.
            _project = Model.Project;
            Model.VideoViewerModel.MediaPlayerModel.MediaElement.VideoFile = null;
            // The name comes from ProjectId; for example, ProjectId 3 gives NewProject3.avsx.
            var newProject = new ProjectModel {FileName = string.Format("NewProject{0}.avsx", Model.ProjectId)};
            newProject.CheckProject();
            Model.Project = newProject;
            // A fresh instance takes this one's place because this instance now sits in the undo
            // history.
            Model.NewProjectCommand = new NewProjectCommand(Model);
            Model.OnPropertyChanged("ProjectName");
        }


        protected override void UnExecuteCore()
        {
            Model.VideoViewerModel.MediaPlayerModel.MediaElement.VideoFile = _project == null ? null : _project.Videos.SelectedItem;
            Model.Project = _project;
        }
    }
}
