/*
 * Application-wide settings held in one lazily created instance. The first access to Instance
 * builds it and loads it from the XML settings store, writing a file of current values first if
 * none exists. Save writes back only if the instance was ever created. The last email is stored
 * encoded through the server module, and the password is protected with DPAPI for the current
 * Windows user. Reading falls back to an older encoding, and then to the raw text, when decoding
 * fails.
 */
namespace VideoEditor.Log
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using System.Windows;

    using VideoEditor.Components.Markup.Components;
    using VideoEditor.Model;
    using VideoEditor.ServerInteraction;
    using VideoEditor.Resources;

    /// <summary>
    /// Класс загружает/сохраняет настройки проекта из xml файла
    /// </summary>
    public class SettingsProject
    {
        private string _language;
        /// <summary>
        /// A field rather than a property, because ReadFromXmlFile passes it to Enum.TryParse as an
        /// out argument.
        /// </summary>
        public EnumUpdateFrequency _launcherFrequency;
        private MediaElementType _mediaElementType;

        private double _leftPanelSize;

        #region PUBLIC PROPERTIES

        public string LastUserPwd { get; set; }
        public string LastUserMail { get; set; }
        public string PortalAddress { get; set; }
        public bool ErrorClosingApp { get; set; }
        public bool SavePwd { get; set; }
        public bool MaximizedWindow { get; set; }

        public string LastSavePath { get; set; }

        #endregion PUBLIC PROPERTIES

        #region

        private static SettingsProject _instance;

        public static SettingsProject Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SettingsProject();
                    // Loading happens only once, at creation. Later changes to the file are not
                    // reread.
                    _instance.ReadFromXmlFile();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Does nothing if Instance was never accessed, so no settings file is written in that
        /// case.
        /// </summary>
        public static void Save()
        {
            if (_instance != null)
            {
                _instance.WriteToXmlFile();
            }
        }

        #endregion

        public SettingsProject()
        {
            _language = Thread.CurrentThread.CurrentUICulture.Name;
            _language = "en-US";
            LastUserPwd = string.Empty;
            _launcherFrequency = EnumUpdateFrequency.UpdateFrequencyWeekly;
            _mediaElementType = MediaElementType.Emgu;
            _leftPanelSize = 250;
            ErrorClosingApp = true;
            MaximizedWindow = true;
        }

        #region PROPERTIES

        public string Language
        {
            get { return _language; }
            set { _language = value; }
        }

        /// <summary>
        /// Maps ru-RU to 0 and every other language to 1. The setter maps 0 to ru-RU and any other
        /// number to en-US.
        /// </summary>
        public int LanguageIndex
        {
            get
            {
                if (_language == "ru-RU")
                {
                    return 0;
                }

                if (_language == "en-US")
                {
                    return 1;
                }

                return 1;
            }
            set
            {
                switch (value)
                {
                    case 0: _language = "ru-RU"; break;
                    case 1: _language = "en-US"; break;
                    default: _language = "en-US"; break;
                }
            }
        }

        /// <summary>
        /// Gets or sets MediaElement type.
        /// </summary>
        public MediaElementType MediaElementTypeIndex
        {
            get { return _mediaElementType; }
            set { _mediaElementType = value; }
        }

        /// <summary>
        /// Gets or sets Launcher update frequency.
        /// </summary>
        public EnumUpdateFrequency LauncherFrequency
        {
            get { return _launcherFrequency; }
            set { _launcherFrequency = value; }
        }

        /// <summary>
        /// Gets or sets Left Panel Size
        /// </summary>
        public double LeftPanelSize
        {
            get { return _leftPanelSize; }
            set { _leftPanelSize = value; }
        }

        #endregion PROPERTIES

        #region METHODS

        /// <summary>
        /// Return CultureInfo class by current program language.
        /// </summary>
        public CultureInfo GetCultureInfo()
        {
            return new CultureInfo(_language);
        }

        public CultureInfo GetCultureEN()
        {
            return new CultureInfo("en-US");
        }

        /// <summary>
        /// Write program settting to xml file
        /// </summary>
        public void WriteToXmlFile()
        {
            // Language, MaximizedWindow and ErrorClosingApp are not written here, so their stored
            // entries keep whatever the file already held.
            XmlSettingsProgram.WriteParameters("LauncherSettings", "UpdateFrequency", _launcherFrequency.ToString());
            XmlSettingsProgram.WriteParameters("Interface", "LeftPanelSize", _leftPanelSize.ToString(CultureInfo.InvariantCulture));

            if (LastUserMail == null)
            {
                LastUserMail = string.Empty;
            }
            // The email goes through EncodeRequest with the product file name. ReadFromXmlFile
            // reverses this with DecodeResponse.
            XmlSettingsProgram.WriteParameters("Service", "LastUserMail", ServerInteractionModule.Instance.EncodeRequest(LastUserMail, LocalizedStrings.ProductFileName));
            
            XmlSettingsProgram.WriteParameters("Service", "PortalAddress", PortalAddress);

            if (LastUserPwd == null)
            {
                LastUserPwd = string.Empty;
            }
            // A null password becomes empty. DPAPI CurrentUser scope means only the same Windows
            // user account can decrypt the stored value.
            XmlSettingsProgram.WriteParameters("MainSettings", "LastUserPwd", Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(LastUserPwd), null, DataProtectionScope.CurrentUser)));
            XmlSettingsProgram.WriteParameters("MainSettings", "SavePwd", SavePwd.ToString());

            XmlSettingsProgram.WriteParameters("OpenedProjectFiles", "LastSavePath", LastSavePath);

        }

        /// <summary>
        /// Read program settting from xml file.
        /// </summary>
        public void ReadFromXmlFile()
        {
            // Writing first ensures the file and its entries exist before the reads below.
            if (XmlSettingsProgram.ExistsFile() == false)
            {
                WriteToXmlFile();
            }

            string val;
            object obj = XmlSettingsProgram.GetValueParameter("MainSettings", "Language");
            // The stored language is read but not used. Language is always set to en-US.
            _language = "en-US";

            obj = XmlSettingsProgram.GetValueParameter("MainSettings", "MaximizedWindow");
            if (obj != null)
            {
                try
                {
                    // Unparsable text is logged and MaximizedWindow keeps its constructor value of
                    // true.
                    MaximizedWindow = Boolean.Parse((String)obj);
                }
                catch (Exception ex)
                {
                    VideoEditorLog.WriteException(ex);
                }
            }
            else
            {
                MaximizedWindow = true;
            }

            obj = XmlSettingsProgram.GetValueParameter("MainSettings", "ErrorClosingApp");
            if (obj != null)
            {
                try
                {
                    ErrorClosingApp = Boolean.Parse((String)obj);
                }
                catch (Exception ex)
                {
                    VideoEditorLog.WriteException(ex);
                }
            }
            else
            {
                ErrorClosingApp = true;
            }

            obj = XmlSettingsProgram.GetValueParameter("LauncherSettings", "UpdateFrequency");
            if (obj != null)
            {
                // Matching is case-insensitive. On failure, TryParse sets the field to the enum's
                // default value, not the constructor's weekly setting.
                Enum.TryParse(obj.ToString(), true, out _launcherFrequency);
            }

            obj = XmlSettingsProgram.GetValueParameter("Interface", "LeftPanelSize");
            if (obj != null)
            {
                try
                {
                    _leftPanelSize = Convert.ToDouble(obj, CultureInfo.InvariantCulture);
                }
                catch
                {
                    // Unparsable text falls back to 200, not to the constructor's 250.
                    _leftPanelSize = 200;
                }
            }

            obj = XmlSettingsProgram.GetValueParameter("OpenedProjectFiles", "LastSavePath");
            if (obj != null)
            {
                LastSavePath = (string)obj;
            }

            obj = XmlSettingsProgram.GetValueParameter("Service", "LastUserMail");
            if (obj != null)
            {
                val = (string)obj;
                try
                {
                    // Text containing "@" is taken as a plain email address. Anything else is
                    // decoded, and if decoding throws, the raw stored text is used.
                    if (val.IndexOf("@") == -1)
                    {
                        val = ServerInteractionModule.Instance.DecodeResponse(val, LocalizedStrings.ProductFileName);
                    }
                }
                catch
                {
                    val = (string)obj;
                }
                LastUserMail = val;
            }

            obj = XmlSettingsProgram.GetValueParameter("Service", "PortalAddress");
            if (obj != null)
            {
                // An empty entry is replaced by a built-in default portal address. A missing entry
                // leaves PortalAddress null.
                if (!String.IsNullOrEmpty((string)obj))
                {
                    PortalAddress = (string)obj;
                }
                else
                {
                    PortalAddress = "http://www.tordenia.tv";
                }
            }
            

            obj = XmlSettingsProgram.GetValueParameter("MainSettings", "LastUserPwd");
            if (obj != null)
            {
                val = (string)obj;
                try
                {
                    // First tries DPAPI on Base64 text. If that fails, the older encoding is
                    // tried. If both fail, the raw stored text is kept as the password.
                    try
                    {
                        val = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(val), null, DataProtectionScope.CurrentUser));
                    }
                    catch
                    {
                        // A file written before the password was protected holds the old encoding.
                        val = ServerInteractionModule.Instance.DecodeResponse(val, LocalizedStrings.ProductFileName);
                    }
                }
                catch
                {
                    val = (string)obj;
                }
                LastUserPwd = val;
            }

            obj = XmlSettingsProgram.GetValueParameter("MainSettings", "SavePwd");
            if (obj != null)
            {
                // Boolean.Parse is not guarded here. A value other than true or false throws out
                // of ReadFromXmlFile, and so out of the first Instance access.
                SavePwd = Boolean.Parse(obj.ToString());
            }
        }
        #endregion

        #region Помощники

        public static string CreateFolderCalmeno()
        {
            // The folder sits under the user's roaming application data and is created if missing.
            // The same path is returned either way.
            string calmeno = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\TordeNiaEditor";
            if (!Directory.Exists(calmeno))
            {
                Directory.CreateDirectory(calmeno);
            }
            return calmeno;

        }

        #endregion Помощники
    }
}
