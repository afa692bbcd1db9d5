using System.Windows;
using System.Windows.Controls;

namespace VideoEditor.Components.RegistrationControl
{
    /// <summary>
    /// The login form as a control: LoginWindowModel reads its two password boxes.
    /// </summary>
    public partial class LoginControl : UserControl
    {
        public LoginControl()
        {
            InitializeComponent();
        }

        private void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var model = DataContext as LoginWindowModel;
            if (model == null) return;
            model.UserPwd = pwdBoxOriginal.Password;
            model.UserPwdMirror = pwdBoxRp.Password;
            model.OnPropertyChanged("PasswordBoxBrush");
        }
    }
}
