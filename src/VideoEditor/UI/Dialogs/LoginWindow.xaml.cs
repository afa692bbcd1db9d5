/*
 * Code-behind for a dialog that switches between login and registration modes and pushes the typed
 * password into its LoginWindowModel. It enables the submit button only when the entered fields
 * suit the current mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VideoEditor.Components.RegistrationControl;

namespace VideoEditor.UI.Dialogs
{
    /// <summary>
    /// Interaction logic for LoginWindow.xaml
    /// </summary>
    public partial class LoginWindow
    {
        public LoginWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Yields null when DataContext is not a LoginWindowModel, and the handlers below use it
        /// without a check.
        /// </summary>
        protected LoginWindowModel Model
        {
            get { return DataContext as LoginWindowModel; }
        }

        private void BtnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void HyperlinkClick(object sender, RoutedEventArgs e)
        {
            Model.Mode = Model.Mode == LoginWindowMode.Login
                             ? LoginWindowMode.Register
                             : LoginWindowMode.Login;

            // Reruns validation so the colours and the submit button match the newly chosen mode.
            PwdBoxOriginalPasswordChanged(this, e);
        }

        private void PwdBoxOriginalPasswordChanged(object sender, RoutedEventArgs e)
        {
            // A PasswordBox cannot be bound, so the typed password is handed to the model here.
            Model.UserPwd = pwdBoxOriginal.Password;

            // Login mode accepts any input, even empty fields, and resets the colours and enables
            // submit.
            if (Model.Mode == LoginWindowMode.Login)
            {
                pwdBoxRp.Foreground = System.Windows.Media.Brushes.Black;
                pwdBoxOriginal.Foreground = System.Windows.Media.Brushes.Black;
                btnSubmit.IsEnabled = true;

                return;
            }

            // In registration, the login text and the password must be non-empty and the password
            // must equal the repeat box exactly; for example "abc" against "abC" turns both boxes
            // red and disables submit.
            if (string.IsNullOrEmpty(txtLogin.Text) ||
                string.IsNullOrEmpty(pwdBoxOriginal.Password) ||
                !pwdBoxOriginal.Password.Equals(pwdBoxRp.Password))
            {
                pwdBoxRp.Foreground = System.Windows.Media.Brushes.Red;
                pwdBoxOriginal.Foreground = System.Windows.Media.Brushes.Red;
                btnSubmit.IsEnabled = false;
            }
            else
            {
                pwdBoxRp.Foreground = System.Windows.Media.Brushes.Black;
                pwdBoxOriginal.Foreground = System.Windows.Media.Brushes.Black;
                btnSubmit.IsEnabled = true;
            }
        }

        private void ForgotHyperlinkClick(object sender, RoutedEventArgs e)
        {
            // Opens the password page built from the current user's PortalAddress through
            // Process.Start.
            System.Diagnostics.Process.Start(App.CurrentUser.PortalAddress + "/user/password");
        }

        private void BtSysMinClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState == WindowState.Minimized
                              ? WindowState.Normal
                              : WindowState.Minimized;
            // The main application window is toggled the same way, apart from this window's own
            // state.
            Application.Current.MainWindow.WindowState = Application.Current.MainWindow.WindowState == WindowState.Minimized
                                 ? WindowState.Normal
                                 : WindowState.Minimized;  
        }
    }
}
