using System.Windows;
using System.Windows.Input;
using VideoEditor.Commands;
using VideoEditor.Common;

namespace VideoEditor.UI.Dialogs
{
    /// <summary>
    /// The model of the licence dialogs (RegisterKeyWindow, ActivateDialogWindow): the key the
    /// user types and the command that registers it, which closes the dialog once it succeeds.
    /// </summary>
    public sealed class RegisterKeyModel : ModelBase
    {
        public RegisterKeyModel(Window currentWindow, ToggleState registrationMode, MainWindowModel mainWindowModel)
        {
            CurrentWindow = currentWindow;
            Key = string.Empty;
            RegisterCommand = new RegisterCommand(this);
        }

        public Window CurrentWindow { get; private set; }

        public string Key { get; set; }

        public ICommand RegisterCommand { get; private set; }
    }
}
