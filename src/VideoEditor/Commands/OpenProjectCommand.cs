/*
 * Opens an .avsx project as an undoable command. Before opening, it offers to save unsaved
 * changes, with a save dialog when the project has no file yet. Only the first execution shows the
 * open dialog and loads the file; a later execution (redo) reuses the loaded project. Opening
 * clears the player, loads the selected video only if its file exists, swaps Model.Project and
 * refreshes the markup timeline. Undo does the same with the project that was open before. A fresh
 * instance then takes over Model.OpenProjectCommand, so this one stays in the undo history with
 * its own state.
 */
using System;
using System.Windows;
using Microsoft.Windows.Controls;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

namespace VideoEditor.Commands
{
    public sealed class OpenProjectCommand : EditorCommand<MainWindowModel>
    {
        private Model.ProjectModel _project;
        private Model.ProjectModel _projectLast = null;
        private bool _firstRun = true;

        public OpenProjectCommand(MainWindowModel model)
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
            // The last save folder is the starting folder for both dialogs. When no folder was
            // saved, a subfolder of the user's documents folder is used instead.
            string lastPath = Log.SettingsProject.Instance.LastSavePath;
            if (String.IsNullOrEmpty(lastPath))
            {
                lastPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal)+"\\TordeNia";
            }
            if (Model.Project.IsChanged)
            {
                // No is the default button. No skips saving and goes on to open, and Cancel stops
                // below.
                var dialogResult = MessageBox.Show(App.Current.MainWindow, 
                    VideoEditor.Resources.LocalizedStrings.QSaveCurrent, 
                    "Open project", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.No);
                if(dialogResult == MessageBoxResult.Yes)
                {
                    string fileName = Model.Project.LocalFile;

                    // An empty LocalFile means the project was never saved, so the user must pick
                    // a path first.
                    if(String.IsNullOrEmpty(fileName))
                    {
                        var dlg = new Microsoft.Win32.SaveFileDialog()
                        {
                             FileName = Model.Project.FileName,
                             Filter = "Avsx files (*.avsx)|*.avsx",
                             Title = "Save project file",
                             InitialDirectory = lastPath
                        };

                        var result = dlg.ShowDialog();
                        if (result.Value == true)
                        {
                            fileName = dlg.FileName;
                        }
                        else
                        {
                            // Cancelling the save dialog stops the whole open. Nothing has changed
                            // and _firstRun is still true.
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

            // The outgoing project is kept for undo. CanUnExecute depends on it being set.
            _projectLast = Model.Project;
            // Only the first run asks for a file. Redo reaches this method with _firstRun false
            // and opens the _project loaded before.
            if (_firstRun)
            {
                _firstRun = false;
                var dlg = new Microsoft.Win32.OpenFileDialog()
                {
                    Filter = "Avsx files (*.avsx)|*.avsx",
                    Title = "Open project file",
                    InitialDirectory = lastPath
                };

                var result = dlg.ShowDialog();

                // A dialog closed without a choice returns false. A new instance takes over, and
                // this one can no longer execute, because _firstRun is now false and _project is
                // null.
                if (result.Value == false)
                {
                    Model.OpenProjectCommand = new OpenProjectCommand(Model);
                    return;
                }
                string fileName = dlg.FileName;
                var project = new Model.ProjectModel();
                // If the load fails, the method returns and the current project stays open.
                if (!project.Load(fileName))
                {
                    return;
                }
                _project = project;
            }

            // The player is emptied first. It gets the selected video only if that file exists on
            // disk.
            Model.VideoViewerModel.MediaPlayerModel.MediaElement.VideoFile = null;
                
            if (_project.Videos.SelectedItem != null)
            {
                
                // A missing video file only shows a message. The project still opens with an empty
                // player.
                if (!System.IO.File.Exists(_project.Videos.SelectedItem.Uri.LocalPath))
                {
                    MessageBox.Show(App.Current.MainWindow, 
                                            "The video file was not found: " + _project.Videos.SelectedItem.Uri.LocalPath, 
                                            "Open project",MessageBoxButton.OK,
                                            MessageBoxImage.Asterisk, MessageBoxResult.OK);
                }
                else
                {
                    Model.VideoViewerModel.MediaPlayerModel.MediaElement.VideoFile = _project.Videos.SelectedItem;
                }
                    
            }
            else
                Model.VideoViewerModel.MediaPlayerModel.MediaElement.VideoFile = null;
            // The project is swapped only after the player is set, and the markup timeline is then
            // rebuilt from it.
            Model.Project = _project;

            Model.MarkupTimelineModel.Update();

            // just force that property changed event occures
            Model.OnPropertyChanged("ProjectName");
            Model.OpenProjectCommand = new OpenProjectCommand(Model);
        }


        /// <summary>
        /// True before the first run, while the dialog is still to come, or once a project has
        /// loaded, so that redo can reopen it.
        /// </summary>
        public override bool CanExecute()
        {
            return _firstRun || _project != null;
        }

        public override bool CanUnExecute()
        {
            return _projectLast != null;
        }

        /// <summary>
        /// Undo repeats the opening steps with the previous project, including the check for the
        /// video file.
        /// </summary>
        protected override void UnExecuteCore()
        {
            Model.VideoViewerModel.MediaPlayerModel.MediaElement.VideoFile = null;

            if (_projectLast.Videos.SelectedItem != null)
            {
                if (!System.IO.File.Exists(_projectLast.Videos.SelectedItem.Uri.LocalPath))
                {
                    MessageBox.Show(App.Current.MainWindow,
                                            "The video file was not found: " + _projectLast.Videos.SelectedItem.Uri.LocalPath,
                                            "Open project", MessageBoxButton.OK,
                                            MessageBoxImage.Asterisk, MessageBoxResult.OK);
                }
                else
                {
                    Model.VideoViewerModel.MediaPlayerModel.MediaElement.VideoFile = _projectLast.Videos.SelectedItem;
                }

            }
            else
                Model.VideoViewerModel.MediaPlayerModel.MediaElement.VideoFile = null;
            Model.Project = _projectLast;

            Model.MarkupTimelineModel.Update();
        }
    }
}
