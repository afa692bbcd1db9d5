/*
 * Runs a login against the portal on a background delegate while the UI shows a blocking progress
 * dialog. On success the login is stored in the settings and saved. On failure the user's status
 * is mapped to a localized message. After the worker finishes, the returned user becomes the
 * application's current user, and the window closes only if that user is online.
 */
namespace VideoEditor.Commands
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    using VideoEditor.Components.RegistrationControl;
    using VideoEditor.Log;
    using VideoEditor.Model;
    using VideoEditor.ServerInteraction;
    using VideoEditor.Protection;
    using VideoEditor.Resources;

    public sealed class LoginCommand : EditorCommand<LoginWindowModel>
    {
        public LoginCommand(LoginWindowModel model)
            : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            if (Model == null)
            {
                return;
            }

            string login = Model.UserLogin;
            string pwd = Model.UserPwd;
            string portal = Model.PortalAddress;

            // Assigned inside the worker lambda. It stays null if authentication throws before
            // returning.
            ActioUser user = null;

            // Orange marks messages shown while the attempt is in progress. Only an online result
            // switches the brush to white.
            Model.MessageForeground = new SolidColorBrush(Colors.Orange);
            Action authenticateAction = () =>
                {
                    try
                    {
                        user = ServerInteractionModule.Instance.UserAuthentication(portal, login, pwd);
                        // If UserAuthentication returns null, the null reference throws here and
                        // lands in the catch, which shows the generic error message.
                        if (user.Status == UserStatus.Online)
                        {
                            SettingsProject.Instance.LastUserMail = login;
                            SettingsProject.Instance.LastUserPwd = pwd;
                            VideoEditorData.Instance.UpdateUserRegistrationStatus();
                            SettingsProject.Save();
                        }
                        else
                        {
                            // Statuses not listed here leave ResultMessage unchanged.
                            switch (user.ActiveStatus)
                            {
                                case StatusUserResult.WaitingRegistrationConfirmation:
                                    Model.ResultMessage = LocalizedStrings.MsgLoginErrorWRC;
                                    break;
                                case StatusUserResult.UnknownUser:
                                    Model.ResultMessage = LocalizedStrings.MsgLoginUnknownUser;
                                    break;
                                case StatusUserResult.Blocked:
                                    Model.ResultMessage = LocalizedStrings.MsgLoginBlocked;
                                    break;
                                case StatusUserResult.OldApplicationVersion:
                                    Model.ResultMessage = LocalizedStrings.MsgLoginOldApplicationVersion;
                                    break;
                                case StatusUserResult.TimeoutExpired:
                                    Model.ResultMessage = LocalizedStrings.MsgLoginTimeout;
                                    break;
                                case StatusUserResult.Error:
                                    Model.ResultMessage = string.Format(LocalizedStrings.MsgLoginError, (ServerInteractionModule.Instance.LastErrorCode));
                                    break;
                                case StatusUserResult.SignatureError:
                                    Model.ResultMessage = LocalizedStrings.MsgLoginSignatureError;
                                    break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        VideoEditorLog.WriteException(ex);
                        // The message includes the module's last error code so any failure shows a
                        // code, not just a generic text.
                        Model.ResultMessage = string.Format(LocalizedStrings.MsgLoginError, (ServerInteractionModule.Instance.LastErrorCode));
                    }
                    finally
                    {
                        // Placed in finally so the progress dialog is closed on every path,
                        // including exceptions.
                        Model.MainWindowModel.ProgressDialogModel.Close();
                    }

                    return;
                };

            Model.ShowProgress = Visibility.Visible;

            // Delegate BeginInvoke runs the lambda on a thread-pool thread. Model properties set
            // inside it are therefore changed off the UI thread.
            var callAsyncResult = authenticateAction.BeginInvoke(null,null);
            Model.MainWindowModel.ProgressDialogModel.ShowBlock();

            // Waits for the worker to finish and rethrows anything it left uncaught. The lambda
            // catches all exceptions, so this only waits.
            authenticateAction.EndInvoke(callAsyncResult);

            Model.ShowProgress = Visibility.Collapsed;

            if(user==null)
            {
                return;
            }

            if (user.Status == UserStatus.Online)
            {
                Model.MessageForeground = Brushes.White;
            }

            // Set even when the user is not online, so the status stays available to other code.
            App.CurrentUser = user;
            if (Model.CurrentWindow != null && user.Status==UserStatus.Online)
            {
                Model.CurrentWindow.Close();
            }
            // Refreshes bindings on LoginControlVisibility, which depends on the new current user.
            Model.OnPropertyChanged("LoginControlVisibility");

        }
    }
}
