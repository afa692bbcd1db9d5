/*
 * Pauses playback, then shows a modal OK message box owned by the main window with the localized
 * beta-activation text and an information icon.
 */
using System.Windows;
using VideoEditor.Resources;

namespace VideoEditor.Commands
{
    public sealed class BuyCommand : EditorCommand<MainWindowModel>
    {
        public BuyCommand(MainWindowModel model) : base(model)
        {}

        public override void Execute(object parameter)
        {
            Model.PauseVideo();
			Microsoft.Windows.Controls.MessageBox.Show(Model.MainWindow, LocalizedStrings.MsgBetaActivate, "TordeNia Editor", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
        }
    }
}
