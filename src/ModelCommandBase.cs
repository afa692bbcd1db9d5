using GuiLabs.Undo;
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Input;
using VideoEditor;
using VideoEditor.Events;
using VideoEditor.Log;
using VideoEditor.ServerInteraction;
using VideoEditor.UI.Dialogs;
using VideoEditor.UI.Portal;
using VideoEditor.Model.ActiveObjectModel;
using VideoEditor.Components.Markup.Components.ViewModel;
using VideoEditor.Resources;
using VideoEditor;

/// <summary>
/// Base class for undoable commands that work with a model.
/// </summary>
/// <typeparam name="T">Type of the model.</typeparam>
public abstract class ModelCommandBase<T> : AbstractAction, ICommand
{
    /// <summary>
    /// The model the command works with.
    /// </summary>
    protected T Model;

    /// <summary>
    /// Parameter of the last execution.
    /// </summary>
    private object _lastParameter;

    /// <summary>
    /// Whether the command has been initialized by its first run.
    /// </summary>
    private bool _isInitialized;

    /// <summary>
    /// Initializes a new instance of the command.
    /// </summary>
    /// <param name="model">The model instance.</param>
    protected ModelCommandBase(T model)
    {
        Model = model;
    }

    /// <summary>
    /// Gets or sets whether the command has been initialized by its first run.
    /// </summary>
    protected bool IsInitialized
    {
        get { return _isInitialized; }
        set { _isInitialized = value; }
    }

    /// <summary>
    /// Gets the parameter of the last execution.
    /// </summary>
    public object LastParameter
    {
        get { return _lastParameter; }
    }

    /// <summary>
    /// Defines the method that determines whether the command can execute in its current state.
    /// </summary>
    /// <param name="parameter">Data used by the command.</param>
    /// <returns>
    /// This method always returns <c>true</c>.
    /// </returns>
    public virtual bool CanExecute(object parameter)
    {
        return true;
    }

    /// <summary>
    /// Occurs when changes occur that affect whether or not the command should execute.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
        // Ties requery notifications to WPF's CommandManager, so RefreshCanExecute reaches every
        // bound control.
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }

    /// <summary>
    /// Stores the parameter of the execution.
    /// </summary>
    /// <param name="parameter">Data used by the command.</param>
    public virtual void Execute(object parameter)
    {
        // Kept so that ExecuteCore, which takes no parameter, can read the data of the last call.
        _lastParameter = parameter;
    }

    /// <summary>
    /// Forces the command manager to requery whether commands can execute.
    /// </summary>
    public void RefreshCanExecute()
    {
        CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>
    /// The action can always be executed.
    /// </summary>
    public override bool CanExecute()
    {
        return true;
    }

    /// <summary>
    /// The action can always be undone.
    /// </summary>
    public override bool CanUnExecute()
    {
        return true;
    }

    /// <summary>
    /// Must be overridden by undoable commands.
    /// </summary>
    protected override void ExecuteCore()
    {
        // Reaching this means a recorded command did not override the undo core methods.
        throw new AccessViolationException(ReservedStatics.Decode("fPJ\u001FLWPJS[Q\u0018K\u001F]Z\u001FWZMZ\u001E"));
    }

    /// <summary>
    /// Must be overridden by undoable commands.
    /// </summary>
    protected override void UnExecuteCore()
    {
        throw new AccessViolationException(ReservedStatics.Decode("fPJ\u001FLWPJS[Q\u0018K\u001F]Z\u001FWZMZ\u001E"));
    }
}

