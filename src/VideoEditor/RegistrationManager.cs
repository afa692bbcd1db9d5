/*
 * Holds registration state and an identifier derived from the hardware. The static constructor
 * reads two product strings from resources and takes the root of the system folder's path, using a
 * fixed value if that throws. It passes that root to ServiceApi.azl, then hashes the reversed
 * UTF-16 bytes of the result with MD5 to form a GUID string. Instance builds the single shared
 * object on first use, names its file after that GUID and calls ahs on it.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Management;
using VideoEditor.Log;
using VideoEditor.Model;
using VideoEditor.UI.Dialogs;
using VideoEditor.Properties;

namespace VideoEditor
{
    internal sealed partial class RegistrationManager : ViewModelBase
    {
        internal static string ProductName;

        internal static string ProductLabel;

        /// <summary>
        /// Product IDentifier. HardwareID
        /// </summary>
        internal static string HardwareGuid;

        /// <summary>
        /// Shared instance, created on the first access to Instance.
        /// </summary>
        private static RegistrationManager _instance;

        internal string ProductFileName;

        private LicenseValidator _licenseValidator;
        private RegisterKeyWindow _registerKeyWindow;
        private UserRegistrationStatus _activationStatus;
        private DateTime _regDate;
        private static string _hardDrive;
        private DateTime _keyDate;
        private RegisterKeyStatus _keyStatus;
        private string _pid;

        public RegistrationManager()
        {
            ActivationStatus = UserRegistrationStatus.Unregistered;
            Key = string.Empty;
            PID = string.Empty;
            iL = DateTime.Now;
            iK = RegisterKeyStatus.TrialPeriod;
        }

        static RegistrationManager()
        {
            ProductName = StaticHelpers.avo(VideoEditor.Resources.Resources.LocalizedStringOne);
            ProductLabel = StaticHelpers.avo(VideoEditor.Resources.Resources.LocalizedStringFour);

            string systemDirectory;

            try
            {
                // Any failure while resolving the system path falls through to the fixed value in
                // the catch block.
                systemDirectory = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System)).Replace(ReservedStatics.blo("\u0005c"), string.Empty);
            }
            catch
            {
                systemDirectory = ReservedStatics.blo("|");
            }

            HardDrive = ServiceApi.azl(systemDirectory);
            // Reversing the bytes before hashing changes the digest; MD5's 16-byte output fills
            // the Guid exactly.
            var b = Encoding.Unicode.GetBytes(HardDrive);
            Array.Reverse(b);
            var m = new MD5CryptoServiceProvider();
            var mb = m.ComputeHash(b);
            HardwareGuid = new Guid(mb).ToString(ReservedStatics.blo("{"));
        }

        public string Key { get; set; }

        public static RegistrationManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    // ProductFileName is assigned in the initializer, before ahs is called.
                    _instance = new RegistrationManager { ProductFileName = HardwareGuid };
                    _instance.ahs();
                }
                return _instance;
            }
        }

        public string PID
        {
            get
            {
                return _pid;
            }
            // PID can be changed only from inside this class.
            private set
            {
                _pid = value;
            }
        }
    }
}
