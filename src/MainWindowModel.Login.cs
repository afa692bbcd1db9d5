/*
 * Shows the login window modally with one shared LoginWindowModel, in login or registration mode,
 * and sets up the logout command.
 */
using System.Windows.Input;
using VideoEditor.Commands;
using VideoEditor.Components.RegistrationControl;
using VideoEditor.UI.Dialogs;
using VideoEditor.UI.Service;

namespace VideoEditor
{
    /// <summary>
    /// Logging in to the portal, registering an account and logging out.
    /// </summary>
    public sealed partial class MainWindowModel
    {
        private void InitializeLogin()
        {
            LoginWindowModel = new LoginWindowModel(this);
            // A parameter that is not a LoginWindowMode, such as null from a plain menu item,
            // opens the window in Login mode.
            ShowLoginWindowCommand = new RelayCommand(p => ShowLoginWindow(p is LoginWindowMode ? (LoginWindowMode)p : LoginWindowMode.Login));
            LogoutCommand = new LogoutCommand(this);
        }

        public LoginWindowModel LoginWindowModel { get; private set; }

        /// <summary>Opens the login window; the parameter picks login or registration.</summary>
        public ICommand ShowLoginWindowCommand { get; private set; }

        public ICommand LogoutCommand { get; private set; }

        private void ShowLoginWindow(LoginWindowMode mode)
        {
            PauseVideo();
            var window = new LoginWindow { Owner = MainWindow, DataContext = LoginWindowModel };
            LoginWindowModel.Mode = mode;
            // The model holds this window only while the dialog is open; it is cleared once
            // ShowDialog returns.
            LoginWindowModel.SetWindow(window);
            // A PasswordBox's Password cannot be bound, so the stored password is copied in here,
            // with null becoming empty.
            window.pwdBoxOriginal.Password = LoginWindowModel.UserPwd ?? string.Empty;
            window.ShowDialog();
            LoginWindowModel.SetWindow(null);
        }
    }
}
