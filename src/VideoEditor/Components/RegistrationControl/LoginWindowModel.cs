/*
 * Backs a login and registration form that switches between two modes, exposing the visibility
 * flags, enabled flags, captions and active command that follow the current Mode. Portal address,
 * login and password are read from and written straight to App.CurrentUser, while RememberMe goes
 * through MainWindowModel.User. The status message is driven by three linked setters:
 * ResultMessage turns RegisterResult on, ShowProgress turns it off while visible and on otherwise,
 * and a Mode change turns it off. The password-match brush reads two password boxes from whichever
 * LoginWindow or LoginControl was last attached through SetWindow or SetControl.
 */
using System;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using VideoEditor.Commands;
using VideoEditor.Common;
using VideoEditor.Log;
using VideoEditor.Model;
using VideoEditor.Protection;
using VideoEditor.UI.Dialogs;

namespace VideoEditor.Components.RegistrationControl
{
    /// <summary>
    /// Every setter raises change notification through the inherited OnPropertyChanged, passing the
    /// property name as a string literal. Renaming a property means updating those strings,
    /// including the dependent names raised alongside it.
    /// </summary>
    public class LoginWindowModel   : ModelBase
    {
        #region " Fields "

        private AddUserCommand _addUserCommand;
        private MainWindowModel _mainWindowModel;
        /// <summary>
        /// Starts in Login, so a fresh model shows the login layout and CurrentCommand resolves to
        /// LoginCommand.
        /// </summary>
        private LoginWindowMode _mode = LoginWindowMode.Login;
        /// <summary>
        /// At most one of the window and the control is used for password comparison, and
        /// PasswordBoxBrush checks the window first.
        /// </summary>
        private LoginControl _currentControl;
        private LoginWindow _currentWindow;
        private LoginCommand _loginCommand;
        /// <summary>
        /// Colour of the status message until MessageForeground is assigned.
        /// </summary>
        private Brush _messageForeground = new SolidColorBrush(Colors.Orange);
        private bool _registerResult;
        private string _resultMessage;
        /// <summary>
        /// Starts collapsed, so IsBusy is false until a request shows the progress indicator.
        /// </summary>
        private Visibility _showProgress = Visibility.Collapsed;
        private string _userPwdMirror;

        #endregion " Fields "

        #region " Constructors "

        

        /// <summary>
        /// Initializes a new instance of the LoginWindowModel class.
        /// </summary>

        public LoginWindowModel(MainWindowModel mainWindowModel)
        {
           
            // Goes through the property so change notification fires. RememberMe dereferences this
            // object's User, so a null argument makes that property throw.
            MainWindowModel = mainWindowModel;
        }

        #endregion " Constructors "

        #region " Properties "

        /// <summary>
        /// Gets or sets value of the MainWindowModel property
        /// </summary>

        public MainWindowModel MainWindowModel
        {
            get { return _mainWindowModel; }
            set
            {
                if (_mainWindowModel != value)
                {
                    _mainWindowModel = value;
                    OnPropertyChanged("MainWindowModel");
                }
            }
        }


        public LoginWindow CurrentWindow { get { return _currentWindow;} }

        public LoginControl CurrentControl { get { return _currentControl; } }

        /// <summary>
        /// Gets or sets value of the PortalAddress property
        /// </summary>
        public string PortalAddress
        {
            get {
                // The getter tolerates a missing App.CurrentUser by returning an empty string, but
                // the setter dereferences it directly, so writing requires a current user.
                if (App.CurrentUser == null)
                    return "";
                return App.CurrentUser.PortalAddress;
            }
            set
            {
                App.CurrentUser.PortalAddress = value;
                OnPropertyChanged("PortalAddress"); 
            }
        }

        /// <summary>
        /// Gets or sets value of the UserLogin property
        /// </summary>
        public string UserLogin
        {
            get
            {
                if (App.CurrentUser == null)
                    return "";
                return App.CurrentUser.Login;
            }
            // Same precondition as PortalAddress: assigning requires App.CurrentUser to be set.
            set
            {
                App.CurrentUser.Login = value;
                OnPropertyChanged("UserLogin");
            }
        }

        /// <summary>
        /// Gets or sets value of the UserPwd property
        /// </summary>
        public string UserPwd
        {
            get
            {
                if (App.CurrentUser == null)
                    return "";
                return App.CurrentUser.Password;
            }
            set
            {
                // Unlike PortalAddress and UserLogin, an unchanged value returns early without
                // raising notification. A null App.CurrentUser still throws here.
                if (App.CurrentUser.Password == value) return;
                App.CurrentUser.Password = value;
                OnPropertyChanged("UserPwd");
            }
        }

