/*
 * Pauses playback and opens the current user's portal address joined with a localized link through
 * the shell's default handler. The command is enabled only when a project has a selected video.
 */
namespace VideoEditor.Commands
{
    using System.Diagnostics;

    using VideoEditor.Resources;

    public class GoToVideoPortalCommand : EditorCommand<MainWindowModel>
    {
        public GoToVideoPortalCommand(MainWindowModel model)
            : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            Model.PauseVideo();
            
            Process.Start(App.CurrentUser.PortalAddress + LocalizedStrings.LnkVideoPortal); 
        }

        public override bool CanExecute(object parameter)
        {
            // Without a model or an open project there is no video list to check.
            if (Model == null || Model.Project == null)
            {
                return false;
            }

            return Model.Project.Videos.SelectedItem != null;
        }
    }
}
