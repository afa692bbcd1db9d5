/*
 * Download-project command. When run, it pauses the video and shows a not-implemented message. It
 * is enabled only while a project with a selected video is open.
 */
using System.Windows;
using Microsoft.Windows.Controls;
using VideoEditor.Resources;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

namespace VideoEditor.Commands
{
    public class DownloadProjectCommand : EditorCommand<MainWindowModel>
    {
        public DownloadProjectCommand(MainWindowModel model)
            : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            Model.PauseVideo();
            // ReSharper disable once PossibleNullReferenceException
            MessageBox.Show(Model.MainWindow, LocalizedStrings.MsgNotImlemented, "TordeNia Editor", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
        }

        public override bool CanExecute(object parameter)
        {
            // The links are tested in order, so a null model or project disables the command
            // instead of throwing.
            return Model != null && Model.Project != null && Model.Project.Videos.SelectedItem != null;
        }
    }
}
