/*
 * Pauses video playback, then passes the support link from the localized resources to
 * Process.Start to open it.
 */
using System.Diagnostics;

namespace VideoEditor.Commands
{
    public sealed class GoToSupportCommand : EditorCommand<MainWindowModel>
    {
        public GoToSupportCommand(MainWindowModel model)
            : base(model)
        {

        }

        public override void Execute(object parameter)
        {
            Model.PauseVideo();

            Process.Start(VideoEditor.Resources.LocalizedStrings.LnkSupport);
        }
    }
}
