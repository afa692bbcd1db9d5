/*
 * Runs the application update: it pauses playback, hands the main window model to the shared
 * Updater, and then starts the update with true.
 */
using VideoEditor.Update;

// ReSharper disable CheckNamespace

namespace VideoEditor.Commands
// ReSharper restore CheckNamespace
{
    public class UpdateCommand : EditorCommand<MainWindowModel>
    {
        public UpdateCommand(MainWindowModel model) : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            Model.PauseVideo();
            // Assigned first, so the model is already set on the Updater when DoBeginUpdate runs.
            Updater.Instance.MainWindowModel = Model;
            Updater.Instance.DoBeginUpdate(true);
        }
    }
}
