/*
 * Pauses playback, then starts a process from the localized help string through ProcessStartInfo,
 * so help opens outside the editor.
 */
using System.Diagnostics;
using VideoEditor.Resources;

namespace VideoEditor.Commands
{
    public sealed class ShowHelpCommand : EditorCommand<MainWindowModel>
    {
        public ShowHelpCommand(MainWindowModel model) : base(model)
        {}

        public override void Execute(object parameter)
        {
            Model.PauseVideo();
            var processStartInfo = new ProcessStartInfo(LocalizedStrings.LnkHelp);
            Process.Start(processStartInfo);
        }
    }
}
