/*
 * Pauses the video, then opens the purchase address with Process.Start. The address is built by
 * filling a format string with App.BuyUrl and the user's login; any failure is logged and
 * swallowed.
 */
using System;
using System.Diagnostics;
using VideoEditor;
using VideoEditor.Log;

namespace VideoEditor
{
    public sealed class OpenBuyPageCommand : ModelCommandBase<MainWindowModel>
    {
        public OpenBuyPageCommand(MainWindowModel model) : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            Model.PauseVideo();
            try
            {
                Process.Start(string.Format(ReservedStatics.blo("D\u000FB\0ZR^VS\u0002D\u000EB"), App.BuyUrl, Model.User.Login));
            }
            catch (Exception exc)
            {
                VideoEditorLog.WriteException(exc);
            }
        }
    }
}
