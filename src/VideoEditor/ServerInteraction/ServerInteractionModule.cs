/*
 * Connects the video editor to a portal web server. It registers users and licence keys, checks
 * user status, logs in, manages the user's services on the server, and uploads projects, videos
 * and images. Licensing and login calls post url-encoded fields scrambled by EncodeRequest,
 * together with a per-request magic number that the reply must echo back. Each reply is checked in
 * two steps: ChekSignature verifies its DSA signature against an embedded public key, and
 * DecodeResponse unscrambles its first line. A successful UserAuthentication stores session
 * cookies in a field that the service methods and UploadFile send back, so login has to come
 * first. Upload calls pass multipart forms to helper form classes and report progress either to
 * the main window's progress dialog or to a model.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.InteropServices;
using VideoEditor.Log;
using VideoEditor.UI.Dialogs;
using VideoEditor.Model;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Windows.Controls;
using System.Windows;

namespace VideoEditor.ServerInteraction
{
    /// <summary>
    /// Single shared client for all portal requests, reached through Instance. It holds the DSA
    /// verifier, the two text encodings, the login cookies and the last server result code, and
    /// later calls read these.
    /// </summary>
    public class ServerInteractionModule
    {
        /// <summary>
        /// Win32 volume query bound through P/Invoke. Within this class only GetVolumeSerial calls
        /// it, passing a drive root and reading back just the serial number.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern long GetVolumeInformation(string PathName,
          StringBuilder VolumeNameBuffer, UInt32 VolumeNameSize, ref UInt32 VolumeSerialNumber,
          ref UInt32 MaximumComponentLength, ref UInt32 FileSystemFlags,
          StringBuilder FileSystemNameBuffer, UInt32 FileSystemNameSize);
         /// <summary>
         /// Holds the numeric result code from the last registration or login reply that parsed and
         /// carried the right magic number. UserAuthentication sets it to 5 when sending or reading
         /// fails. It is left as it was when a reply fails to parse, fails its signature or echoes
         /// a different magic number.
         /// </summary>
         public int LastErrorCode { get; set; }

        #region Singleton

        /// <summary>
        /// Backing field for Instance; it stays null until the first read.
        /// </summary>
        static private ServerInteractionModule _instance;

        static public ServerInteractionModule Instance
        {
            get
            {
                // Lazy creation: the first read builds the module, which also loads and imports
                // the embedded DSA public key, and every later read returns that same object. The
                // check and the assignment run without any lock.
                if (ServerInteractionModule._instance == null)
                {
                    ServerInteractionModule._instance = new ServerInteractionModule();
                }

                return ServerInteractionModule._instance;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Supplies ProgressDialogModel to SendProjectToSite and to the three Begin wrappers. It
        /// has to be assigned before any of those run, because they use it without a null check.
        /// </summary>
        public MainWindowModel MainWindowModel;

        /// <summary>
        /// Set from the text after the first '|' in a successful SendProjectToSite reply; a success
        /// reply without '|' leaves the old value.
        /// </summary>
        public string ProjectId { get; set; }

        #region Sever Constants

        /// <summary>
        /// Пароль для запроса Login
        /// </summary>
        private const string pwdclient = "PWD_CLIENT_PLACEHOLDER";

        /// <summary>
        /// Пароль для ответа Login
        /// </summary>
        private const string pwdserver = "PWD_SERVER_PLACEHOLDER";

        /// <summary>
        /// Путь для регистрации пользователя
        /// </summary>
        private const string RegisterUserUrl = "/user_control/user_register.php";

        /// <summary>
        /// Путь для проверки состояния пользователя
        /// </summary>
        private const string CheckUserUrl = "/user_control/user_access.php";

        /// <summary>
        /// Путь для регистрации ключа
        /// </summary>
        private const string RegisterKeyUrl = "/user_control/register_key.php";


        /// <summary>
        /// Each path is concatenated directly onto the portal argument with no separator, so portal
        /// carries the scheme and host. SendProjectToSite posts its multipart form to this path.
        /// </summary>
        private const string AddProjectUrl = "/addvideo";
        /// <summary>
        /// Target of GetVideoStatus, which asks whether the server already holds a video with a
        /// given MD5 sign for a project.
        /// </summary>
        private const string VideoStatusUrl = "/addvideo_status";
        /// <summary>
        /// Shared by the get_service_types, get_services and delete_service requests; the struct id
        /// inside each XML body selects the action.
        /// </summary>
        private const string ServerServices = "/services/services_xml.php";
        /// <summary>
        /// Login endpoint for UserAuthentication; its reply supplies the session cookies kept in
        /// the cookie field.
        /// </summary>
        private const string ServerUser = "/user_control/user_login.php";
        /// <summary>
        /// Returns the field layout for a new service of one type, which ParseServiceForms reads.
        /// </summary>
        private const string ServerServicesCreateForm = "/services/create_service_form_xml.php";
        /// <summary>
        /// Receives the XML built by CreateService and answers with the new service id.
        /// </summary>
        private const string ServerServicesCreate = "/services/create_service_xml.php";
        /// <summary>
        /// Returns the fields and current values of an existing service for editing.
        /// </summary>
        private const string ServerServicesEditForm = "/services/edit_service_form_xml.php";
        /// <summary>
        /// Receives EditService's XML; a reply containing &gt;OK&lt; counts as success.
        /// </summary>
        private const string ServerServicesEdit = "/services/edit_service_xml.php";
        /// <summary>
        /// Status target of GetUploadVideoStatus in the newer upload flow.
        /// </summary>
        private const string UploadStatusUrl = "/addvideo3_status";
        /// <summary>
        /// Multipart target of UploadProject.
        /// </summary>
        private const string UploadProjectUrl = "/addvideo3";
        /// <summary>
        /// Target of UploadFile, which sends one ImageFile part along with the session cookies.
        /// </summary>
        private const string ServerServicesUploadImage = "/services/upload_image.php";

        #region Status messages

        /// <summary>
        /// Reply words for key registration and status checks. A decoded first line matches only
        /// when it equals one of these words followed by the request's five-digit magic number,
        /// compared case-insensitively, e.g. "RegisterSuccess00412".
        /// </summary>
        private const string MsgRegisterSuccess = "RegisterSuccess";
        private const string MsgExistentName = "ExistentName";
        private const string MsgExistentMail = "ExistentMail";
        private const string MsgError = "Error";
        /// <summary>
        /// This and the following words up to MsgUnknownUser, plus MsgTrialPeriodPlus, are the
        /// replies GetUserStatus maps to StatusUserResult values.
        /// </summary>
        private const string MsgActivated = "Activated";
        private const string MsgWrongInfo = "WrongInfo";
        private const string MsgTrialPeriod = "TrialPeriod";
        private const string MsgTrialPeriodPlus = "TrialPeriodPlus";
        private const string MsgBlocked = "Blocked";
        private const string MsgUnknownUser = "UnknownUser";
        /// <summary>
        /// Key-specific replies checked by RegisterUserKey after MsgRegisterSuccess and
        /// MsgUnknownUser.
        /// </summary>
        private const string MsgUnknownKey = "UnknownKey";
        private const string MsgReservedKey = "ReservedKey";
        private const string MsgExhaustedKey = "ExhaustedKey";

        #endregion
        #endregion

        /// <summary>
        /// Подпись дифференцированая (для проверки подписей от сервера)
        /// </summary>
        private readonly DSASignatureDeformatter DSADeformatter;
        /// <summary>
        /// Code page 1251, one byte per character. It is used for url-encoded and most service
        /// request bodies, and for the bytes that EncodeRequest and DecodeResponse scramble.
        /// </summary>
        private readonly Encoding encoding;
        /// <summary>
        /// Used for the text whose SHA-1 digest is checked against a signature, and for the
        /// CreateService and EditService bodies.
        /// </summary>
        private readonly Encoding encodingUTF8;

        /// <summary>
        /// Session cookies from the last login reply that passed the signature check and decoded to
        /// a non-empty line, whatever result code it carried. The service methods copy them into a
        /// new CookieContainer per request, and all of them except UploadFile return early while
        /// this is null.
        /// </summary>
        private CookieCollection cookie;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ServerInteractionModule()
        {
           // Reads the public key from the embedded resource "VideoEditor.public_key.xml". If that
           // resource is absent, GetManifestResourceStream yields null and the StreamReader
           // constructor throws, so the singleton cannot be built.
           DSACryptoServiceProvider publicKey = this.ImportKey(new StreamReader(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("VideoEditor.public_key.xml")));

            // Создайте объект DSASignatureDeformatter и передайте ему объект DSACryptoServiceProvider.
            this.DSADeformatter = new DSASignatureDeformatter(publicKey);

            // GetEncoding throws here if code page 1251 cannot be resolved on the running
            // platform.
            this.encoding = Encoding.GetEncoding(1251);
            this.encodingUTF8 = new UTF8Encoding();
        }

        /// <summary>
        /// Кодирование строки на обмен по сети
        /// </summary>
        /// <param name="requestString"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public string EncodeRequest(string requestString, string pwd)
        {
            // Scrambles the text in place, then writes each byte as two lowercase hex digits, so n
            // characters become 2n hex characters. Bytes are visited starting at index n/2 and
            // wrapping round. Each byte is XORed with a character of pwd and with its left
            // neighbour; for every byte but the first one visited, that neighbour has already been
            // scrambled. DecodeResponse undoes this by taking the same steps in reverse order.
            byte[] tmp = this.encoding.GetBytes(requestString);

            // Counting characters here matches the byte count, because code page 1251 maps each
            // character to exactly one byte.
            int messageLength = requestString.Length;
            int pwdLength = pwd.Length;

            // Start offset. Example with n = 4: dist is 2, so indices are processed in the order
            // 2, 3, 0, 1. Index 2 is mixed with the still-original byte 1, while index 3 is mixed
            // with the freshly scrambled byte 2.
            int dist = messageLength / 2;

            int tmpInd = 0;
            int tmpIndPrev = 0;
            int tmpPwdInd = 0;

            // An empty input skips this loop and produces an empty string, and dist is 0 in that
            // case.
            for (int i = 0; i < messageLength; i++)
            {
                // Because i covers 0 to n-1 and the shift is taken modulo n, every index is
                // visited exactly once.
                tmpInd = (i + dist) % messageLength;
                // Left neighbour with wrap-around, so index 0 pairs with index n-1. Adding
                // messageLength before the modulo keeps the value non-negative.
                tmpIndPrev = (tmpInd - 1 + messageLength) % messageLength;

                // The key index follows the shifted position modulo pwd's length, so a key shorter
                // than the text repeats. An empty pwd with non-empty text throws
                // DivideByZeroException here.
                tmpPwdInd = (i + dist) % pwdLength;

                // XOR with a char yields an int; the byte casts keep its low eight bits, so the
                // result fits back into the array.
                tmp[tmpInd] = (byte)((byte)(tmp[tmpInd] ^ pwd[tmpPwdInd]) ^ tmp[tmpIndPrev]);
            }

            string outString = string.Empty;

            // Each byte becomes exactly two digits ("x2" pads, e.g. 0x0A gives "0a"), which
            // DecodeResponse relies on when it reads fixed pairs.
            foreach (byte ch in tmp)
            {
                outString += ch.ToString("x2");
            }
            return outString;
        }

        /// <summary>
        /// Декодирование строки полученной по сети
        /// </summary>
        /// <param name="responseString"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public string DecodeResponse(string responseString, string pwd)
        {
            // Each pair of hex digits becomes one byte. Integer division halves the length, so an
            // odd trailing digit is ignored, and a non-hex pair makes byte.Parse throw
            // FormatException.
            int length = responseString.Length / 2;
            byte[] tmp = new byte[length];

            for (int i = 0; i < length; i++)
                tmp[i] = byte.Parse(responseString.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber);

            int messageLength = tmp.Length;
            int pwdLength = pwd.Length;

            // Uses the same start offset as EncodeRequest, computed from the byte count, so both
            // sides visit the same indices.
            int dist = messageLength / 2;

            int tmpInd = 0;
            int tmpIndPrev = 0;
            int tmpPwdInd = 0;

            // Walking i downward undoes the encoding steps from last to first. When a byte is
            // restored, its left neighbour still holds the scrambled value the encoder mixed in.
            // The exception is the final restore (i = 0): its neighbour was restored first and is
            // back to the original value, just as the encoder saw it. With 4 bytes the restore
            // order is 1, 0, 3, 2.
            for (int i = messageLength - 1; i >= 0; i--)
            {
                tmpInd = (i + dist) % messageLength;
                tmpIndPrev = (tmpInd - 1 + messageLength) % messageLength;

                tmpPwdInd = (i + dist) % pwdLength;

                // XOR is its own inverse, so repeating the encoder's two XORs with the same key
                // character and the same neighbour value brings the byte back.
                tmp[tmpInd] = (byte)((byte)(tmp[tmpInd] ^ pwd[tmpPwdInd]) ^ tmp[tmpIndPrev]);
            }
            // Turns the restored bytes back into text with code page 1251, the encoding
            // EncodeRequest started from.
            return this.encoding.GetString(tmp);
        }

        /// <summary>
        /// Получить сигнатуру(HASH) строки
        /// </summary>
        public string GetMD5HashString(string input)
        {
            // Hashes the UTF-8 bytes of input with MD5 and returns the 16-byte digest as 32
            // lowercase hex characters. Login and upload forms send passwords in this form.
            MD5CryptoServiceProvider metOb = new MD5CryptoServiceProvider();

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(input);
            bytes = metOb.ComputeHash(bytes);

            StringBuilder str = new StringBuilder();

            // Two digits per byte keep the output at a fixed length of 32 characters.
            foreach (byte b in bytes)
                str.Append(b.ToString("x2").ToLower());

            return str.ToString();
        }

        /// <summary>
        /// Получить сигнатуру(HASH) строки
        /// </summary>
        public byte[] GetMD5Hash(string input)
        {
            // Same MD5 digest as GetMD5HashString, but returned as the raw 16 bytes instead of hex
            // text.
            MD5CryptoServiceProvider metOb = new MD5CryptoServiceProvider();

            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(input);
            bytes = metOb.ComputeHash(bytes);

            return bytes;
        }


        /// <summary>
        /// Получить сигнатуру(HASH) строки
        /// </summary>
        public static byte[] GetMD5Hash(byte[] input)
        {
            // Digest of an already encoded byte array, so no text conversion takes place.
            MD5CryptoServiceProvider metOb = new MD5CryptoServiceProvider();
            byte[] bytes = metOb.ComputeHash(input);
            return bytes;
        }

        /// <summary>
        /// Получить MD5 hash файла
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string GetMD5HashFromFile(string filePath)
        {
            try
            {
                // Streams the whole file through MD5 and returns 32 lowercase hex characters. Any
                // failure, such as a missing or locked file, is logged and becomes an empty
                // string, which upload callers then send as the sign.
                FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < retVal.Length; i++)
                    sb.Append(retVal[i].ToString("x2"));

                return sb.ToString();
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
                return string.Empty;
            }
        }

        #region User

        /// <summary>
        /// Asks the server whether it already stores the video identified by videoSign for this
        /// project. The multipart form is built and sent before the try block, so exceptions from
        /// that step reach the caller; only reading the reply is guarded. A reply containing
        /// FLV_EXIST gives Already, other non-empty text gives Absent, and an empty body or a read
        /// failure gives RequestError.
        /// </summary>
        public VideoStatus GetVideoStatus(string portal, string projectId, string videoSign, string userLogin, string userPwd)
        {
            WebRequest req = WebRequest.Create(portal + VideoStatusUrl);
            // HttpWebRequest.Timeout also bounds the GetResponse call below, so a slow server ends
            // in the catch after 10 seconds.
            req.Timeout = 10000;

            using (MultiPartForm form = new MultiPartForm((HttpWebRequest)req))
            {
                form.AddData("ProjectId", projectId);
                form.AddData("VideoSign", videoSign);
                form.AddData("UserLogin", userLogin);
                // The password is sent as its MD5 hex digest, the same form SendProjectToSite and
                // the upload methods use.
                form.AddData("UserPwd", GetMD5HashString(userPwd));
                form.SendForm();
            }

            string webString = string.Empty;
            try
            {
                // SendForm has already written the request; GetResponse now waits for the server's
                // answer.
                using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
                {
                    using (StreamReader webSr = new StreamReader(response.GetResponseStream()))
                    {
                        webString = webSr.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
                return VideoStatus.RequestError;
            }
            if (string.IsNullOrEmpty(webString))
            {
                return VideoStatus.RequestError;
            }
            if (webString.IndexOf("FLV_EXIST") != -1)
            {
                return VideoStatus.Already;
            }
            return VideoStatus.Absent;
        }

        /// <summary>
        /// Отправить проект на сервер
        /// </summary>
        /// <param name="portal"></param>
        /// <param name="projectName"></param>
        /// <param name="avsPath"></param>
        /// <param name="videoPath"></param>
        /// <param name="userLogin"></param>
        /// <param name="userPwd"></param>
        /// <param name="projectId"></param>
        /// <returns></returns>
        public AddProjectResult SendProjectToSite(string portal, string projectName, string avsPath, string videoPath, string userLogin, string userPwd, string projectId)
        {
            // Uploads a project as one multipart POST. It sends the name, the AVS file and its
            // MD5, the video and its MD5 unless the server already has them, the login, the hashed
            // password, an optional screenshot and the project id. Progress goes to the main
            // window's progress dialog, and the reply text is mapped onto AddProjectResult. If the
            // video cannot be hashed, videoSign is empty and is still sent.
            string videoSign = GetMD5HashFromFile(videoPath);
            VideoStatus videoStatus = VideoStatus.Absent;

            // The status probe runs only for an existing project; with an empty or null id the
            // video is always uploaded.
            if (!string.IsNullOrEmpty(projectId))
            {
                videoStatus = GetVideoStatus(portal, projectId, videoSign, userLogin, userPwd);
            }

            // A screenshot is attached only if a file named screen.jpg exists in the user's temp
            // folder at this moment.
            string screenPath = Path.GetTempPath() + "screen.jpg";

            AddProjectResult result = AddProjectResult.ErrorParameters;

            WebRequest req = WebRequest.Create(portal + AddProjectUrl);
            // 1,500,000 ms is 25 minutes, leaving room for large video uploads.
            req.Timeout = 1500000;

            using (MultiPartForm form = new MultiPartForm((HttpWebRequest)req))
            {
                // Starts at 1 rather than 0, so a position event that arrives before LengthChanged
                // divides by 1 instead of 0.
                long length = 1;

                form.AddData("ProjectName", projectName);
                form.AddFile("AVSData", avsPath);
                form.AddData("AVSSign", GetMD5HashFromFile(avsPath));
                // A video the server already has (same project and MD5) is not sent again; the
                // form then has neither VideoData nor VideoSign.
                if (videoStatus != VideoStatus.Already)
                {
                    form.AddFile("VideoData", videoPath);
                    form.AddData("VideoSign", videoSign);
                }
                form.AddData("UserLogin", userLogin);
                form.AddData("UserPwd", GetMD5HashString(userPwd));
                if (File.Exists(screenPath))
                {
                    form.AddFile("ScreenImage", screenPath);
                }
                // The id goes out even when empty, which is the case for a project not yet on the
                // server.
                form.AddData("ProjectId", projectId);

                // The form reports its total byte count; the lambda writes it into the captured
                // local so the position handler below can read it.
                form.LengthChanged += (s, e) => { length = e.Value; };

                form.PositionChanged += delegate(object s, EventArgs<long> e)
                {
                    // Percent sent: 250,000 bytes out of 1,000,000 gives 25.0.
                    double value = ((double)e.Value * 100) / ((double)length);
                    this.MainWindowModel.ProgressDialogModel.SetProgress(value);
                };

                form.SendForm();
            }

            string webString = string.Empty;

            try
            {
                // Any failure while waiting for or reading the reply, not only a timeout, is
                // reported as TimeoutExpired.
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                {
                    using (StreamReader webSr = new StreamReader(resp.GetResponseStream()))
                    {
                        webString = webSr.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
                return AddProjectResult.TimeoutExpired;
            }
            
            // An empty body means the server answered without a status word.
            if (string.IsNullOrEmpty(webString))
            {
                return AddProjectResult.UploadError;
            }

            // Success is detected by substring, so the reply may carry extra fields.
            // "UPLOAD_SUCCESS|abc" stores "abc" as ProjectId.
            if (webString.IndexOf("UPLOAD_SUCCESS") != -1)
            {
                string[] arrayList = webString.Split('|');
                if (arrayList.Length > 1)
                {
                    this.ProjectId = arrayList[1];
                }
                result = AddProjectResult.UploadSuccess;
                return result;
            }

            // All other replies must match a word exactly. Both checksum failures map to
            // UploadError, and so does any unknown text.
            switch (webString)
            {
                case "UPLOAD_ERROR":
                case "FAILED_AVS_CHECKSUM":
                case "FAILED_FLV_CHECKSUM":
                    result = AddProjectResult.UploadError;
                    break;
                case "USER_NOT_REGISTERED":
                    result = AddProjectResult.UserNotRegistered;
                    break;
                case "USER_LOGIN_ERROR":
                    result = AddProjectResult.UserLoginError;
                    break;
                case "USER_NOT_ACTIVATED_LIMIT_EXCEPT":
                    result = AddProjectResult.UserNotActivatedLimitExcept;
                    break;
                default:
                    result = AddProjectResult.UploadError;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Register User
        /// </summary>
        /// <param name="portal"></param>
        /// <param name="mail"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public RegisterUserResult RegisterUser(string portal, string mail, string pwd)
        {
            // Registers a new account. The mail, password, running version, an is_beta flag and a
            // magic number are each scrambled with pwdclient and posted as url-encoded fields. The
            // request is written before the try block, so failures while sending reach the caller.
            // Once the reply arrives, any exception while reading, splitting, verifying or parsing
            // it becomes TimeoutExpired.
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(portal + ServerInteractionModule.RegisterUserUrl);

            // Form encoding matches the name=value&... body built below.
            req.ContentType = "application/x-www-form-urlencoded";
            req.Method = @"POST";
            req.KeepAlive = true;

            // Each field is scrambled with pwdclient, while replies are unscrambled with
            // pwdserver.
            string encMail = this.EncodeRequest(mail, ServerInteractionModule.pwdclient);
            string encPwd = this.EncodeRequest(pwd, ServerInteractionModule.pwdclient);

            string encVersion = this.EncodeRequest(App.CurrentVersion, ServerInteractionModule.pwdclient);

            DateTime dtNow = DateTime.Now;
            // The magic number is the current millisecond, 0 to 999, padded to five digits: 37 ms
            // gives "00037". The server must echo it back, which ties the reply to this request.
            int milisec = dtNow.Millisecond;
            var encODD = milisec.ToString("D5");  //ODD = Оnce During a Day

            // is_beta is always sent as "1", because the second assignment replaces the first.
            string encTestPeriod = "0";
            encTestPeriod = "1";

            var encTestPeriodStr = this.EncodeRequest(encTestPeriod, ServerInteractionModule.pwdclient);
            var encoded_magic = this.EncodeRequest(encODD, ServerInteractionModule.pwdclient);

            // Scrambled values consist only of hex digits, so they need no URL escaping in this
            // body.
            string request = string.Format(@"user_mail={0}&user_password={1}&editor_version={2}&is_beta={3}&magic_number={4}",
                encMail, encPwd, encVersion, encTestPeriodStr, encoded_magic);

            // ContentLength must equal the exact number of bytes written below, so the bytes are
            // produced first.
            byte[] requestBytes = this.encoding.GetBytes(request);

            req.ContentLength = requestBytes.Length;
            req.Timeout = 20000;

            // GetRequestStream opens the connection; closing the stream finishes the body before
            // GetResponse is called.
            using (Stream sendStream = req.GetRequestStream())
            {
                sendStream.Write(requestBytes, 0, requestBytes.Length);
                sendStream.Close();
            }

            string webString = string.Empty;
            List<byte> bytes = new List<byte>();

            try
            {
                using (HttpWebResponse wr = (HttpWebResponse)req.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(wr.GetResponseStream()))
                    {
                        webString = sr.ReadToEnd();
                    }
                }

                // If there is no newline, IndexOf returns -1 and Substring throws, and the catch
                // turns that into TimeoutExpired.
                int firstLineIndex = webString.IndexOf("\n");
                string firstLine = webString.Substring(0, firstLineIndex);
                // The first line is the scrambled, hex-encoded payload; it decodes to the XML that
                // ParseRegisterUserResult reads.
                string decodeFirstLine = this.DecodeResponse(firstLine, ServerInteractionModule.pwdserver);

                int length = webString.Length;

                // The signature starts two characters after the newline here. GetUserStatus and
                // RegisterUserKey start one character after it, while UserAuthentication also
                // skips two.
                string response = webString.Substring(firstLineIndex + 2, length - firstLineIndex - 2);

                // The signature covers the first line as received, still scrambled, not its
                // decoded text.
                bool checkSignature = this.ChekSignature(response, firstLine);

                if (!checkSignature)
                {
                    return RegisterUserResult.SignatureError;
                }

                // DecodeResponse returns an empty string only for a first line shorter than two
                // characters, such as a reply that begins with the newline.
                if (string.IsNullOrEmpty(decodeFirstLine))
                {
                    return RegisterUserResult.Error;
                }

                return this.ParseRegisterUserResult(decodeFirstLine, encODD);
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
                return RegisterUserResult.TimeoutExpired;
            }
        }

        /// <summary>
        /// Регистрация пользователя
        /// </summary>
        /// <param name="str"></param>
        /// <param name="magic"></param>
        private RegisterUserResult ParseRegisterUserResult(string str, string magic)
        {
            // Reads the decoded XML reply. Among the root's child var elements, id="result"
            // carries a hexadecimal code and id="magic_number" must equal the magic sent. Any
            // parse problem returns Error without touching LastErrorCode; this includes a
            // non-element child, where the as-cast yields null and reading Name throws.
            RegisterUserResult regRes = RegisterUserResult.Error;
            int result = 0;
            string magic_number = null;

            try
            {
                XElement root = XElement.Parse(str);
                foreach (var rootNode in root.Nodes())
                {
                    if ((rootNode as XElement).Name != "var")
                        continue;

                    // SingleOrDefault returns null when the id attribute is absent; elements
                    // without it are skipped.
                    var attribute = (rootNode as XElement).Attributes().SingleOrDefault(x => x.Name == "id");
                    if (attribute != null)
                    {
                        if (attribute.Value.Equals("result"))
                        {
                            // Base-16 conversion: "0" to "3" map to the cases below, while "a" is
                            // 10 and falls to Error.
                            result = Convert.ToInt32((rootNode as XElement).Value, 16);
                        }
                        if (attribute.Value.Equals("magic_number"))
                        {
                            magic_number = (rootNode as XElement).Value;
                        }
                    }
                }
            }
            catch
            {
                return regRes;
            }

            // A missing magic_number stays null, which never equals the five-digit string, so that
            // case also yields SignatureError.
            if (magic != magic_number)
                return RegisterUserResult.SignatureError;

            switch (result)
            {
                case 0:
                    regRes = RegisterUserResult.RegisterSuccess; break;
                case 1:
                    regRes = RegisterUserResult.PasswordError; break;
                case 2:
                    regRes = RegisterUserResult.ExistentMail; break;
                case 3:
                    regRes = RegisterUserResult.MailError; break;
                default:
                    regRes = RegisterUserResult.Error; break;
            }

            // Recorded for every code, including ones outside 0 to 3.
            LastErrorCode = result;

            return regRes;
        }

        /// <summary>
        /// Чтение статуса пользователя
        /// </summary>
        /// <param name="portal"></param>
        /// <param name="name"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public StatusUserResult GetUserStatus(string portal, string name, string pwd)
        {
            // Checks a user's licence state. The name, password, C: volume serial and a magic
            // number are scrambled and posted, and the reply's first line decodes to a status word
            // with the magic number appended. Failures while sending or receiving give
            // TimeoutExpired. Splitting and verifying the reply happen outside the try, so a reply
            // without a newline, or with non-hex text, makes this method throw.
            WebRequest req = WebRequest.Create(portal + ServerInteractionModule.CheckUserUrl);
            req.ContentType = @"application/x-www-form-urlencoded";
            req.Method = @"POST";
            ((HttpWebRequest)req).KeepAlive = true;

            string encName = this.EncodeRequest(name, ServerInteractionModule.pwdclient);
            string encPwd = this.EncodeRequest(pwd, ServerInteractionModule.pwdclient);

            // The system drive's volume serial identifies this machine to the server; "0" is sent
            // when the query fails.
            string volumeSerial = GetVolumeSerial("C");

            string encPCInfo = this.EncodeRequest(volumeSerial, ServerInteractionModule.pwdclient);

            DateTime dtNow = DateTime.Now;
            int milisec = dtNow.Millisecond;
            // Same millisecond-based magic number as RegisterUser, e.g. "00412".
            var encODD = milisec.ToString("D5");  //ODD = Оnce During a Day

            string encMagic = this.EncodeRequest(encODD, ServerInteractionModule.pwdclient);

            // Field names here differ from RegisterUser's, because each endpoint expects its own
            // names.
            string request = String.Format(@"username={0}&userpass={1}&userinfo={2}&magicnumber={3}",
                encName, encPwd, encPCInfo, encMagic);

            byte[] requestBytes = this.encoding.GetBytes(request);

            req.ContentLength = requestBytes.Length;
            // Bounds both opening the request stream and waiting for the response.
            req.Timeout = 20000;

            string webString = string.Empty;

            try
            {
                // Here the write sits inside the try, so a send failure also becomes
                // TimeoutExpired.
                using (Stream sendStream = req.GetRequestStream())
                {
                    sendStream.Write(requestBytes, 0, requestBytes.Length);
                    sendStream.Close();
                }

                List<byte> bytes = new List<byte>();

                using (HttpWebResponse wr = (HttpWebResponse)req.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(wr.GetResponseStream()))
                    {
                        webString = sr.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
                return StatusUserResult.TimeoutExpired;
            }
            int firstLineIndex = webString.IndexOf("\n");

            string firstLine = webString.Substring(0, firstLineIndex);
            string decodeFirstLine = this.DecodeResponse(firstLine, ServerInteractionModule.pwdserver);

            int length = webString.Length;

            // The signature part starts right after the newline.
            string response = webString.Substring(firstLineIndex + 1, length - firstLineIndex - 1);

            bool checkSignature = this.ChekSignature(response, firstLine);

            if (!checkSignature)
            {
                return StatusUserResult.SignatureError;
            }

            if (string.IsNullOrEmpty(decodeFirstLine))
            {
                return StatusUserResult.Error;
            }


            // Each comparison needs the exact echoed magic. With magic "00412", "ACTIVATED00412"
            // matches Activated, but "Activated00413" falls through to Error.
            if (decodeFirstLine.Equals(MsgActivated + encODD, StringComparison.InvariantCultureIgnoreCase))
            {
                return StatusUserResult.Activated;
            }
            if (decodeFirstLine.Equals(MsgWrongInfo + encODD, StringComparison.InvariantCultureIgnoreCase))
            {
                return StatusUserResult.WrongInfo;
            }
            if (decodeFirstLine.Equals(MsgTrialPeriod + encODD, StringComparison.InvariantCultureIgnoreCase))
            {
                return StatusUserResult.TrialPeriod;
            }
            if (decodeFirstLine.Equals(MsgBlocked + encODD, StringComparison.InvariantCultureIgnoreCase))
            {
                return StatusUserResult.Blocked;
            }
            if (decodeFirstLine.Equals(MsgUnknownUser + encODD, StringComparison.InvariantCultureIgnoreCase))
            {
                return StatusUserResult.UnknownUser;
            }
            if (decodeFirstLine.Equals(MsgTrialPeriodPlus + encODD, StringComparison.InvariantCultureIgnoreCase))
            {
                return StatusUserResult.TrialPeriodPlus;
            }

            // Reached by any verified reply whose word or magic number matches none of the six
            // known statuses.
            return StatusUserResult.Error;
        }

        /// <summary>
        /// Регистрация ключа
        /// </summary>
        /// <param name="portal"></param>
        /// <param name="key"></param>
        /// <param name="mail"></param>
        /// <returns></returns>
        public StatusRegisterKeyResult RegisterUserKey(string portal, string key, string mail)
        {
            // Registers a licence key against an e-mail address and this machine's volume serial,
            // using the same scrambling, magic number and signed-reply layout as GetUserStatus.
            // The username field is posted as an empty, unscrambled value. A failed signature
            // returns Error rather than a signature-specific code. The request is written outside
            // the try, so send failures reach the caller.
            WebRequest req = WebRequest.Create(portal + ServerInteractionModule.RegisterKeyUrl);
            req.ContentType = @"application/x-www-form-urlencoded";
            req.Method = @"POST";
            ((HttpWebRequest)req).KeepAlive = true;

            string encKey = this.EncodeRequest(key, ServerInteractionModule.pwdclient);

            DateTime dtNow = DateTime.Now;
            int milisec = dtNow.Millisecond;
            var encOdd = milisec.ToString("D5");  //ODD = Оnce During a Day

            string encEncOdd = this.EncodeRequest(encOdd, ServerInteractionModule.pwdclient);

            string encMail = this.EncodeRequest(mail, ServerInteractionModule.pwdclient);
            // Reads the C: drive serial directly; a failed query sends the scrambled form of "0".
            string encPCInfo = this.EncodeRequest(GetVolumeSerial("C"), ServerInteractionModule.pwdclient);

            string request = string.Format(@"key={0}&username={1}&usermail={2}&userinfo={3}&magicnumber={4}",
                encKey, "", encMail, encPCInfo, encEncOdd);

            byte[] requestBytes = this.encoding.GetBytes(request);

            req.ContentLength = requestBytes.Length;
            req.Timeout = 20000;

            using (Stream sendStream = req.GetRequestStream())
            {
                sendStream.Write(requestBytes, 0, requestBytes.Length);
                sendStream.Close();
            }

            string webString = string.Empty;
            List<byte> bytes = new List<byte>();

            try
            {
                using (HttpWebResponse wr = (HttpWebResponse)req.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(wr.GetResponseStream()))
                    {
                        webString = sr.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
                return StatusRegisterKeyResult.TimeoutExpired;
            }

            // Like GetUserStatus, the split and signature check run outside the try, so a reply
            // with no newline throws to the caller.
            int firstLineIndex = webString.IndexOf("\n");

            string firstLine = webString.Substring(0, firstLineIndex);
            string decodeFirstLine = this.DecodeResponse(firstLine, ServerInteractionModule.pwdserver);

            int length = webString.Length;

            string response = webString.Substring(firstLineIndex + 1, length - firstLineIndex - 1);

            bool checkSignature = this.ChekSignature(response, firstLine);

            if (!checkSignature)
            {
                return StatusRegisterKeyResult.Error;
            }

            if (string.IsNullOrEmpty(decodeFirstLine))
            {
                return StatusRegisterKeyResult.Error;
            }


            // Checked in order; the first word that matches with the magic appended decides the
            // result.
            if (decodeFirstLine.Equals(MsgRegisterSuccess + encOdd, StringComparison.InvariantCultureIgnoreCase))
            {
                return StatusRegisterKeyResult.RegisterSuccess;
            }

            if (decodeFirstLine.Equals(MsgUnknownUser + encOdd, StringComparison.InvariantCultureIgnoreCase))
            {
                return StatusRegisterKeyResult.UnknownUser;
            }
            if (decodeFirstLine.Equals(MsgUnknownKey + encOdd, StringComparison.InvariantCultureIgnoreCase))
            {
                return StatusRegisterKeyResult.UnknownKey;
            }
            if (decodeFirstLine.Equals(MsgReservedKey + encOdd, StringComparison.InvariantCultureIgnoreCase))
            {
                return StatusRegisterKeyResult.ReservedKey;
            }
            if (decodeFirstLine.Equals(MsgExhaustedKey + encOdd, StringComparison.InvariantCultureIgnoreCase))
            {
                return StatusRegisterKeyResult.ExhaustedKey;
            }

            return StatusRegisterKeyResult.Error;
        }

        /// <summary>
        /// Verifies that valStr, a hex-encoded DER DSA signature, signs checkStr under the embedded
        /// public key. The hex is turned into bytes two characters at a time, and the DER form is
        /// reshaped into the 40-byte r||s layout the deformatter expects. The SHA-1 digest of
        /// checkStr's UTF-8 bytes is then checked against it.
        /// </summary>
        public bool ChekSignature(string valStr, string checkStr)
        {
            // Задаем строку для записи шестнадцатиричного входящего значения
            int numChars = 1;
            List<byte> list = new List<byte>();

            // Переделываем входящие шестнадцатеричные значения в байты и записываем 
            // их в массив
            string chtr = string.Empty;

            // numChars counts from 1, so every even count closes a pair: "3a0f" becomes 0x3A,
            // 0x0F, and a trailing odd character is dropped. A non-hex pair makes byte.Parse
            // throw.
            foreach (char ch in valStr)
            {
                chtr += ch;

                if (numChars % 2 == 0)
                {
                    list.Add(byte.Parse(chtr, System.Globalization.NumberStyles.HexNumber));
                    chtr = string.Empty;
                }
                numChars++;
            }

            // DSASignatureDeformatter takes r and s as two fixed 20-byte halves, not the DER
            // encoding the server sends.
            byte[] sigKeyBuf = ConvertToP1363Signature(list.ToArray());
            // Hashes the UTF-8 bytes of the received first line; for the hex text on that line
            // this gives the same bytes as code page 1251 would.
            byte[] encStrBuf = this.encodingUTF8.GetBytes(checkStr);

            // Создайте объект SHA1Managed, который будет использовать для вычисление
            // входящей строки
            SHA1Managed sha1 = new SHA1Managed();
            // SHA-1 yields the 20-byte digest that this DSA key verifies against.
            byte[] hashValue = sha1.ComputeHash(encStrBuf);

            // Проверьте сигнатуру
            bool Result = this.DSADeformatter.VerifySignature(hashValue, sigKeyBuf);

            if (Result)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a DSA provider from the key XML read to the end of the stream. FromXmlString
        /// throws on malformed XML, which makes the constructor fail.
        /// </summary>
        private DSACryptoServiceProvider ImportKey(StreamReader sr)
        {
            // Создаем экземпляр класса DSACryptoServiceProvider, в котором будет хранится сгенерированная ключевая пара
            DSACryptoServiceProvider dsa = new DSACryptoServiceProvider();

            // Считываем и записываем открытый ключ
            string publickey = sr.ReadToEnd();

            // загружаем файл открытого ключа в объект DSACryptoServiceProvider
            dsa.FromXmlString(publickey);

            // Задаем параметру хранения в памяти значение true
            dsa.PersistKeyInCsp = true;

            return dsa;
        }

        /// <summary>
        /// Turns a DER SEQUENCE of two INTEGERs into the fixed 40-byte form: the first integer (r)
        /// fills bytes 0-19 and the second (s) fills bytes 20-39. A DER integer may carry a leading
        /// zero sign byte (21 bytes) or be shorter than 20 bytes, so each value is stripped or
        /// right-aligned. A value longer than 21 bytes, or 21 bytes not starting with zero, is not
        /// copied, and its half stays zero.
        /// </summary>
        private byte[] ConvertToP1363Signature(byte[] ASN1Sig)
        {
            AsnParser parser = new AsnParser(ASN1Sig);

            parser.NextSequence();
            byte[] r = parser.NextInteger();
            byte[] s = parser.NextInteger();

            // The array starts zero-filled, so a short value gets its leading zeros automatically.
            byte[] merge = new byte[40];

            // Прибавление детерминированных байтов
            if (r.Length <= 21 && (r.Length != 21 || r[0] == 0))
            {
                if (r.Length == 21)
                {
                    // Skips the sign byte DER adds when the top bit of a 20-byte value is set.
                    Array.Copy(r, 1, merge, 0, 20);
                }
                else if (r.Length == 20)
                {
                    Array.Copy(r, 0, merge, 0, 20);
                }
                else
                {
                    // A short r is right-aligned: with 19 bytes, secondIndex is 1 and merge[0]
                    // stays 0.
                    int firstIndex = r.Length;
                    int secondIndex = 20 - firstIndex;
                    Array.Copy(r, 0, merge, secondIndex, firstIndex);
                }
            }

            if (s.Length <= 21 && (s.Length != 21 || s[0] == 0))
            {
                if (s.Length == 21)
                {
                    // Same sign-byte removal for s, written into the second half.
                    Array.Copy(s, 1, merge, 20, 20);
                }
                else if (s.Length == 20)
                {
                    Array.Copy(s, 0, merge, 20, 20);
                }
                else
                {
                    // A short s is right-aligned in the second half: 19 bytes start at index 40 -
                    // 19 = 21.
                    int firstIndex = s.Length;
                    int secondIndex = 40 - firstIndex;
                    Array.Copy(s, 0, merge, secondIndex, firstIndex);
                }
            }
            return merge;
        }

        /// <summary>
        /// Volume serial getting
        /// </summary>
        /// <param name="strDriveLetter"></param>
        /// <returns></returns>
        public static string GetVolumeSerial(string strDriveLetter)
        {
            // Builds the root path, so "C" becomes "C:\", asks Windows for that volume's
            // information and returns the serial number as a decimal string. If the call fails,
            // serNum keeps its initial 0 and the method returns "0".
            UInt32 serNum = 0;
            UInt32 maxCompLen = 0;
            // 256-character buffers for the volume label and file system name; only the serial is
            // used afterwards.
            StringBuilder VolLabel = new StringBuilder(256); // Label
            UInt32 VolFlags = 0;
            StringBuilder FSName = new StringBuilder(256); // File System Name
            strDriveLetter += ":\\";
            GetVolumeInformation(strDriveLetter, VolLabel, (UInt32)VolLabel.Capacity, ref serNum, ref maxCompLen, ref VolFlags, FSName, (UInt32)FSName.Capacity);
            return Convert.ToString(serNum);
        }

        /// <summary>
        /// Отправляет на сервер запрос о регистрации
        /// пользовательского ключа
        /// </summary>
        /// <returns></returns>
        public StatusRegisterKeyResult BeginInvokeRegisterKeyOnServer(string portal, string key, string mail)
        {
            // Runs RegisterUserKey on a thread-pool thread through the delegate's BeginInvoke
            // while the indeterminate progress dialog is shown. The worker closes the dialog when
            // the request ends. EndInvoke then waits for the worker and rethrows any exception it
            // raised, and res holds the worker's result.
            StatusRegisterKeyResult res = StatusRegisterKeyResult.Error;
            Action action = () =>
            {
                res = this.RegisterUserKey(portal, key, mail);
                // Send msg about closing
                this.MainWindowModel.ProgressDialogModel.Close();
            };

            IAsyncResult ar = action.BeginInvoke(null, null);
            this.MainWindowModel.ProgressDialogModel.ShowIndeterminate("Register user key...", false, true);
            action.EndInvoke(ar);
            return res;
        }

        /// <summary>
        /// Отправляет на сервер запрос о регистрации пользователя
        /// </summary>
        public RegisterUserResult BeginEnvokeRegisterUser(string portal, string mail, string lng)
        {
            // Same worker-and-dialog pattern as BeginInvokeRegisterKeyOnServer; the third
            // argument, lng, is passed to RegisterUser as the password.
            RegisterUserResult regusrRes = RegisterUserResult.Error;

            Action action = () =>
            {
                regusrRes = this.RegisterUser(portal, mail, lng);
                // Send msg about closing
                this.MainWindowModel.ProgressDialogModel.Close();
            };

            IAsyncResult ar = action.BeginInvoke(null, null);
            this.MainWindowModel.ProgressDialogModel.ShowIndeterminate("Register user...", false, true);
            action.EndInvoke(ar);
            return regusrRes;
        }

        /// <summary>
        /// Отправляет на сервер запрос о статусе пользователя
        /// </summary>
        public StatusUserResult BeginEnvokeGetUserStatus(string portal, string name, string pwd)
        {
            // Same worker-and-dialog pattern; the password is lower-cased before GetUserStatus
            // scrambles and sends it.
            StatusUserResult res = StatusUserResult.Error;
            Action action = () =>
                {
                    res = this.GetUserStatus(portal, name, pwd.ToLower());
                    // Send msg about closing
                    this.MainWindowModel.ProgressDialogModel.Close();
                };

            IAsyncResult ar = action.BeginInvoke(null, null);
            this.MainWindowModel.ProgressDialogModel.ShowIndeterminate("Get user status...", false, true);
            action.EndInvoke(ar);
            return res;
        }
        
        /// <summary>
        /// Logs in. The login, the MD5 hex of the password, the version and a magic number are
        /// scrambled and posted. The returned ActioUser starts Offline with the credentials filled
        /// in. The reply must pass the signature check and decode to a non-empty line;
        /// ParseUserAuthenticationResult then sets the user's status, and the reply's cookies are
        /// stored for later service calls. Send or receive failures set LastErrorCode to 5 and
        /// return the user with ActiveStatus Error.
        /// </summary>
        public ActioUser UserAuthentication(string portal, string login, string pwd)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(portal + ServerUser);
            // This value is replaced further down, so the request uses a 20-second timeout.
            req.Timeout = 10000;

            string encLogin = this.EncodeRequest(login, ServerInteractionModule.pwdclient);

            // The server receives the scrambled MD5 hex of the password rather than the password
            // text.
            string cryptPwd = GetMD5HashString(pwd);

            string encPwd = this.EncodeRequest(cryptPwd, ServerInteractionModule.pwdclient);

            string encVersion = this.EncodeRequest(App.CurrentVersion, ServerInteractionModule.pwdclient);

            DateTime dtNow = DateTime.Now;
            int milisec = dtNow.Millisecond;
            // Millisecond-based magic number, e.g. "00037"; the parsed reply must echo it.
            var encODD = milisec.ToString("D5");  //ODD = Оnce During a Day

            var encoded_magic = this.EncodeRequest(encODD, ServerInteractionModule.pwdclient);

            ActioUser user = new ActioUser();
            user.Login = login;
            // Both the plain password and its hash are kept on the returned user.
            user.Password = pwd;
            user.PasswordHash = cryptPwd;
            user.PortalAddress = portal;
            // The user stays Offline unless the parsed reply reports result 0.
            user.Status = UserStatus.Offline;

            string request = string.Format(@"user_mail={0}&user_password={1}&editor_version={2}&magic_number={3}",
                encLogin, encPwd, encVersion, encoded_magic);


            req.Method = @"POST";
            req.ContentType = @"application/x-www-form-urlencoded";


            // A CookieContainer must be attached before sending, or HttpWebResponse.Cookies stays
            // empty and nothing can be stored for the service calls.
            CookieContainer cookies = new CookieContainer();
            req.CookieContainer = cookies;


            byte[] requestBytes = this.encoding.GetBytes(request);

            req.ContentLength = requestBytes.Length;
            req.Timeout = 20000;

            try
            {
                using (Stream sendStream = req.GetRequestStream())
                {
                    sendStream.Write(requestBytes, 0, requestBytes.Length);
                    sendStream.Close();
                }
            }
            catch (Exception ex)
            {
                // Code 5 is the value this method uses for network failures.
                this.LastErrorCode = 5;
                user.ActiveStatus = StatusUserResult.Error;
                VideoEditorLog.WriteException(ex);
                return user;
            }

            string webString = string.Empty;
            List<byte> bytes = new List<byte>();

            try
            {
                using (HttpWebResponse wr = (HttpWebResponse)req.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(wr.GetResponseStream()))
                    {
                        webString = sr.ReadToEnd();

                        // A reply without a newline makes Substring throw, and the outer catch
                        // reports that as a network error with code 5.
                        int firstLineIndex = webString.IndexOf("\n");
                        string firstLine = webString.Substring(0, firstLineIndex);
                        string decodeFirstLine = this.DecodeResponse(firstLine, ServerInteractionModule.pwdserver);

                        int length = webString.Length;
                        // The signature starts two characters after the newline, as in
                        // RegisterUser.
                        string response = webString.Substring(firstLineIndex + 2, length - firstLineIndex - 2);

                        bool checkSignature = this.ChekSignature(response, firstLine);

                        // A failed signature or an empty decode returns the user still Offline,
                        // with no cookie stored and LastErrorCode unchanged.
                        if (!checkSignature || string.IsNullOrEmpty(decodeFirstLine))
                        {
                            return user;
                        }

                        ParseUserAuthenticationResult(decodeFirstLine, encODD, user);

                        // Cookies are stored whatever result code the reply carried, once the
                        // signature check has passed.
                        this.cookie = wr.Cookies;
                    }
                }
            }
            catch (Exception ex)
            {
                this.LastErrorCode = 5;
                user.Status = UserStatus.Offline;
                user.ActiveStatus = StatusUserResult.Error;
                VideoEditorLog.WriteException(ex);
                return user;
            }
            return user;
        }

        /// <summary>
        /// Разбор результата от сервера
        /// </summary>
        /// <param name="str"></param>
        /// <param name="magic"></param>
        private void ParseUserAuthenticationResult(string str, string magic, ActioUser user)
        {
            // Reads result, magic_number and user_status from the decoded XML's var children, with
            // result and user_status in hex; result starts at -1, so a reply without it falls to
            // Error. Result 0 sets Online and leaves ActiveStatus untouched. Results 1 to 4 set a
            // reason and Offline, and anything else sets Error and Offline. For an Offline user,
            // user_status 0 or 1 then replaces the reason with Registered or Activated, so result
            // 2 with user_status 1 ends as Activated.
            int result = -1;
            string magic_number = null;
            int userStatus = -1;

            try
            {
                XElement root = XElement.Parse(str);
                foreach (var rootNode in root.Nodes())
                {
                    // A non-element child makes the as-cast yield null and Name throw, which lands
                    // in the catch below.
                    if ((rootNode as XElement).Name != "var")
                        continue;

                    var attribute = (rootNode as XElement).Attributes().SingleOrDefault(x => x.Name == "id");
                    if (attribute != null)
                    {
                        if (attribute.Value.Equals("result"))
                        {
                            result = Convert.ToInt32((rootNode as XElement).Value, 16);
                        }
                        if (attribute.Value.Equals("magic_number"))
                        {
                            magic_number = (rootNode as XElement).Value;
                        }
                        if (attribute.Value.Equals("day_before_block"))
                        {
                            Convert.ToInt32((rootNode as XElement).Value);
                        }
                        if (attribute.Value.Equals("user_status"))
                        {
                            userStatus = Convert.ToInt32((rootNode as XElement).Value, 16);
                        }
                    }
                }
            }
            catch
            {
                // A malformed reply marks the user Error and leaves Status Offline, as
                // UserAuthentication set it.
                user.ActiveStatus = StatusUserResult.Error;
                return;
            }
            // A missing or different magic number means the reply does not answer this request.
            if (magic != magic_number)
            {
                user.ActiveStatus = StatusUserResult.SignatureError;
                return;
            }

            switch (result)
            {
                case 0:
                    user.Status = UserStatus.Online;
                    break;
                case 1:
                    user.ActiveStatus = StatusUserResult.UnknownUser;
                    user.Status = UserStatus.Offline;
                    break;
                case 2:
                    user.ActiveStatus = StatusUserResult.Blocked;
                    user.Status = UserStatus.Offline;
                    break;
                case 3:
                    user.ActiveStatus = StatusUserResult.WaitingRegistrationConfirmation;
                    user.Status = UserStatus.Offline;
                    break;
                case 4:
                    user.ActiveStatus = StatusUserResult.OldApplicationVersion;
                    user.Status = UserStatus.Offline;
                    break;
                default:
                    user.ActiveStatus = StatusUserResult.Error;
                    user.Status = UserStatus.Offline;
                    break;
            }
            // Offline
            if (user.Status == UserStatus.Offline)
            {
                // With user_status -1 (absent) or any other value, the reason chosen above is
                // kept.
                switch (userStatus)
                {
                    case 0:
                        user.ActiveStatus = StatusUserResult.Registered;
                        break;
                    case 1:
                        user.ActiveStatus = StatusUserResult.Activated;
                        break;
                    default:
                        break;
                }
            }

            // Reached only after a successful parse and a matching magic number.
            this.LastErrorCode = result;
        }

        #endregion

        #region services

        /// <summary>
        /// Fetches the service types available to the logged-in user. It returns null without a
        /// session cookie, on any send or receive failure, or on an empty reply. The body is fixed
        /// XML with struct id get_service_types. The reply goes to ParseServiceTypeList outside the
        /// try blocks, so malformed XML, or a type entry without a type var, makes this method
        /// throw.
        /// </summary>
        public Dictionary<string, ServiceData> GetServicesTypesList(string portal)
        {
            if (this.cookie == null)
            {
                return null;
            }

            // Send to server
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(portal + ServerServices);
            req.Timeout = 10000;

            // Sent as code page 1251 bytes; the text is plain ASCII.
            string request = "<?xml version=\"1.0\" ?><request><language>en</language><version>1.0</version><struct id=\"get_service_types\"></struct></request>";

            req.ContentType = @"application/xml";
            req.Method = @"POST";

            // A new container per request, filled with the stored session cookies.
            CookieContainer cookies = new CookieContainer();
            req.CookieContainer = cookies;

            req.CookieContainer.Add(cookie);

            byte[] requestBytes = this.encoding.GetBytes(request);

            req.ContentLength = requestBytes.Length;
            // Replaces the 10-second value set above.
            req.Timeout = 20000;

            try
            {
                using (Stream sendStream = req.GetRequestStream())
                {
                    sendStream.Write(requestBytes, 0, requestBytes.Length);
                    sendStream.Close();
                }
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
                return null;
            }

            string webString = string.Empty;
            List<byte> bytes = new List<byte>();

            try
            {
                using (HttpWebResponse wr = (HttpWebResponse)req.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(wr.GetResponseStream()))
                    {
                        webString = sr.ReadToEnd();
                    }
                }

                if (string.IsNullOrEmpty(webString))
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
                return null;
            }

            // Null from the parser, when the reply has no list element, is passed on to the
            // caller.
            Dictionary<string, ServiceData> ret = this.ParseServiceTypeList(webString);
            return ret;
        }

        /// <summary>
        /// Builds a dictionary keyed by lower-cased type name from the list element under the
        /// document element. Each child of the list becomes a ServiceData filled from its var
        /// children by id, and unknown ids are ignored. When two entries share a type, ignoring
        /// case, the first one wins. A reply without a list element gives null.
        /// </summary>
        private Dictionary<string, ServiceData> ParseServiceTypeList(string val)
        {
            if (string.IsNullOrEmpty(val))
            {
                return null;
            }
            Dictionary<string, ServiceData> list = new Dictionary<string, ServiceData>();
            ServiceData servData;
            XmlAttribute attr;
            XmlDocument doc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            doc.LoadXml(val);
            // The indexer returns the first child element named list, or null if there is none.
            XmlNode node = doc.DocumentElement["list"];
            if (node == null)
            {
                return null;
            }

            foreach (XmlNode structure in node.ChildNodes)
            {
                servData = new ServiceData();
                XmlNodeList nodelist = structure.SelectNodes("var");
                foreach (XmlNode var in nodelist)
                {
                    attr = var.Attributes["id"];
                    if (attr == null)
                    {
                        continue;
                    }
                    switch (attr.Value)
                    {
                        case "type":
                            servData.ServiceType = var.InnerText;
                            break;
                        case "name":
                            servData.Name = var.InnerText;
                            break;
                        case "access":
                            servData.Access = var.InnerText;
                            break;
                        case "script":
                            servData.Script = var.InnerText;
                            break;
                        case "about":
                            servData.About = var.InnerText;
                            break;
                        case "creation_notes":
                            servData.CreationNotes = var.InnerText;
                            break;
                        case "editing_notes":
                            servData.EditingNotes = var.InnerText;
                            break;
                    }
                }

                // ServiceType stays null when an entry has no type var, and ToLower then throws
                // NullReferenceException.
                if (!list.ContainsKey(servData.ServiceType.ToLower()))
                {
                    list.Add(servData.ServiceType.ToLower(), servData);
                }
            }
            return list;
        }

        /// <summary>
        /// Attaches the services from a get_services reply to the type dictionary. Each child of
        /// the list yields a Service with an id, a name and a lower-cased type. The service is
        /// added to that type's Services and linked back to its ServiceData. Services whose
        /// lower-cased type is not a key of the dictionary are dropped.
        /// </summary>
        private void ParseServiceList(Dictionary<string, ServiceData> list, string val)
        {
            if (string.IsNullOrEmpty(val))
            {
                return;
            }

            XmlAttribute attr;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(val);
            XmlNode node = doc.DocumentElement["list"];
            if (node == null)
            {
                return;
            }
            Service serv = null;
            string sevType = string.Empty;
            foreach (XmlNode structure in node.ChildNodes)
            {
                XmlNodeList nodelist = structure.SelectNodes("var");

                serv = new Service();
                // Reset for every entry, so an entry without a type var does not reuse the
                // previous entry's type.
                sevType = string.Empty;

                foreach (XmlNode var in nodelist)
                {
                    attr = var.Attributes["id"];
                    if (attr == null)
                    {
                        continue;
                    }
                    switch (attr.Value)
                    {
                        case "id":
                            serv.Id = var.InnerText;
                            break;
                        case "name":
                            serv.Name = var.InnerText;
                            break;
                        case "type":
                            if (var.InnerText != null)
                            {
                                sevType = var.InnerText.ToLower();
                            }
                            break;
                    }
                }

                // Keys were lower-cased in ParseServiceTypeList, matching the lower-cased sevType
                // here.
                if (list.ContainsKey(sevType))
                {
                    serv.ServiceType = list[sevType];
                    list[sevType].Services.Add(serv);
                }
            }
        }

        /// <summary>
        /// Fills the given type dictionary with the user's services through ParseServiceList. It
        /// returns false without a session cookie, on an empty reply or on a receive failure, and
        /// true otherwise, even when the reply held no list. The request body is written outside
        /// the try, so send failures reach the caller.
        /// </summary>
        public bool GetServicesList(string portal, Dictionary<string, ServiceData> list)
        {
            if (this.cookie == null)
            {
                return false;
            }


            // Send to server
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(portal + ServerServices);
            req.Timeout = 10000;

            string request = "<?xml version=\"1.0\" ?><request><version>1.0</version><language>en</language><struct id=\"get_services\"></struct></request>";


            req.ContentType = @"application/xml";
            req.Method = @"POST";

            CookieContainer cookies = new CookieContainer();
            req.CookieContainer = cookies;


            req.CookieContainer.Add(cookie);


            byte[] requestBytes = this.encoding.GetBytes(request);

            req.ContentLength = requestBytes.Length;
            req.Timeout = 10000;

            using (Stream sendStream = req.GetRequestStream())
            {
                sendStream.Write(requestBytes, 0, requestBytes.Length);
                sendStream.Close();
            }

            string webString = string.Empty;
            List<byte> bytes = new List<byte>();

            try
            {
                using (HttpWebResponse wr = (HttpWebResponse)req.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(wr.GetResponseStream()))
                    {
                        webString = sr.ReadToEnd();
                        if (string.IsNullOrEmpty(webString))
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
                return false;
            }
            // Parsing also runs outside the try, so malformed XML throws to the caller.
            this.ParseServiceList(list, webString);
            return true;
        }

        /// <summary>
        /// Requests the edit form of one service, sending its id and type name in a
        /// get_service_form_edit struct. The id and type are inserted into the XML as they are.
        /// Everything after the cookie check sits in one try. Any failure, a reply with no struct
        /// child, or one with several struct children (SingleOrDefault throws) gives null.
        /// </summary>
        public ServiceFormData GetEditServiceForm(string portal, Service serv)
        {
            if (this.cookie == null)
            {
                return null;
            }

            try
            {
                // Send to server
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(portal + ServerServicesEditForm);
                req.Timeout = 10000;
                
                string request = "<?xml version=\"1.0\" ?><request><version>1.0</version><language>en</language>" +
                                       "<struct id=\"get_service_form_edit\">" +
                                       "<var id=\"id\">" + serv.Id + "</var>" +
                                       "<var id=\"type\">" + serv.ServiceType.ServiceType + "</var>" +
                                       "</struct></request>";
                req.ContentType = @"application/xml";
                req.Method = @"POST";

                CookieContainer cookies = new CookieContainer();
                req.CookieContainer = cookies;

                req.CookieContainer.Add(cookie);

                byte[] requestBytes = this.encoding.GetBytes(request);

                req.ContentLength = requestBytes.Length;
                req.Timeout = 10000;

                using (Stream sendStream = req.GetRequestStream())
                {
                    sendStream.Write(requestBytes, 0, requestBytes.Length);
                    sendStream.Close();
                }

                string webString = string.Empty;
                List<byte> bytes = new List<byte>();

                using (HttpWebResponse wr = (HttpWebResponse)req.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(wr.GetResponseStream()))
                    {
                        webString = sr.ReadToEnd();
                        if (string.IsNullOrEmpty(webString))
                        {
                            return null;
                        }
                    }
                }

                XElement root = XElement.Parse(webString);
                // Only direct children of the reply's root are searched.
                XElement structNode = root.Elements().SingleOrDefault(x => x.Name == "struct");
                if (structNode == null)
                {
                    return null;
                }

                return this.ParseServiceForms(structNode);
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Requests a blank create form for servType. There is no null check on structNode here,
        /// but a null structNode makes ParseServiceForms fail inside its own try and return null,
        /// so the outcome matches GetEditServiceForm.
        /// </summary>
        public ServiceFormData GetCreateServiceForm(string portal, string servType)
        {
            if (this.cookie == null)
            {
                return null;
            }
            string webString = string.Empty;
            try
            {
                 // Send to server
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(portal + ServerServicesCreateForm);
                req.Timeout = 10000;
                string request = "<?xml version=\"1.0\" ?><request><version>1.0</version><language>en</language>" +
                                       "<struct id=\"get_service_form_create\">" +
                                       "<var id=\"type\">" + servType + "</var></struct></request>";
                req.ContentType = @"application/xml";
                req.Method = @"POST";

                CookieContainer cookies = new CookieContainer();
                req.CookieContainer = cookies;

                req.CookieContainer.Add(cookie);

                byte[] requestBytes = this.encoding.GetBytes(request);

                req.ContentLength = requestBytes.Length;
                req.Timeout = 10000;

                using (Stream sendStream = req.GetRequestStream())
                {
                    sendStream.Write(requestBytes, 0, requestBytes.Length);
                    sendStream.Close();
                }

                List<byte> bytes = new List<byte>();

                using (HttpWebResponse wr = (HttpWebResponse)req.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(wr.GetResponseStream()))
                    {
                        webString = sr.ReadToEnd();
                        if (string.IsNullOrEmpty(webString))
                        {
                            return null;
                        }
                    }
                }

                XElement root = XElement.Parse(webString);
                XElement structNode = root.Elements().SingleOrDefault(x => x.Name == "struct");
                return this.ParseServiceForms(structNode);
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Turns the reply's struct element into ServiceFormData, keeping element order in
        /// FormList; CreateService and EditService later serialize in that order. A var child
        /// becomes a ServiceFormVarItem. A list child becomes a ServiceFormListItem holding the var
        /// elements of each nested struct, each linked back through ParentList. Other element names
        /// are skipped. The foreach casts every child node to XElement, so a text or comment node
        /// directly under struct throws and the whole result is null.
        /// </summary>
        public ServiceFormData ParseServiceForms(XElement xml)
        {
            try
            {
                ServiceFormData sfdata = new ServiceFormData();
                foreach (XElement node in xml.Nodes())
                {
                    if (node.Name == "var")
                    {
                        ServiceFormVarItem parentItem = this.ParseServiceVarItem(node);
                        sfdata.FormList.Add(parentItem);
                        continue;
                    }
                    if (node.Name == "list")
                    {
                        ServiceFormListItem parentItem = new ServiceFormListItem();
                        XAttribute attr = node.Attribute("id");
                        if (attr != null)
                        {
                            parentItem.Id = attr.Value;
                        }
                        // Every child of a list is cast to XElement as well. Its var children
                        // become the list's entries in order, and the struct boundaries themselves
                        // are not kept.
                        foreach (XElement structureNode in node.Nodes())
                        {
                            foreach (XElement structureVar in structureNode.Nodes())
                            {
                                if (structureVar.Name == "var")
                                {
                                    ServiceFormVarItem servFormItem = this.ParseServiceVarItem(structureVar);
                                    servFormItem.ParentList = parentItem;
                                    parentItem.VarList.Add(servFormItem);
                                }
                            }
                        }
                        sfdata.FormList.Add(parentItem);
                    }
                }
                return sfdata;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Copies the optional attributes id, title, label and group_id as text. attr="readonly",
        /// in any letter case, sets IsReadOnly; reque="1", exactly, sets Reque; and type picks the
        /// field kind through ToFieldAreaType. The item's value is node.Value, the concatenated
        /// text of all its descendants.
        /// </summary>
        private ServiceFormVarItem ParseServiceVarItem(XElement node)
        {
            ServiceFormVarItem servFormItem = new ServiceFormVarItem();
            XAttribute attr = node.Attribute("id");
            if (attr != null)
            {
                servFormItem.Id = attr.Value;
            }
            attr = node.Attribute("title");
            if (attr != null)
            {
                servFormItem.Title = attr.Value;
            }
            attr = node.Attribute("label");
            if (attr != null)
            {
                servFormItem.Label = attr.Value;
            }
            attr = node.Attribute("attr");
            if (attr != null)
            {
                string val = attr.Value;
                if (!string.IsNullOrEmpty(val))
                {
                    // Lower-casing here makes "ReadOnly" and "READONLY" match as well; other attr
                    // values are ignored.
                    val = val.ToLower();
                    switch (val)
                    {
                        case "readonly":
                            servFormItem.IsReadOnly = true;
                            break;
                    }
                }
            }
            attr = node.Attribute("group_id");
            if (attr != null)
            {
                servFormItem.GroupId = attr.Value;
            }
            attr = node.Attribute("reque");
            if (attr != null && attr.Value == "1")
            {
                servFormItem.Reque = true;
            }
            attr = node.Attribute("type");
            if (attr != null && attr.Value != null)
            {
                servFormItem.AreaType = this.ToFieldAreaType(attr.Value);
            }
            servFormItem.VaribleValue = node.Value;
            return servFormItem;
        }

        /// <summary>
        /// Exact, case-sensitive matches for "email", "int", "file" and "textarea". Anything else,
        /// e.g. "Int" or "date", becomes StringVal.
        /// </summary>
        private FieldAreaType ToFieldAreaType(string val)
        {
            switch (val)
            {
                case "email":
                    return FieldAreaType.Email;
                case "int":
                    return FieldAreaType.IntVal;
                case "file":
                    return FieldAreaType.File;
                case "textarea":
                    return FieldAreaType.TextArea;
                default:
                    return FieldAreaType.StringVal;
            }
        }

        /// <summary>
        /// Sends delete_service with the service's id and type name. The reply counts as success
        /// only if it contains "&gt;OK&lt;", e.g. "&lt;result&gt;OK&lt;/result&gt;". Any other
        /// reply, or a receive failure, shows a message box on the main window and returns false.
        /// Without a session cookie it returns false silently. The request body is written outside
        /// the try.
        /// </summary>
        public bool DeleteService(string portal, Service serv)
        {
            if (this.cookie == null)
            {
                return false;
            }
            // Send to server
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(portal + ServerServices);
            req.Timeout = 10000;
            string request = "<?xml version=\"1.0\" ?><request><version>1.0</version><language>en</language>" +
                                   "<struct id=\"delete_service\">" +
                                        "<var id=\"id\">" + serv.Id + "</var>" +
                                        "<var id=\"type\">" + serv.ServiceType.ServiceType + "</var></struct></request>";

            req.ContentType = @"application/xml";
            req.Method = @"POST";

            CookieContainer cookies = new CookieContainer();
            req.CookieContainer = cookies;

            req.CookieContainer.Add(cookie);

            byte[] requestBytes = this.encoding.GetBytes(request);

            req.ContentLength = requestBytes.Length;
            req.Timeout = 10000;

            using (Stream sendStream = req.GetRequestStream())
            {
                sendStream.Write(requestBytes, 0, requestBytes.Length);
                sendStream.Close();
            }

            string webString = string.Empty;
            List<byte> bytes = new List<byte>();

            try
            {
                using (HttpWebResponse wr = (HttpWebResponse)req.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(wr.GetResponseStream()))
                    {
                        webString = sr.ReadToEnd();
                        if (webString.IndexOf(">OK<") == -1)
                        {
                            Microsoft.Windows.Controls.MessageBox.Show(Application.Current.MainWindow, "Delete widget error. Invalid server response.", "Delete widget",
                                MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                            return false;
                        }
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
                Microsoft.Windows.Controls.MessageBox.Show(Application.Current.MainWindow, "Delete widget error. Invalid server response.", "Delete widget",
                                MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                return false;
            }
        }

        /// <summary>
        /// Serializes a filled create form to XML and posts it as UTF-8. The name and plain values
        /// are escaped with SecurityElement.Escape, which turns null into an empty element; values
        /// of items whose id contains "editor" go inside CDATA instead. Lists become a list element
        /// with one struct per child var. The reply's single var child holds the new id. An empty
        /// reply returns null silently, and any receive or parse failure shows a message box and
        /// returns null.
        /// </summary>
        public Service CreateService(string portal, ServiceFormData servfData)
        {
            if (this.cookie == null)
            {
                return null;
            }
            // Send to server
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(portal + ServerServicesCreate);
            req.Timeout = 10000;

            StringBuilder request = new StringBuilder(
                                   "<?xml version=\"1.0\" ?><request><version>1.0</version><language>en</language>" +
                                    "<struct id=\"create_service\">" +
                                        "<var id=\"type\">" + servfData.ServiceData.ServiceType + "</var>" +
                                        "<var id=\"name\">" + SecurityElement.Escape(servfData.Name) + "</var>" +
                                        "<var id=\"directory\">0</var>");

            string innerVar;
            ServiceFormVarItem varItem;
            ServiceFormListItem listItem;

            foreach (ServiceFormBase formItem in servfData.FormList)
            {
                varItem = formItem as ServiceFormVarItem;
                if (varItem != null)
                {
                    if (varItem.Id.IndexOf("editor") != -1)
                    {
                        // A "]]>" inside the text would end the CDATA section early, so it is
                        // split across two sections: "a]]>b" is written as
                        // "<![CDATA[a]]]]><![CDATA[>b]]>", which parses back to "a]]>b".
                        innerVar = string.Format("<var id=\"{0}\"><![CDATA[{1}]]></var>", varItem.Id, (varItem.VaribleValue ?? string.Empty).Replace("]]>", "]]]]><![CDATA[>"));
                    }
                    else
                    {
                        innerVar = string.Format("<var id=\"{0}\">{1}</var>", varItem.Id, SecurityElement.Escape(varItem.VaribleValue));
                    }
                    request.Append(innerVar);
                    continue;
                }
                listItem = formItem as ServiceFormListItem;
                if (listItem != null)
                {
                    // Children of a list that are not ServiceFormVarItem are skipped.
                    innerVar = string.Format("<list id=\"{0}\">", listItem.Id);
                    foreach (ServiceFormBase childItem in listItem.VarList)
                    {
                        varItem = childItem as ServiceFormVarItem;
                        if (varItem != null)
                        {
                            if (varItem.Id.IndexOf("editor") != -1)
                            {
                                innerVar += string.Format("<struct><var id=\"{0}\"><![CDATA[{1}]]></var></struct>", varItem.Id, (varItem.VaribleValue ?? string.Empty).Replace("]]>", "]]]]><![CDATA[>"));
                            }
                            else
                            {
                                innerVar += string.Format("<struct><var id=\"{0}\">{1}</var></struct>", varItem.Id, SecurityElement.Escape(varItem.VaribleValue));
                            }
                        }
                    }
                    innerVar += "</list>";
                    request.Append(innerVar);
                }
            }
            request.Append("</struct></request>");

            req.ContentType = @"application/xml";
            req.Method = @"POST";

            CookieContainer cookies = new CookieContainer();
            req.CookieContainer = cookies;
            req.CookieContainer.Add(cookie);

            // UTF-8 here, unlike the code page 1251 bodies elsewhere, so editor text can hold any
            // character.
            byte[] requestBytes = this.encodingUTF8.GetBytes(request.ToString());

            req.ContentLength = requestBytes.Length;
            req.Timeout = 10000;

            using (Stream sendStream = req.GetRequestStream())
            {
                sendStream.Write(requestBytes, 0, requestBytes.Length);
                sendStream.Close();
            }

            string webString = string.Empty;
            List<byte> bytes = new List<byte>();

            try
            {
                using (HttpWebResponse wr = (HttpWebResponse)req.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(wr.GetResponseStream()))
                    {
                        webString = sr.ReadToEnd();
                        if (string.IsNullOrEmpty(webString))
                        {
                            return null;
                        }

                        XElement root = XElement.Parse(webString);
                        // SingleOrDefault gives null when there is no var child and throws when
                        // there are several; both cases end in the catch.
                        root = root.Elements().SingleOrDefault(x => x.Name == "var");
                        Service createdServ = new Service();
                        // The returned Service combines the server's new id with the name and type
                        // taken from the form.
                        createdServ.Id = root.Value;
                        createdServ.Name = servfData.Name;
                        createdServ.ServiceType = servfData.ServiceData;

                        return createdServ;
                    }
                }
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
                Microsoft.Windows.Controls.MessageBox.Show(Application.Current.MainWindow, "Create widget error. Invalid server response.", "Create widget",
                                MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                return null;
            }
        }

        /// <summary>
        /// Same serialization as CreateService, with the current service's id and type placed at
        /// the front. Success requires "&gt;OK&lt;" in the reply. An empty or different reply, or a
        /// receive failure, shows a message box and returns false; without a session cookie it
        /// returns false silently.
        /// </summary>
        public bool EditService(string portal, ServiceFormData servfData)
        {
            if (this.cookie == null)
            {
                return false;
            }
            // Send to server
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(portal + ServerServicesEdit);
            req.Timeout = 10000;

            StringBuilder request = new StringBuilder(
                                   "<?xml version=\"1.0\" ?><request><version>1.0</version><language>en</language>" +
                                    "<struct id=\"edit_service\">" +
                                        "<var id=\"id\">" + servfData.CurrentService.Id + "</var>" +
                                        "<var id=\"type\">" + servfData.CurrentService.ServiceType.ServiceType + "</var>" +
                                        "<var id=\"name\">" + SecurityElement.Escape(servfData.Name) + "</var>" +
                                        "<var id=\"directory\">0</var>");

            string innerVar;
            ServiceFormVarItem varItem;
            ServiceFormListItem listItem;

            // Values are written item by item exactly as in CreateService, so a change to one
            // method's format usually belongs in both.
            foreach (ServiceFormBase formItem in servfData.FormList)
            {
                varItem = formItem as ServiceFormVarItem;
                if (varItem != null)
                {
                    if (varItem.Id.IndexOf("editor") != -1)
                    {
                        innerVar = string.Format("<var id=\"{0}\"><![CDATA[{1}]]></var>", varItem.Id, (varItem.VaribleValue ?? string.Empty).Replace("]]>", "]]]]><![CDATA[>"));
                    }
                    else
                    {
                        innerVar = string.Format("<var id=\"{0}\">{1}</var>", varItem.Id, SecurityElement.Escape(varItem.VaribleValue));
                    }
                    request.Append(innerVar);
                    continue;
                }
                listItem = formItem as ServiceFormListItem;
                if (listItem != null)
                {
                    innerVar = string.Format("<list id=\"{0}\">", listItem.Id);
                    foreach (ServiceFormBase childItem in listItem.VarList)
                    {
                        varItem = childItem as ServiceFormVarItem;
                        if (varItem != null)
                        {
                            if (varItem.Id.IndexOf("editor") != -1)
                            {
                                innerVar += string.Format("<struct><var id=\"{0}\"><![CDATA[{1}]]></var></struct>", varItem.Id, (varItem.VaribleValue ?? string.Empty).Replace("]]>", "]]]]><![CDATA[>"));
                            }
                            else
                            {
                                innerVar += string.Format("<struct><var id=\"{0}\">{1}</var></struct>", varItem.Id, SecurityElement.Escape(varItem.VaribleValue));
                            }
                        }
                    }
                    innerVar += "</list>";
                    request.Append(innerVar);
                }
            }
            request.Append("</struct></request>");
            
            req.ContentType = @"application/xml";
            req.Method = @"POST";

            CookieContainer cookies = new CookieContainer();
            req.CookieContainer = cookies;
            req.CookieContainer.Add(cookie);

            byte[] requestBytes = this.encodingUTF8.GetBytes(request.ToString());

            req.ContentLength = requestBytes.Length;
            req.Timeout = 10000;

            using (Stream sendStream = req.GetRequestStream())
            {
                sendStream.Write(requestBytes, 0, requestBytes.Length);
                sendStream.Close();
            }

            string webString = string.Empty;
            List<byte> bytes = new List<byte>();

            try
            {
                using (HttpWebResponse wr = (HttpWebResponse)req.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(wr.GetResponseStream()))
                    {
                        webString = sr.ReadToEnd();
                        if (string.IsNullOrEmpty(webString))
                        {
                            Microsoft.Windows.Controls.MessageBox.Show(Application.Current.MainWindow, "Edit widget error. Invalid server response.", "Edit widget",
                                    MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                            return false;
                        }
                        if (webString.IndexOf(">OK<") != -1)
                        {
                            return true;
                        }
                        else
                        {
                            Microsoft.Windows.Controls.MessageBox.Show(Application.Current.MainWindow, "Edit widget error. Invalid server response.", "Edit widget",
                                    MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
                Microsoft.Windows.Controls.MessageBox.Show(Application.Current.MainWindow, "Edit widget error. Invalid server response.", "Edit widget",
                                MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
                return false;
            }
        }

        #endregion

        #region upload

        /// <summary>
        /// Posts the login, hashed password, video MD5 and project GUID to the upload-status
        /// endpoint through UploadVideoStatusWebForm, which is given the model. This method returns
        /// nothing; the outcome can only come back through that form and model.
        /// </summary>
        public void GetUploadVideoStatus(string portal, string login, string pwd, string videoPath, string projectId, UploadWindowModel model)
        {
            string videoSign = GetMD5HashFromFile(videoPath);

            WebRequest req = WebRequest.Create(portal + UploadStatusUrl);
            req.Timeout = 10000;

            using (UploadVideoStatusWebForm form = new UploadVideoStatusWebForm((HttpWebRequest)req, model))
            {
                long length = 1;

                form.AddData("UserLogin", login);
                form.AddData("UserPwd", GetMD5HashString(pwd));
                form.AddData("VideoSign", videoSign);
                form.AddData("GUID", projectId);

                form.LengthChanged += (s, e) => { length = e.Value; };
                form.SendAsync();
            }
        }

        /// <summary>
        /// Sends the whole project through UploadVideoWebForm, with no timeout set here. The video
        /// part, its MD5 and its size are included only when model.FlvExist is false. The AVS file,
        /// its MD5, an optional screen.jpg from the temp folder, the GUID, title, file names and
        /// private flag are always sent. Progress is written to model.ProgressValue as a percentage
        /// of the form length.
        /// </summary>
        public void UploadProject(string portal, string login, string pwd, string videoPath, string avsPath, string projectId, UploadWindowModel model)
        {
            string videoSign = GetMD5HashFromFile(videoPath);

            string screenPath = Path.GetTempPath() + "screen.jpg";

            WebRequest req = WebRequest.Create(portal + UploadProjectUrl);
            using (UploadVideoWebForm form = new UploadVideoWebForm((HttpWebRequest)req, model))
            {
                long length = 1;

                form.AddData("UserLogin", login);
                form.AddData("UserPwd", GetMD5HashString(pwd));
                if (!model.FlvExist)
                {
                    // The size is multiplied by 1000 before formatting, so 3 becomes "3000".
                    form.AddData("VideoSize", (model.VideoSize * 1000).ToString());
                    form.AddData("VideoSign", videoSign);
                    form.AddFile("VideoData", videoPath);
                }
                form.AddFile("AVSData", avsPath);
                form.AddData("AVSSign", GetMD5HashFromFile(avsPath));
                if (File.Exists(screenPath))
                {
                    form.AddFile("ScreenImage", screenPath);
                }
                form.AddData("GUID", projectId);
                form.AddData("ProjectName", model.ProjectTitle);
                form.AddData("FileNameAvs", model.AvsFile);
                form.AddData("FileNameFlv", model.VideoFile);
                // Converted to an integer string, "1" for true and "0" for false.
                form.AddData("Private", Convert.ToInt32(model.IsPrivate).ToString());

                // length starts at 1, so position events arriving before the total is known cannot
                // divide by zero.
                form.LengthChanged += (s, e) => { length = e.Value; };

                form.PositionChanged += delegate(object s, EventArgs<long> e)
                {
                    double value = ((double)e.Value * 100) / ((double)length);
                    model.ProgressValue = value;
                };

                form.SendAsync();
            }
        }

        /// <summary>
        /// Uploads one image as the ImageFile part with the session cookies and reports progress to
        /// the form model; an empty or null path does nothing. There is no cookie check here, so
        /// without a prior login CookieContainer.Add receives null and throws
        /// ArgumentNullException.
        /// </summary>
        public void UploadFile(string portal, string filePath, ServiceFormData model)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(portal + ServerServicesUploadImage);

            CookieContainer cookies = new CookieContainer();
            req.CookieContainer = cookies;
            req.CookieContainer.Add(cookie);

            using (UploadFileWebForm form = new UploadFileWebForm(req))
            {
                long length = 1;

                form.Model = model;
                form.AddFile("ImageFile", filePath);

                form.LengthChanged += (s, e) => { length = e.Value; };

                form.PositionChanged += delegate(object s, EventArgs<long> e)
                {
                    // Percent of the form sent so far, e.g. 512 of 2048 bytes gives 25.0.
                    double value = ((double)e.Value * 100) / ((double)length);
                    model.ProgressValue = value;
                };

                form.SendAsync();
            }
        }

        #endregion
    }
}
