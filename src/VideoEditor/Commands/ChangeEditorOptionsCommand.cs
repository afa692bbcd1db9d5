using Microsoft.Windows.Controls;
using VideoEditor.Resources;

namespace VideoEditor.Commands
{
    public class ChangeEditorOptionsCommand : EditorCommand<MainWindowModel>
    {
        public ChangeEditorOptionsCommand(MainWindowModel model)
            : base(model)
        {

        }

        public override void Execute(object parameter)
        {
            // Playback is paused first so the video does not keep running behind the modal message
            // box.
            Model.PauseVideo();
            MessageBox.Show(Model.MainWindow, LocalizedStrings.MsgNotImlemented, "TordeNia Editor",
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk,
                            System.Windows.MessageBoxResult.OK);
        }

        /// <summary>
        /// Enabled only while a project is open and a video in it is selected; each link is
        /// null-checked in order to avoid a null dereference.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return Model != null && Model.Project != null &&
                   Model.Project.Videos.SelectedItem != null;
        }
    }
}