        /// <summary>
        /// Gets or sets value of the LoginCommand property
        /// </summary>
        public LoginCommand LoginCommand
        {
            // Created lazily on first read and bound to this model. CurrentCommand reads this
            // getter, so the button and this property share one instance.
            get { return _loginCommand ?? (_loginCommand = new LoginCommand(this)); }
            set
            {
                if (_loginCommand == value) return;
                _loginCommand = value;
                OnPropertyChanged("LoginCommand");
            }
        }

        /// <summary>
        /// Gets or sets value of the AddUserCommand property
        /// </summary>
        public AddUserCommand AddUserCommand
        {
            // Lazily created the same way as LoginCommand, and returned by CurrentCommand in every
            // mode other than Login.
            get { return _addUserCommand ?? (_addUserCommand = new AddUserCommand(this)); }
            set
            {
                if (_addUserCommand == value) return;
                _addUserCommand = value;
                OnPropertyChanged("AddUserCommand");
            }
        }

        /// <summary>
        /// Gets значение свойcтва CurrentCommand
        /// меняет логику работы текущей кнопки в окне входа (регистрации)
        /// </summary>
        public ICommand CurrentCommand
        {
            get
            {
                // Any mode other than Login selects AddUserCommand. For example, Mode = Login
                // returns LoginCommand, so one button runs either login or registration.
                return
                    Mode == LoginWindowMode.Login ?
                    LoginCommand as ICommand : AddUserCommand as ICommand;
            }
        }

        /// <summary>
        /// Gets or sets value of the Mode property
        /// manage the current window mode - registration or login
        /// </summary>
        public LoginWindowMode Mode
        {
            get { return _mode; }
            set
            {
                if (_mode == value) return;
                // Hides any result message left from the previous mode before switching; the
                // RegisterResult setter raises its own notifications.
                RegisterResult = false;
                _mode = value;
                // Every property derived from Mode is raised here; a new Mode-dependent property
                // must be added to this list.
                OnPropertyChanged("Mode");
                OnPropertyChanged("ModeRegisterVisibility");
                OnPropertyChanged("ModeLoginVisibility");
                OnPropertyChanged("ModeLoginEnable");
                OnPropertyChanged("ModeRegisterEnable");
                OnPropertyChanged("ButtonLoginText");
                OnPropertyChanged("LinkHeader");
                OnPropertyChanged("CurrentCommand");

            }
        }    

        public string LinkHeader
        {
            get
            {
                // The caption names the other mode: in Login mode the link offers Register,
                // otherwise Login.
                return Mode == LoginWindowMode.Login ? "Register" : "Login";
            }
        }

        public Visibility ModeRegisterVisibility
        {
            get
            {
                // Register-only elements are shown in every mode except Login.
                return Mode == LoginWindowMode.Login
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }
        }

