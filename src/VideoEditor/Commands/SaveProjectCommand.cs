/*
 * Saves the current project after pausing playback. It writes to the project's existing local
 * file, or asks for a path with a save dialog that starts in the last used folder. After saving it
 * raises a ProjectName change and stores the chosen folder in the project settings.
 */
using System.IO;
using System.Windows;
using Microsoft.Win32;
using VideoEditor.Log;
using VideoEditor.Model;

namespace VideoEditor.Commands
{
    public sealed class SaveProjectCommand : EditorCommand<MainWindowModel>
    {
        public SaveProjectCommand(MainWindowModel model)
            : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            Model.PauseVideo();
            string savePath = Model.Project.LocalFile;
            // A project with no local file has not been saved yet, so the user picks a path.
            if (string.IsNullOrEmpty(savePath))
            {
                var saveFileDialog = new SaveFileDialog
                                         {
                                             FileName = Model.Project.FileName,
                                             Filter = "Avsx files (*.avsx)|*.avsx",
                                             Title = "Save project file",
                                             InitialDirectory = SettingsProject.Instance.LastSavePath
                                         };
                bool? dialogResult = saveFileDialog.ShowDialog();
                // A cancelled dialog returns here before anything is saved or stored in the
                // settings.
                if (dialogResult.Value)
                {
                    savePath = saveFileDialog.FileName;
                }
                else
                {
                    return;
                }
            }

            Model.Project.Save(savePath, true);
            // Raised so bindings re-read the project name after the save.
            Model.OnPropertyChanged("ProjectName");
            // The folder is stored so the next save dialog opens in it.
            SettingsProject.Instance.LastSavePath = Path.GetDirectoryName(savePath);
            SettingsProject.Save();
        }

        public override bool CanExecute(object parameter)
        {
            // Saving is disabled while the project has no videos.
            return Model != null && Model.Project != null && Model.Project.Videos.Count != 0;
        }
    }
}
