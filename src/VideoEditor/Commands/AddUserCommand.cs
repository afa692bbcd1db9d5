/*
 * Registers a new user on the portal from the login window's fields and reports the outcome.
 * Execute turns away an empty login with a message box, then calls BeginEnvokeRegisterUser. That
 * method runs the server call on a delegate through BeginInvoke, calls ShowBlock on the progress
 * dialog, and waits with EndInvoke. The delegate closes the dialog once the server call returns.
 * The result is mapped to a localized message. On success, the login and password are also written
 * to settings and saved, the window switches to login mode, and the window closes after a
 * one-second pause.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Microsoft.Windows.Controls;
using VideoEditor.Components.RegistrationControl;
using VideoEditor.Log;
using VideoEditor.Protection;
using VideoEditor.ServerInteraction;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

namespace VideoEditor.Commands
{
    using VideoEditor.Model;
    using VideoEditor.Resources;

    public sealed class AddUserCommand : EditorCommand<LoginWindowModel>
    {
        #region ctor
        public AddUserCommand(LoginWindowModel model) : base(model)
        {
        }
        #endregion ctor

        public override void Execute(object parameter)
        {
            if (Model == null)
            {
                return;
            }
            string userLogin = Model.UserLogin;
            string userPwd = Model.UserPwd;
            string portalAddress = Model.PortalAddress;
            // Only the login is checked here; the password and portal address go to the server as
            // they are.
            if (string.IsNullOrEmpty(userLogin))
            {
                MessageBox.Show(Application.Current.MainWindow, LocalizedStrings.MsgEmptyRecord, "Add new user",
                    MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
                return;
            }

            RegisterUserResult regUsrRes = BeginEnvokeRegisterUser(portalAddress, userLogin, userPwd, Model);
            // Orange is the colour for every failure message. Only the success case below switches
            // it to white.
            Model.MessageForeground = new SolidColorBrush(Colors.Orange);
            switch (regUsrRes)
            {
                case RegisterUserResult.RegisterSuccess:
                    Model.ResultMessage = LocalizedStrings.MsgRegisterSucsess;
                    Model.MessageForeground = Brushes.White;
                    App.CurrentUser.Status = UserStatus.Offline;
                    SettingsProject.Instance.LastUserMail = userLogin;
                    SettingsProject.Instance.LastUserPwd = userPwd;
                    // Settings are changed before SettingsProject.Save, so the saved file holds
                    // the new login and password.
                    VideoEditorData.Instance.UpdateUserWaitingRegistrationStatus();
                    SettingsProject.Save();
                    break;
                case RegisterUserResult.ExistentName:
                    Model.ResultMessage = LocalizedStrings.MsgRegisterErrorExistName;
                    break;
                case RegisterUserResult.ExistentMail:
                    Model.ResultMessage = LocalizedStrings.MsgRegisterErrorExistMail;
                    break;
                case RegisterUserResult.TimeoutExpired:
                    Model.ResultMessage = LocalizedStrings.MsgTimeout;
                    break;
                case RegisterUserResult.PasswordError:
                    Model.ResultMessage = LocalizedStrings.MsgRegisterPasswordError;
                    break;
                case RegisterUserResult.SignatureError:
                    Model.ResultMessage = LocalizedStrings.MsgRegisterSignatureError;
                    break;
                case RegisterUserResult.MailError:
                    Model.ResultMessage = LocalizedStrings.MsgRegisterMailError;
                    break;
                // Any result not listed, including the Error value that BeginEnvokeRegisterUser
                // starts from, shows the module's LastErrorCode in the formatted message.
                default:
                    Model.ResultMessage = String.Format(LocalizedStrings.MsgRegisterError,
                        ServerInteractionModule.Instance.LastErrorCode);
                    break;
            }
            if (regUsrRes == RegisterUserResult.RegisterSuccess)
            {
                Model.Mode = LoginWindowMode.Login;
                Model.RegisterResult = true;
                // The pause runs on the calling thread, so the window stays open for one second
                // before it closes.
                System.Threading.Thread.Sleep(1000);
                // for close window      
                if (Model.CurrentWindow != null)
                {
                    Model.CurrentWindow.Close();
                }                
            }
            // Raised for every outcome, so the visibility bindings that depend on the register
            // result refresh.
            Model.OnPropertyChanged("RegisterResultVisibility");
            Model.OnPropertyChanged("LoginWindowMessageVisUnregistered");
            Model.OnPropertyChanged("LoginWindowMessageVisRegistered");
        }


        public RegisterUserResult BeginEnvokeRegisterUser(string portal, string mail, string pwd, LoginWindowModel model)
        {
            // Captured by the lambda and assigned on the worker thread. It is read only after
            // EndInvoke has waited for that thread, and it stays Error if the assignment is never
            // reached.
            RegisterUserResult _regusrRes = RegisterUserResult.Error;
            Action func = () =>
            {
                _regusrRes = ServerInteractionModule.Instance.RegisterUser(portal, mail, pwd);
                this.Model.MainWindowModel.ProgressDialogModel.Close();
            };
            
            // ShowProgress is set on the model argument, while the dialog is reached through
            // this.Model.
            model.ShowProgress = System.Windows.Visibility.Visible;
            IAsyncResult handler = func.BeginInvoke(null, null);
            this.Model.MainWindowModel.ProgressDialogModel.ShowBlock();
            // EndInvoke waits for the delegate to finish and rethrows any exception raised inside
            // it.
            func.EndInvoke(handler);
            model.ShowProgress = System.Windows.Visibility.Collapsed;

            return _regusrRes;
        }
    }
}
