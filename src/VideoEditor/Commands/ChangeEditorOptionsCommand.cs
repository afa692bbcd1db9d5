using VideoEditor.UI.Dialogs;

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
            // Playback is paused first so the video does not keep running behind the modal options
            // window.
            Model.PauseVideo();
            // The window sets the model's View, which the marker image needs as soon as
            // MainWindowModel reads the live values.
            var options = new EditorOptionsViewModel();
            var window = new EditorOptionsWindow(options) { Owner = Model.MainWindow };
            options.MainWindowModel = Model;
            window.ShowDialog();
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