/// <summary>
/// Command for projects list screen. Open share projects platforme page.
/// </summary>
public sealed class ShareProjectCommand : ModelCommandBase<VideoEditor.MainWindowModel>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ShareProjectCommand"/> class.
    /// </summary>
    /// <param name="model">The <see cref="VideoEditor.MainWindowModel"/> class instance.</param>
    public ShareProjectCommand(VideoEditor.MainWindowModel model) : base(model) { }


    /// <summary>
    /// When overridden in a derived class, carries out the single action associated with the derived class.
    /// </summary>
    /// <param name="parameter">Data used by the command.</param>
    public override void Execute(object parameter)
    {
        Model.PauseVideo();

        // When the user is offline, only the portal address is opened in the default browser and
        // no project page is requested; failures are logged, not shown.
        if (!Model.User.IsOnline)
        {
            try
            {
                System.Diagnostics.Process.Start(Model.User.PortalAddressExt);
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
            }
            return;
        }

        // get ptoject guid pf current project for open
        string projectGuid = String.Empty;
    
        var uploadWindowModel = parameter as UploadWindowModel;
        if (uploadWindowModel != null && uploadWindowModel.MainModel.Project != null)
        {
            projectGuid = uploadWindowModel.MainModel.Project.ID;   
        }
        // A projects-list parameter takes the GUID of its selected project.
        var projectsListModel = parameter as ProjectsListModel;
        if (projectsListModel != null && projectsListModel.CurrentProjectData != null)
        {
            projectGuid = projectsListModel.CurrentProjectData.GUID;
        }

        // open with guid
        ServiceApi.Instance.OpenUserUploadPage(Model.User, projectGuid);

    }

    /// <summary>
    /// Defines the method that determines whether the command can execute in its current state.
    /// </summary>
    /// <param name="parameter"></param>
    /// <returns>
    /// This method always returns <c>true</c>.
    /// </returns>
    /// <remarks>
    /// Every command must implement this method.
    /// </remarks>
    public override bool CanExecute(object parameter)
    {
        return true;
    }
}

/// <summary>
/// Open window with project properties
/// </summary>
public sealed class ProjectPropertiesCommand : ModelCommandBase<VideoEditor.MainWindowModel>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ProjectPropertiesCommand"/> class.
    /// </summary>
    /// <param name="model">The <see cref="VideoEditor.MainWindowModel"/> class instance.</param>
    public ProjectPropertiesCommand(VideoEditor.MainWindowModel model) : base(model) { }

    /// <summary>
    /// When overridden in a derived class, carries out the single action associated with the derived class.
    /// </summary>
    /// <param name="parameter">Data used by the command.</param>
    public override void Execute(object parameter)
    {
        Model.PauseVideo();
        // The dialog edits whatever object is passed as the parameter and is modal to the main
        // window.
        PropertyWindow propertyWindow = new PropertyWindow
        {
            Owner = Model.MainWindow,
            DataContext = parameter
        };
        propertyWindow.ShowDialog();
    }

    /// <summary>
    /// Defines the method that determines whether the command can execute in its current state.
    /// </summary>
    /// <param name="parameter"></param>
    /// <returns>
    /// <c>true</c> if a project is open; otherwise <c>false</c>.
    /// </returns>
    /// <remarks>
    /// Every command must implement this method.
    /// </remarks>
    public override bool CanExecute(object parameter)
    {
        // The command is disabled while no project is open.
        return Model.Project != null;
    }
}

