/*
 * Opens the project at App.StartupProjectPath as an undoable command, without an open dialog. It
 * first offers to save unsaved changes, in the same way as the regular open command but with no
 * starting folder for the save dialog. Process swaps the player's video and Model.Project and
 * refreshes the markup. Undo runs Process with the project that was open before. Afterwards
 * Model.OpenProjectCommand becomes a regular OpenProjectCommand, so later opens use the file
 * dialog.
 */
using System;
using System.Windows;
using Microsoft.Windows.Controls;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

namespace VideoEditor.Commands
{
    public class OpenProjectHideDialogCommand : EditorCommand<MainWindowModel>
    {
        private Model.ProjectModel _project;
        private Model.ProjectModel _projectLast = null;
        private bool _firstRun = true;

        public OpenProjectHideDialogCommand(MainWindowModel model)
            : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            Model.PauseVideo();
            base.Execute(parameter);

            // record action for undo\redo if command was executed successfully
            Model.ActionManager.RecordAction(this);
        }

        protected override void ExecuteCore()
        {
            if (Model.Project.IsChanged)
            {
                var dialogResult = MessageBox.Show(App.Current.MainWindow, 
                    VideoEditor.Resources.LocalizedStrings.QSaveCurrent, 
                    "Open project", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.No);
                if(dialogResult == MessageBoxResult.Yes)
                {
                    string fileName = Model.Project.LocalFile;

                    if(String.IsNullOrEmpty(fileName))
                    {
                        var dlg = new Microsoft.Win32.SaveFileDialog()
                        {
                             FileName = Model.Project.FileName,
                             Filter = "Avsx files (*.avsx)|*.avsx",
                             Title = "Save project file"
                        };

                        var result = dlg.ShowDialog();
                        if (result.Value == true)
                        {
                            fileName = dlg.FileName;
                        }
                        else
                        {
                            // Cancelling the save dialog stops the open before _projectLast is
                            // set, so nothing can be undone.
                            return;
                        }
                    }

                    Model.Project.Save(fileName, true);
                }

                if (dialogResult == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            Model.ShowRegServComment = false;

            // The outgoing project is stored before the startup path is checked. An undo after an
            // early return therefore restores the same project.
            _projectLast = Model.Project;
            _firstRun = false;

            // With no startup project, only the regular open command is installed, and the current
            // project stays.
            if (String.IsNullOrEmpty(App.StartupProjectPath))
            {
                Model.OpenProjectCommand = new OpenProjectCommand(Model);
                return;
            }

            var projectPath = App.StartupProjectPath;
            var createdProject = new Model.ProjectModel();
            // If the load fails, the method returns before Process, so the model keeps its current
            // project.
            if (!createdProject.Load(projectPath))
            {
                return;
            }

            _project = createdProject;
            Process(_project);

            // just force that property changed event occures
            Model.OnPropertyChanged("ProjectName");
            // After the startup project is opened, the regular dialog-based command takes over for
            // later opens.
            Model.OpenProjectCommand = new OpenProjectCommand(Model);
        }

        /// <summary>
        /// Undo is possible only once the open went past the save question; a cancel leaves no
        /// previous project to go back to.
        /// </summary>
        public override bool CanUnExecute()
        {
            return _projectLast != null;
        }

        protected override void UnExecuteCore()
        {
            Process(_projectLast);
        }

        /// <summary>
        /// Clears the player, then sets it to the project's selected video without checking that
        /// the file exists. It assigns the project and rebuilds the markup view. A null project
        /// leaves the player empty and sets Model.Project to null.
        /// </summary>
        private void Process(Model.ProjectModel project)
        {
            Model.VideoViewerModel.MediaPlayerModel.MediaElement.VideoFile = null;

            Model.VideoViewerModel.MediaPlayerModel.MediaElement.VideoFile = project != null ? project.Videos.SelectedItem : null;
            Model.Project = project;

            Model.MarkupControlViewModel.UpdateMarkup();
        }
    }
}
