/*
 * Starts a project upload. It pauses the main video and puts the upload window into its
 * in-progress state: black heading, update disabled, progress shown, cancel enabled. It then hands
 * the model to ServiceApi, which does the upload.
 */
using System.Windows;
using System.Windows.Media;

using VideoEditor.UI.Dialogs;

namespace VideoEditor
{
    public sealed class StartUploadCommand : ModelCommandBase<UploadWindowModel>
    {
        public StartUploadCommand(UploadWindowModel model)
            : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            Model.MainModel.PauseVideo();

            Model.HeadMessage = ReservedStatics.blo("jOSP^[VQXÝ¿\u0099");
            Model.HeadMessageBrush = Brushes.Black;
            Model.EnabledUpdate = false;
            Model.ProgressVisibility = Visibility.Visible;
            Model.EnabledCancel = true;

            ServiceApi.Instance.UploadProject(Model);
        }
    }
}
