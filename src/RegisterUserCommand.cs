using System;
using System.Windows;
using VideoEditor.Components.RegistrationControl;
using VideoEditor.ServerInteraction;

public sealed partial class RegisterUserCommand
{
    /// <summary>
    /// Registers the user at the portal in a worker while the progress dialog holds the window.
    /// </summary>
    private RegisterUserResult WorkWithServer(string portal, string mail, string pwd, LoginWindowModel model)
    {
        var worker = new RegisterUserWorker { Command = this, portal = portal, mail = mail, pwd = pwd };
        Action register = worker.RegisterAndClose;
        model.ShowProgress = Visibility.Visible;
        IAsyncResult handle = register.BeginInvoke(null, null);
        // The worker closes the dialog when the server has answered, which lets ShowBlock return.
        model.MainWindowModel.ProgressDialogModel.ShowBlock();
        register.EndInvoke(handle);
        model.ShowProgress = Visibility.Collapsed;
        return worker.result;
    }
}