/// <summary>
/// Registration command.
/// </summary>
public sealed partial class RegisterUserCommand : ModelCommandBase<VideoEditor.Components.RegistrationControl.LoginWindowModel>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RegisterUserCommand"/> class.
    /// </summary>
    /// <param name="model">The <see cref="VideoEditor.Components.RegistrationControl.LoginWindowModel"/> class instance.</param>
    public RegisterUserCommand(VideoEditor.Components.RegistrationControl.LoginWindowModel model) : base(model) { }

    /// <summary>
    /// When overridden in a derived class, carries out the single action associated with the derived class.
    /// </summary>
    /// <param name="parameter">Data used by the command.</param>
    public override void Execute(object parameter)
    {
        if (Model == null) return;
        VideoEditor.Model.ActioUser user = Model.MainWindowModel.User;

        // The fields checked by CanExecute write through to the main window's user object, so its
        // credentials are the ones entered.
        RegisterUserResult res = WorkWithServer(user.PortalAddressExt, user.Login, user.Password, Model);

        // Orange is the default for every failure; only success switches to white.
        Model.MessageForeground = new SolidColorBrush(Colors.Orange);
        switch (res)
        {
            case RegisterUserResult.RegisterSuccess:
                Model.ResultMessage = LocalizedStrings.MsgRegisterSucsess;
                Model.MessageForeground = Brushes.White;
                // After registration the user is marked offline rather than logged in on the
                // portal.
                user.IsOnline = false;

                // Copies the registered credentials into the view model before the config is
                // saved.
                Model.RememberMe = user.RememberMe;
                Model.UserLogin = user.Login;
                Model.UserPwd = user.Password;
                RegistrationManager.Instance.SaveUserConfig();
                break;
            case RegisterUserResult.ExistentMail:
                Model.ResultMessage = LocalizedStrings.MsgRegisterErrorExistMail;
                break;
            case RegisterUserResult.TimeoutExpired:
                Model.ResultMessage = LocalizedStrings.MsgRegistrationTimeout;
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
            case RegisterUserResult.RegNumberExceeded:
                Model.ResultMessage = LocalizedStrings.MsgRegisterRegNumberExceeded;
                break;
            default:
                // Any result without its own message falls back to a generic error that includes
                // the support address.
                Model.ResultMessage = string.Format(LocalizedStrings.MsgRegisterError, ServiceApi.Instance.ServerSupportUrl);
                break;
        }

        // Login state, the activation lock and the user panel change only on success.
        if (res == RegisterUserResult.RegisterSuccess)
        {
            Model.IsLogin = true;
            Model.RegisterResult = true;
            Model.MainWindowModel.ActivationLockVisibility = System.Windows.Visibility.Hidden;

            // refresh user panel info
            var eventController = EventControllerFactory.GetController(this);
            eventController.RaiseEvent(typeof(SampleDialogHandler), this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Defines the method that determines whether the command can execute in its current state.
    /// </summary>
    /// <param name="parameter"></param>
    /// <returns>
    /// <c>true</c> if all registration data is entered, the passwords match and no operation is running.
    /// </returns>
    /// <remarks>
    /// Every command must implement this method.
    /// </remarks>
    public override bool CanExecute(object parameter)
    {
        return
            !string.IsNullOrEmpty(Model.UserLogin) &&
            !string.IsNullOrEmpty(Model.UserPwd) &&
            !string.IsNullOrEmpty(Model.PortalAddress) &&
            !string.IsNullOrEmpty(Model.PortalAddress.Trim()) &&
            Model.UserPwd == Model.UserPwdMirror && !Model.IsBusy;
    }

    /// <summary>
    /// Registers the user at the server and closes the progress dialog.
    /// </summary>
    private sealed class RegisterUserWorker
    {
        public RegisterUserResult result;
        public RegisterUserCommand Command;
        public string portal;
        public string mail;
        public string pwd;

        public void RegisterAndClose()
        {
            // Closes the progress dialog after the server call returns, whatever the result.
            result = ServiceApi.Instance.RegisterUser(portal, mail, pwd);
            Command.Model.MainWindowModel.ProgressDialogModel.Close();
        }
    }
}


/// <summary>
/// The AddHotspotCommand class contain commend for add active object at project 
/// </summary>
public sealed class AddHotspotCommand : ModelCommandBase<VideoEditor.MainWindowModel>
{
    /// <summary>
    /// Event controller
    /// </summary>
    private readonly EventHub _eventController;

    /// <summary>
    /// Active Object
    /// </summary>
    private ActiveObjectHotSpot _activeObject;

    /// <summary>
    /// Initialize command object
    /// </summary>
    /// <param name="model">MainWindowModel instance</param>
    public AddHotspotCommand(VideoEditor.MainWindowModel model)
        : base(model)
    {
        _eventController = EventControllerFactory.GetController(this);
    }

    /// <summary>
    /// When overridden in a derived class, carries out the single action associated with the derived class.
    /// </summary>
    /// <param name="parameter">Data used by the command.</param>
    public override void Execute(object parameter)
    {
        Model.PauseVideo();
        // Stores the parameter for ExecuteCore.
        base.Execute(parameter);
        // Recording the action makes the action manager call ExecuteCore, so LastParameter must be
        // stored first; the parameter is cast to MarkupItem there and any other type throws.
        Model.ActionManager.RecordAction(this);
        Model.InteractionEnabled = true;
    }
    protected override void ExecuteCore()
    {
        // Creation happens only on the first run, so a redo re-inserts the same object with the
        // same ID and name instead of allocating a new one.
        if (!IsInitialized)
        {
            _activeObject = new ActiveObjectHotSpot(Model.Project.ActiveObjectId);
            _activeObject.ZIndex = Model.Project.ZIndex;
            var markupItem = (MarkupItem)LastParameter;
            markupItem.ActiveObject = _activeObject;
            markupItem.ID = _activeObject.ID;
            markupItem.MarkupSection.MarkupTimeline.TimelineContainer.ActiveObject = _activeObject;
            _activeObject.Name = VideoEditor.Resources.LocalizedStrings.ObjectNameHotspot;
            _activeObject.Tooltip = string.Format("{0} {1}", _activeObject.ID, VideoEditor.Resources.LocalizedStrings.ObjectTooltip);
            // Numbers the new name after the highest numeric suffix among existing objects with
            // the same base name. Example: with names "Hotspot 1" and "Hotspot 4", the suffixes
            // parse as 1 and 4, so the new name gets " 5". Names whose remainder does not parse,
            // such as "Hotspot A", are ignored, and with no matches the suffix is 1.
            List<string> names = Model.Project.ActiveObjects.Where(a => a.Name.StartsWith(_activeObject.Name)).Select(a => a.Name).ToList();
            int baseLength = _activeObject.Name.Length;
            int maxSuffix = 0;
            if (names.Count > 0)
            {
                foreach (string name in names)
                {
                    int nameSuffix;
                    // TryParse accepts the leading space left by the " {0}" format, so "Hotspot 3"
                    // yields 3.
                    if (Int32.TryParse(name.Substring(baseLength), out nameSuffix))
                    {
                        maxSuffix = Math.Max(maxSuffix, nameSuffix);
                    }
                }
            }
            _activeObject.Name += string.Format(" {0}", maxSuffix + 1);

            _activeObject.Markup = markupItem.MarkupSection.MarkupTimeline.TimelineContainer;
            _activeObject.Markup.ID = _activeObject.ID;
            // Replaces the shared add command with a fresh instance, because this instance now
            // owns its object and is kept by the action manager for undo and redo; the next add
            // needs its own state.
            Model.Commands.AddActiveObjectCommand = new AddHotspotCommand(Model);


            IsInitialized = true;
        }

        // Runs on every execute, including redo after undo: if the timeline container has lost its
        // active object link, it is restored before the object is re-added to the project.
        if (_activeObject.Markup.Timeline.TimelineContainer.ActiveObject == null)
        {
            _activeObject.Markup.Timeline.TimelineContainer.ActiveObject = _activeObject;
        }

        // The object is added to the project and announced only when its timeline has at least one
        // section; otherwise the action is still recorded but leaves the project list unchanged.
        if (_activeObject.Markup.Timeline.Sections.Count > 0)
        {
            // New objects go to the front of the list.
            Model.Project.ActiveObjects.Insert(0, _activeObject);
            _eventController.RaiseEvent(typeof(ActiveObjectsCollectionChangedHandler), this, new ActiveObjectChangedEventArgs() { ActiveObject = _activeObject, Action = System.Collections.Specialized.NotifyCollectionChangedAction.Add });
            _eventController.RaiseEvent(typeof(SelectedActiveObjectChangedHandler), this, new SelectedActiveObjectChangedArgs() { ActiveObject = _activeObject, Source = this });
        }
    }

    /// <summary>
    /// Does the actual undo work.
    /// </summary>
    protected override void UnExecuteCore()
    {
        // Undo before the first execute has nothing to remove.
        if (!IsInitialized || _activeObject == null) return;
        Model.Project.ActiveObjects.Remove(_activeObject);
        _eventController.RaiseEvent(typeof(ActiveObjectsCollectionChangedHandler), this, new ActiveObjectChangedEventArgs() { ActiveObject = _activeObject, Action = System.Collections.Specialized.NotifyCollectionChangedAction.Remove });

    }


}