        public Visibility ModeLoginVisibility
        {
            get
            {
                // The complement of ModeRegisterVisibility: login-only elements show only in Login
                // mode.
                return Mode == LoginWindowMode.Login
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public bool ModeLoginEnable
        {
            get
            {
                // True only in Login mode; ModeRegisterEnable below is its exact negation.
                return Mode == LoginWindowMode.Login
                    ? true
                    : false;
            }
        }

        public bool ModeRegisterEnable
        {
            get
            {
                return Mode == LoginWindowMode.Login
                    ? false
                    : true;
            }
        }

        public string ButtonLoginText
        {
            get {
                // The caption matches the command that CurrentCommand returns for the same Mode.
                var res = Mode == LoginWindowMode.Login
                 ? "Login"
                 : "Register";
                return res;
            }
        }

        /// <summary>
        /// Gets or sets value of the RegisterResult property
        /// show or hide the login result message
        /// </summary>
        public bool RegisterResult
        {
            get { return _registerResult; }
            set
            {
                if (_registerResult == value) return;
                _registerResult = value;
                OnPropertyChanged("RegisterResult");
                // RegisterResultVisibility is computed from this flag, so it is raised alongside.
                OnPropertyChanged("RegisterResultVisibility");
            }
        }

        public string ResultMessage
        {
            get { return _resultMessage; }
            set
            {
                if (_resultMessage == value) return;
                _resultMessage = value;
                // Assigning a new text makes the message visible. Re-assigning the same text
                // returns before this line, so a message already hidden by ShowProgress or a Mode
                // change stays hidden.
                RegisterResult = true;
                OnPropertyChanged("ResultMessage");
            }
        }

        /// <summary>
        /// Gets value of the RegisterResultVisibility property
        /// </summary>
        public Visibility RegisterResultVisibility
        {
            get
            {
                        return RegisterResult == true
                           ? Visibility.Visible
                           : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Whether the user's login and password are kept for the next start.
        /// </summary>
        public bool RememberMe
        {
            // Reads through MainWindowModel.User, which must be non-null whenever this property is
            // bound.
            get { return MainWindowModel.User.RememberMe; }
            set
            {
                if (MainWindowModel.User.RememberMe == value) return;
                MainWindowModel.User.RememberMe = value;
                OnPropertyChanged("RememberMe");
            }
        }

        /// <summary>
        /// Set once the account has been registered.
        /// </summary>
        public bool IsLogin { get; set; }

        /// <summary>
        /// True while a request to the portal is running.
        /// </summary>
        public bool IsBusy
        {
            // Computed from ShowProgress on each read rather than stored.
            get { return ShowProgress == Visibility.Visible; }
        }

        /// <summary>
        /// Gets or sets value of the ShowProgress property
        /// </summary>
        public Visibility ShowProgress
        {
            get { return _showProgress; }
            set
            {
                if (_showProgress == value) return;
                _showProgress = value;
                // Visible progress hides the result message, while Collapsed or Hidden shows it.
                // Ending a request therefore reveals whatever ResultMessage holds.
                RegisterResult = value == Visibility.Visible ? false : true;
                OnPropertyChanged("ShowProgress");
            }
        }

        /// <summary>
        /// подсвечивает красным, если эти пароли не равны
        /// </summary>
        public Brush PasswordBoxBrush
        {
            get
            {
                // An attached window takes precedence over the control. Equal passwords, including
                // two empty ones, give black and different ones give red; with neither attached
                // the brush is black.
                if (_currentWindow != null)
                {
                    if (_currentWindow.pwdBoxOriginal.Password.Equals(_currentWindow.pwdBoxRp.Password))
                        return Brushes.Black;
                    else
                        return Brushes.Red;
                }
                else if (_currentControl != null)
                {
                    if (_currentControl.pwdBoxOriginal.Password.Equals(_currentControl.pwdBoxRp.Password))
                        return Brushes.Black;
                    else
                        return Brushes.Red;
                }
                return Brushes.Black;
            }
        }

        /// <summary>
        /// UserPwdMirror
        /// зеркало пароля, при вводе, для сравнения с флагом активации
        /// </summary>
        public string UserPwdMirror
        {
            get
            {
                return _userPwdMirror;
            }
            set
            {
                if (_userPwdMirror != value)
                {
                    _userPwdMirror = value;
                    OnPropertyChanged("UserPwdMirror");
                }
            }
        }

        /// <summary>
        /// отображения в окне авторизации контроля логина
        /// </summary>
        public Visibility LoginControlVisibility
        {
            get
            {
                // Reading this getter while the current user is Online raises UserOnline, with
                // this model as sender and null args. It fires once per read, so every binding
                // refresh raises the event again.
                if (App.CurrentUser != null && App.CurrentUser.Status == UserStatus.Online)
                {
                    OnUserOnline(this, null);
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        
        /// <summary>
        /// цвет текста сообщения о статусе
        /// </summary>
        public Brush MessageForeground
        {
            get
            {
                return _messageForeground;
            }
            set
            {
                if (_messageForeground == value) return;
                _messageForeground = value;
                OnPropertyChanged("MessageForeground");
            }
        }


        public Visibility LoginWindowMessageVisUnregistered
        {
            get
            {
                // Any activation status other than Registred shows the unregistered message;
                // LoginWindowMessageVisRegistered below returns the opposite.
                if (VideoEditorData.Instance.ActivationStatus != UserRegistrationStatus.Registred)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public Visibility LoginWindowMessageVisRegistered
        {
            get
            {
                if (VideoEditorData.Instance.ActivationStatus != UserRegistrationStatus.Registred)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        #endregion " Properties "

        #region " Methods "

        public void SetWindow(LoginWindow win)
        {
            // Does not clear _currentControl, but the window still takes precedence in
            // PasswordBoxBrush.
            _currentWindow = win;
        }

        public void SetControl(LoginControl cntrl)
        {
            // Detaches any window so that PasswordBoxBrush compares this control's boxes.
            _currentWindow = null;
            _currentControl =cntrl;
        }
        #endregion " Methods "

        #region " Events "

        public event EventHandler UserOnline;

        public void OnUserOnline(object sender, EventArgs e)
        {
            // With no subscribers, nothing happens.
            if (UserOnline != null)
                UserOnline(sender, e);
        } 
        #endregion " Events "
    }
}
