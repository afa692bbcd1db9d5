/*
 * Keeps the product's licence and registration state for the current user: the serial key, first
 * start date, activation status, system volume serial and registration time. A single lazily
 * created instance loads these from a per-assembly isolated-storage file and writes them back with
 * Save; strings pass through the server module's encode/decode and are stored with length
 * prefixes. RegisterKey checks a serial's signature against an embedded public key, confirms it
 * with the server (registering the user first if the server does not know them), then saves.
 * CheckSerial and ShowRegisterWindow show the modal register dialog when no valid key is held.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using Microsoft.Windows.Controls;
using VideoEditor.Api;
using VideoEditor.Common;
using VideoEditor.Log;
using VideoEditor.Model;
using VideoEditor.Resources;
using VideoEditor.ServerInteraction;
using VideoEditor.UI.Dialogs;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

namespace VideoEditor.Protection
{
	internal class VideoEditorData : ModelBase
	{
	    private static VideoEditorData _instance;

        /// <summary>
        /// Defaults describe an unregistered trial. KeyStatus is set to TrialPeriod here, and Load
        /// does not read it, so it starts as TrialPeriod after each construction until RegisterKey
        /// changes it.
        /// </summary>
        public VideoEditorData()
        {
            ActivationStatus = UserRegistrationStatus.Unregistered;

            Key = string.Empty;
            FistStartDate = DateTime.Now;
            string rootLetter;
            try
            {
                // Takes the root of the system folder and strips ":\" to get the drive letter,
                // e.g. "C:\" becomes "C". If this throws, "C" is used instead.
                rootLetter = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System)).Replace(":\\", "");
            }
            catch
            {
                rootLetter = "C";
            }

            HardDrive = ServerInteractionModule.GetVolumeSerial(rootLetter);

            KeyStatus = RegisterKeyStatus.TrialPeriod;
        }

        /// <summary>
        /// Compares the stored volume serial with the serial read now, using the same drive-letter
        /// lookup as the constructor. It returns false when nothing is stored yet.
        /// </summary>
        public bool CheckHardDriveSerial()
        {
            if (HardDrive == null)
            {
                return false;
            }
            string rootLetter;
            try
            {
                rootLetter = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System)).Replace(":\\", "");
            }
            catch
            {
                rootLetter = "C";
            }
            string hddSerial = ServerInteractionModule.GetVolumeSerial(rootLetter);
            return hddSerial.Equals(HardDrive);
        }

        public UserRegistrationStatus ActivationStatus { get; set; }
        public string Key { get; set; }
        public DateTime FistStartDate { get; set; }
        public string HardDrive { get; set; }
        public DateTime UserRegistrationTime { get; set; }

        /// <summary>
        /// Built on first access. Load runs straight away, so the defaults set in the constructor
        /// are either replaced by the saved values or written out as the first file.
        /// </summary>
        public static VideoEditorData Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new VideoEditorData();
                    _instance.Load();
                }
                return _instance;
            }
        }
	    
        /// <summary>
        /// Field order here must match the order Load reads them: Key, first start date, status as
        /// 4 raw bytes, HardDrive, registration time. Dates are kept only to the day in dd.MM.yyyy
        /// form, so the time of day is lost on reload.
        /// </summary>
        public void Save()
	    {
            using (IsolatedStorageFile isfile = IsolatedStorageFile.GetUserStoreForAssembly())
            {
                using (IsolatedStorageFileStream file = new IsolatedStorageFileStream
                    (LocalizedStrings.ProductFileName, FileMode.OpenOrCreate, isfile))
                {
                    WriteString(Key, file);
                    WriteString(FistStartDate.ToString("dd.MM.yyyy"), file);
                    WriteInt32((int) ActivationStatus, file);
                    WriteString(HardDrive, file);
                    WriteString(UserRegistrationTime.ToString("dd.MM.yyyy"), file);
                    file.Close();
                }
            }
	    }

        private void WriteInt32(int val, IsolatedStorageFileStream file)
        {
            byte[] buff = BitConverter.GetBytes(val);
            file.Write(buff,0, 4);
        }

        /// <summary>
        /// Each string is encoded by the server module, turned into UTF-16 bytes and written after
        /// a 4-byte length. For example, an encoded string of 10 characters gives a prefix of 20
        /// followed by 20 bytes.
        /// </summary>
        private void WriteString(string val, IsolatedStorageFileStream file)
        {
            string encodeString = ServerInteractionModule.Instance.EncodeRequest(val,LocalizedStrings.ProductFileName);
            byte[] buff = _encoding.GetBytes(encodeString.ToCharArray());
            byte[] buffSize = BitConverter.GetBytes(buff.Length);
            file.Write(buffSize,0,4);
            file.Write(buff,0,buff.Length);
        }

        /// <summary>
        /// When no file exists yet, the current values are saved and returned as they are. This
        /// makes the first run write the defaults.
        /// </summary>
        public void Load()
        {            
            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForAssembly())
            {
                if (!iso.FileExists(LocalizedStrings.ProductFileName))
                {
                    Save();
                    return;            
                }
                using (IsolatedStorageFileStream file = new IsolatedStorageFileStream
                    (LocalizedStrings.ProductFileName, FileMode.Open, iso))
                {
                    Key = ReadString(file);
                    string dateString = ReadString(file);                
                    // ParseExact with the invariant culture mirrors the dd.MM.yyyy format written
                    // by Save. A string in any other form throws FormatException.
                    FistStartDate = DateTime.ParseExact(dateString, "dd.MM.yyyy", CultureInfo.InvariantCulture);
                    ActivationStatus = (UserRegistrationStatus) ReadInt32(file);
                    HardDrive = ReadString(file);
                    dateString = ReadString(file);                
                    UserRegistrationTime = DateTime.ParseExact(dateString, "dd.MM.yyyy", CultureInfo.InvariantCulture);
                    file.Close();

                }
            }
        }    

        private int ReadInt32(IsolatedStorageFileStream file)
        {
            byte[] buff = new byte[4];
            file.Read(buff, 0, 4);
            int val = BitConverter.ToInt32(buff, 0);
            return val;
        }

        /// <summary>
        /// A length of 0 gives an empty string without calling the decoder. Any other length reads
        /// that many bytes, turns them back from UTF-16 and decodes them with the same product-file
        /// name used when encoding.
        /// </summary>
        private string ReadString(IsolatedStorageFileStream file)
        {
            byte[] buffSize = new byte[4];
            file.Read(buffSize, 0, 4);
            int size = BitConverter.ToInt32(buffSize, 0);
            string resultStr;          
            if (size != 0)
            {
                byte[] buff = new byte[size];
                file.Read(buff, 0, size);
                resultStr = _encoding.GetString(buff);
                resultStr = ServerInteractionModule.Instance.DecodeResponse(resultStr, LocalizedStrings.ProductFileName);
            }
            else
            {
                resultStr = string.Empty; 
            }

            return resultStr;
        }

	    private RegisterKeyStatus _keyStatus;
	    public RegisterKeyStatus KeyStatus
	    {
	        get { return _keyStatus; }
	        set
	        {
	            _keyStatus = value;
	            OnPropertyChanged("KeyStatus");
            }
	    }
	    /// <summary>
	    /// Work is allowed while the key is registered or still in the trial period. IsRegistred
	    /// accepts only the registered state.
	    /// </summary>
	    public bool RightToWork
	    {
            get { return KeyStatus == RegisterKeyStatus.Registred || KeyStatus == RegisterKeyStatus.TrialPeriod; }
	    }
        public bool IsRegistred
        {
            get { return KeyStatus == RegisterKeyStatus.Registred; }
        }

        /// <summary>
        /// Steps run in order: the local signature check, then the server call, then the state
        /// update. A bad signature or a failed server call shows a warning and leaves the state
        /// unchanged. Server exceptions are logged and treated as failure. On success the first
        /// start date is reset to now, and the key and status are set and saved.
        /// </summary>
        public void RegisterKey(string serialKey, ActioUser user)
        {
            if (!SignHelper.CheckSignature(serialKey))
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow, LocalizedStrings.MsgErrorSerial, 
                    "Register serial key", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                return;
            }
            
            bool registerKeyOnServer;
            try
            {
                registerKeyOnServer = RegisterKeyOnServer(serialKey, user.Login, user.PortalAddress);
            }
            catch (Exception err)
            {
                registerKeyOnServer = false;
                VideoEditorLog.WriteException(err);
            }
            if (!registerKeyOnServer)
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow, "Error registration key on server", "Register serial key",
                    MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                return;
            }
            FistStartDate = DateTime.Now;
            Key = serialKey;
            KeyStatus = RegisterKeyStatus.Registred;
            Save();
        }

        /// <summary>
        /// Tries the key first. If the server reports UnknownUser, the login is registered as the
        /// user's e-mail with language "en" and the key is tried once more. A success on that retry
        /// stores the e-mail in the project settings. Otherwise the final key status picks the
        /// warning below. Statuses with no case here return false without a message.
        /// </summary>
        private bool RegisterKeyOnServer(string key, string login, string portal)
        {
            const string lang = "en";

            string email = login;            
            StatusRegisterKeyResult statusRegisterKeyResult =
                ServerInteractionModule.Instance.BeginInvokeRegisterKeyOnServer(portal,key,email);
            if (statusRegisterKeyResult == StatusRegisterKeyResult.RegisterSuccess)
            {
                return true;
            }
            if (statusRegisterKeyResult == StatusRegisterKeyResult.UnknownUser)
            {
                RegisterUserResult registerUserResult = ServerInteractionModule.Instance.BeginEnvokeRegisterUser(portal, email, lang);
                switch (registerUserResult)
                {

                    case RegisterUserResult.ExistentName:
                        MessageBox.Show(System.Windows.Application.Current.MainWindow, LocalizedStrings.MsgExistName,
                            "Register serial key", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);                        
                        break;
                    case RegisterUserResult.ExistentMail:
                        MessageBox.Show(System.Windows.Application.Current.MainWindow, LocalizedStrings.MsgExistMail,
                            "Register serial key", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);                        
                        break;
                    case RegisterUserResult.TimeoutExpired:
                        MessageBox.Show(System.Windows.Application.Current.MainWindow, LocalizedStrings.MsgTimeout,
                            "Register serial key", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);                        
                        break;
                    case RegisterUserResult.RegisterSuccess:
                        break;
                    default:
                        MessageBox.Show(System.Windows.Application.Current.MainWindow, LocalizedStrings.MsgRegisterError,
                            "Register serial key", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);                        
                        break;
                }
                // Each failed user registration has already shown its own message above, so it
                // returns here without trying the key again.
                if (registerUserResult != RegisterUserResult.RegisterSuccess)
                {
                    return false;
                }
                statusRegisterKeyResult = ServerInteractionModule.Instance.BeginInvokeRegisterKeyOnServer(portal, key, email);
                if(statusRegisterKeyResult == StatusRegisterKeyResult.RegisterSuccess)
                {
                    SettingsProject.Instance.LastUserMail = email;
                    SettingsProject.Save();
                    return true;
                }

            }
            switch (statusRegisterKeyResult)
            {
                case StatusRegisterKeyResult.UnknownKey:
                    MessageBox.Show(System.Windows.Application.Current.MainWindow, LocalizedStrings.MsgUnknownKey,
                        "Register serial key", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);                    
                    break;
                case StatusRegisterKeyResult.ReservedKey:
                    MessageBox.Show(System.Windows.Application.Current.MainWindow, LocalizedStrings.MsgReservedKey,
                        "Register serial key", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);                    
                    break;
                case StatusRegisterKeyResult.ExhaustedKey:
                    MessageBox.Show(System.Windows.Application.Current.MainWindow, LocalizedStrings.MsgExhaustedKey,
                        "Register serial key", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                    break;          
            }          

            return false;
        }

        private SignHelper _signHelper;
	    /// <summary>
	    /// Created once. The public key is imported from the embedded resource, and disposing the
	    /// reader also closes the resource stream.
	    /// </summary>
	    internal SignHelper SignHelper
	    {
	        get
	        {
                if(_signHelper != null)
                    return _signHelper;
                _signHelper= new SignHelper();
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("VideoEditor.public_key.xml");
                using (StreamReader reader = new StreamReader(stream))
                {
                    _signHelper.ImportKey(reader);                    
                }
	            
	            return _signHelper;
	        }
	    }

        private UserStatus _status;


        /// <summary>
        /// UTF-16 is used both when writing and when reading strings. Changing it would make files
        /// written earlier unreadable.
        /// </summary>
        private readonly System.Text.Encoding _encoding = System.Text.Encoding.Unicode;


        /// <summary>
        /// Keys that are empty or shorter than 120 characters are treated as missing without
        /// checking the signature. Either a missing key or a failed signature opens the register
        /// window in non-close mode.
        /// </summary>
        public void CheckSerial(bool alwaysShow, System.Windows.Window parentWin, ActioUser user)
        {
            if (string.IsNullOrEmpty(Instance.Key) || Instance.Key.Length < 120)
            {
                ShowRegisterWindow(false, user);
            }
            else
            {
                if (!SignHelper.CheckSignature(Instance.Key))
                {
                    ShowRegisterWindow(false, user);
                }
            }            
        }

        /// <summary>
        /// The register dialog is shown only to a user whose status is Online; any other user gets
        /// a login prompt instead. The dialog is modal and owned by the main window.
        /// </summary>
        public void ShowRegisterWindow(bool closeMode, ActioUser user)
        {
            if (user.Status != UserStatus.Online)
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow, LocalizedStrings.MsgLoginFirst,
                        "Register serial key", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                return;
            }
            RegisterKeyWindow registerWindow = new RegisterKeyWindow(closeMode)                                                    
                                                    {
                                                        Owner = System.Windows.Application.Current.MainWindow,
                                                        ShowInTaskbar = false
                                                    };
            registerWindow.ShowDialog();
        }


        /// <summary>
        /// Whole days between a fixed date and now. The result turns negative once that date has
        /// passed.
        /// </summary>
        public int CheckSerialDaysCount()
        {
            return (new DateTime(2011, 11, 1) - DateTime.Now).Days;            
        }


        /// <summary>
        /// Moves Unregistered or WaitingRegistrationConfirmation to WaitingRegistrationConfirmation
        /// and stamps the time. Nothing is saved here, so a later Save is needed to keep it.
        /// </summary>
        public void UpdateUserWaitingRegistrationStatus()
        {
            if (ActivationStatus == UserRegistrationStatus.Unregistered || ActivationStatus == UserRegistrationStatus.WaitingRegistrationConfirmation)
            {
                ActivationStatus = UserRegistrationStatus.WaitingRegistrationConfirmation;
                UserRegistrationTime = DateTime.Now;                
            }
        }

        /// <summary>
        /// Saves only when the status actually changes, so repeated calls do not rewrite the file.
        /// </summary>
        public void UpdateUserRegistrationStatus()
        {
            if (ActivationStatus != UserRegistrationStatus.Registred)
            {
                ActivationStatus = UserRegistrationStatus.Registred;
                Save();
            }
        }
    }
}
