/*
 * Pauses playback and shows the property window modally over the main window, bound to whatever
 * parameter the command was given. It is enabled only while a project with a selected video
 * exists.
 */
using System.Windows;
using VideoEditor.UI.Dialogs;

namespace VideoEditor.Commands
{
    public class ChangeProjectSettingsCommand : EditorCommand<MainWindowModel>
    {
        public ChangeProjectSettingsCommand(MainWindowModel model)
            : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            Model.PauseVideo();
            PropertyWindow window = new PropertyWindow
                                        {
                                            Owner = Model.MainWindow,
                                            DataContext = parameter,
                                        };

            // ShowDialog blocks until the window closes; nothing is recorded for undo.
            window.ShowDialog();
        }

        public override bool CanExecute(object parameter)
        {
            return
                Model.Project != null &&
                Model.Project.Videos.SelectedItem != null;
        }
    }
}
