/*
 * Registers the key typed in the dialog model for the current user, appending a trailing space
 * when it lacks one, and closes the dialog window only when the key status then reads registered.
 */
using VideoEditor.Model;
using VideoEditor.Protection;
using VideoEditor.UI.Dialogs;

namespace VideoEditor.Commands
{
    public sealed class RegisterCommand : EditorCommand<RegisterKeyModel>
    {
        public RegisterCommand(RegisterKeyModel model)
            : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            string key = Model.Key;
            // "ABC" becomes "ABC "; a key that already ends with a space is passed unchanged.
            if (!key.EndsWith(" "))
            {
                key += " ";
            }
            VideoEditorData.Instance.RegisterKey(key, App.CurrentUser);

            // On any other status the window stays open, so the user can correct the key.
            if (VideoEditorData.Instance.KeyStatus == RegisterKeyStatus.Registred)
            {
                Model.CurrentWindow.Close();
            }
        }
    }
}
