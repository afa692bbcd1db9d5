/*
 * Logs the current user out by setting their status to offline and clearing the login window's
 * registration result. It then raises property change notifications on both models so bound login
 * fields and message visibilities refresh.
 */
using System.Windows;

using VideoEditor.Model;

namespace VideoEditor.Commands
{
    /// <summary>
    /// Command for logout.
    /// </summary>
    public class LogoutCommand : EditorCommand<MainWindowModel>
    {
        public LogoutCommand(MainWindowModel model) : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            // With no model the command does nothing.
            if (Model == null) return;

            var loginWindowModel = Model.LoginWindowModel;

            App.CurrentUser.Status = UserStatus.Offline;
            loginWindowModel.RegisterResult = false;

            // Notifications come after the state changes so bindings read the new values.
            loginWindowModel.OnPropertyChanged("RegisterUserMessageVisibility");
            loginWindowModel.OnPropertyChanged("LoginControlVisibility");
            loginWindowModel.OnPropertyChanged("UserLogin");
            loginWindowModel.OnPropertyChanged("UserPwd");
            loginWindowModel.OnPropertyChanged("PortalAddress");

            Model.OnPropertyChanged("RegisterUserMessageVisibility");
            Model.OnPropertyChanged("WRCMessageVisibility");
            Model.ShowRegServComment = false;
        }
    }
}
