/*
 * Pauses playback and shows a localized not-implemented message instead of deleting anything.
 */
using System.Windows;
using VideoEditor.Resources;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

namespace VideoEditor.Commands {
    public class DeleteProjectCommand : EditorCommand<MainWindowModel> {

		public DeleteProjectCommand(MainWindowModel model) : base(model) { }

		public override void Execute(object parameter) {
			Model.PauseVideo();
            MessageBox.Show(Model.MainWindow,LocalizedStrings.MsgNotImlemented, "TordeNia Editor",
                                MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
		}

		/// <summary>
		/// Enabled only with a model, an open project and a selected video.
		/// </summary>
		public override bool CanExecute(object parameter) {
            return Model != null && Model.Project != null && Model.Project.Videos.SelectedItem != null;
		}
	}

}
