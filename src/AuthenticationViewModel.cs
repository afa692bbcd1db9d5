/*
 * Shows the current user's portal address, login, password and remember-me choice to the
 * authentication view. Each value is read from MainWindowModel.User; when there is no user it
 * falls back to an empty string, or to true for RememberMe. Changing RememberMe also saves the
 * choice through XmlSettingsProgram, and saves the credentials too when both are present.
 */
using VideoEditor.Components.Authentication;
using System.Windows;
using System;
using System.Windows.Media;
using VideoEditor;
using System.Windows.Media.Imaging;
using VideoEditor.UI.Service;

public sealed partial class AuthenticationViewModel : ViewModelBase
{
  private RegisterUserCommand _registerUserCommand;
  private bool _canChangePortalAddress;
  private RelayCommand _cancelCommand;
  private AuthenticationView _authenticationView;
  private Brush _statusBrush = new SolidColorBrush(Colors.Orange);
  private bool _portalAddressEditingAllowed;
  private bool _isLoggedIn;
  private LoginCommand2 _loginCommand;
  private Visibility _showProgress = Visibility.Collapsed;
  private MainWindowModel _mainWindowModel;
  private bool _isClosing;
  private RelayCommand _changePortalCommand;
  private string _message;
  private string _statusText;
  private string _caption;
  private EventHandler _closeRequested;

  #region Properties

  public bool CanChangePortalAddress
  {
    // This is true only when both this flag and _portalAddressEditingAllowed are set. The setter
    // changes only the first, so assigning true may still read back as false.
    get { return _canChangePortalAddress && _portalAddressEditingAllowed; }
    set
    {
      if (_canChangePortalAddress == value)
        return;
      _canChangePortalAddress = value;
      this.rq(() => CanChangePortalAddress);
    }
  }
  public MainWindowModel MainWindowModel
  {
    get { return _mainWindowModel; }
    set
    {
      if (_mainWindowModel == value)
        return;
      _mainWindowModel = value;
      this.rq(() => MainWindowModel);
    }
  }
  public string PortalAddress
  {
    get
    {
      // MainWindowModel is dereferenced here without a check, so it must be assigned before any of
      // these getters run; only a null User is tolerated.
      if (MainWindowModel.User == null)
      {
        return string.Empty;
      }
      return MainWindowModel.User.PortalAddress;
    }
  }
  public bool RememberMe
  {
    get
    {
      if (MainWindowModel.User == null)
      {
        return true;
      }
      return MainWindowModel.User.RememberMe;
    }
    set
    {
      // Nothing is stored when there is no user. An unchanged value neither raises a change nor
      // rewrites the settings.
      if (MainWindowModel.User == null || MainWindowModel.User.RememberMe == value)
        return;

      MainWindowModel.User.RememberMe = value;
      this.rq(() => RememberMe);

      VideoEditor.Log.XmlSettingsProgram.WriteParameters(ReservedStatics.blo(""), new string[2] { ReservedStatics.blo(""),
                                                 MainWindowModel.User.RememberMe.ToString()});
      // Credentials are written only when remembering is on and both the login and the password
      // are non-empty. Each one passes through ServiceApi.Instance.ayy together with
      // RegistrationManager.HardwareGuid before it is stored.
      if (RememberMe && !string.IsNullOrEmpty(MainWindowModel.User.Login) && !string.IsNullOrEmpty(MainWindowModel.User.Password))
      {
        VideoEditor.Log.XmlSettingsProgram.WriteParameters(ReservedStatics.blo("lZMIV\\Z"), new string[2] { ReservedStatics.blo(""),
                                                 ServiceApi.Instance.ayy(MainWindowModel.User.Login, RegistrationManager.HardwareGuid)});
        VideoEditor.Log.XmlSettingsProgram.WriteParameters(ReservedStatics.blo(""), new string[2] { ReservedStatics.blo(""),
                                                 ServiceApi.Instance.ayy(MainWindowModel.User.Password, RegistrationManager.HardwareGuid)});
      }
    }
  }
  public string UserLogin
  {
    get
    {
      if (MainWindowModel.User == null)
      {
        return string.Empty;
      }
      return MainWindowModel.User.Login;
    }
  }
  public string UserPwd
  {
    get
    {
      if (MainWindowModel.User == null)
      {
        return string.Empty;
      }
      return MainWindowModel.User.Password;
    }
  }
  public Visibility ShowProgress
  {
    get { return _showProgress; }
    set
    {
      if (_showProgress == value)
        return;
      _showProgress = value;
      // RegisterResult is the inverse of the visibility: Visible gives false, while Hidden or
      // Collapsed give true.
      RegisterResult = !(value == Visibility.Visible);
      this.rq(() => ShowProgress);
    }
  }
  public ImageSource MainIcon
  {
    get
    {
      // Each read builds a new BitmapImage from the URI rather than returning a cached one.
      return new BitmapImage(new Uri(ReservedStatics.blo("")));
    }
  }

  #endregion

  #region Methods

  public AuthenticationViewModel(MainWindowModel mainWindowModel)
  {
    MainWindowModel = mainWindowModel;

    amm();
  }
  #endregion
}
