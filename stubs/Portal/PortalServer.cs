// Stand-in for the web portal: sign-in and registration (answers that cannot carry a valid
// signature), key registration that always refuses, widget and upload endpoints that keep
// their data in memory, the editor's update source and plain help, support and download pages.
// Requests are served one at a time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Portal
{
    /// <summary>
    /// Serves HTTP on a loopback address from one background thread, handling one request at a time
    /// until Stop closes the listener and ends the loop. Handle reads the whole body, logs the path
    /// for Received, and picks the answer by path; it sends that answer in windows-1251, or a 404
    /// when the answer is null. Register keeps an MD5 hex of each decoded password by address.
    /// Login and Uploads, which shares that dictionary, compare the sent value to the stored hash
    /// as is. Login's session cookie maps to an address that the widget endpoints receive, or null
    /// without a valid session. Uploaded images get ids counting up from 1 and are served back
    /// under /services/images/.
    /// </summary>
    public sealed class PortalServer
    {
        private const string SessionCookie = "PHPSESSID";

        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, string> _passwordHashes = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
        private readonly Dictionary<string, byte[]> _uploads = new Dictionary<string, byte[]>();
        private readonly Widgets _widgets = new Widgets();
        private readonly Uploads _projects;
        private readonly List<string> _received = new List<string>();
        private Thread _thread;

        public PortalServer(int port)
        {
            Address = "http://127.0.0.1:" + port;
            LatestVersion = "1.0.0.0";
            _listener.Prefixes.Add(Address + "/");
            _projects = new Uploads(_passwordHashes);
        }

        public string Address { get; private set; }

        /// <summary>The paths of the requests served so far, in the order they arrived.</summary>
        public string[] Received
        {
            get { lock (_received) return _received.ToArray(); }
        }

        /// <summary>The newest editor version the update source names.</summary>
        public string LatestVersion { get; set; }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private void Handle(HttpListenerContext context)
        {
            byte[] body;
            using (var memory = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }

            string path = context.Request.Url.AbsolutePath;
            lock (_received)
                _received.Add(path);
            string answer;
            switch (path)
            {
                case "/editor_update.php":
                    answer = LatestVersion + "\n" + Address + "/download";
                    break;
                case "/help":
                case "/support":
                case "/download":
                    answer = "Portal stand-in: this page has no content here.";
                    break;
                case "/user_control/user_login.php":
                    answer = Login(PortalProtocol.ParseForm(PortalProtocol.Encoding.GetString(body)), context.Response);
                    break;
                case "/user_control/user_register.php":
                    answer = Register(PortalProtocol.ParseForm(PortalProtocol.Encoding.GetString(body)));
                    break;
                case "/user_control/register_key.php":
                    answer = RefuseLicence(PortalProtocol.ParseForm(PortalProtocol.Encoding.GetString(body)));
                    break;
                case "/addvideo":
                case "/addvideo3":
                case "/addvideo_status":
                case "/addvideo3_status":
                    answer = _projects.Handle(path, context.Request.ContentType, body);
                    break;
                case "/services/upload_image.php":
                    Dictionary<string, byte[]> image = Uploads.ParseForm(context.Request.ContentType, body);
                    answer = image == null || !image.ContainsKey("ImageFile") ? string.Empty
                        : "<response><var id=\"url\">" + Address + "/services/images/" + Store(image["ImageFile"]) + "</var></response>";
                    break;
                default:
                    if (path.StartsWith("/services/images/"))
                    {
                        WriteUpload(context.Response, path.Substring("/services/images/".Length));
                        return;
                    }
                    answer = _widgets.Handle(path, Encoding.UTF8.GetString(body), UserOf(context.Request));
                    break;
            }

            if (answer == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            byte[] bytes = PortalProtocol.Encoding.GetBytes(answer);
            context.Response.ContentType = "text/plain; charset=windows-1251";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// result 0 signs in and sets the session cookie the widget endpoints are keyed by;
        /// 1 is an unknown user or a wrong password.
        /// </summary>
        private string Login(Dictionary<string, string> form, HttpListenerResponse response)
        {
            string mail = PortalProtocol.DecodeField(form, "user_mail");
            string hash;
            int result = 1;
            if (_passwordHashes.TryGetValue(mail, out hash) && hash == PortalProtocol.DecodeField(form, "user_password"))
            {
                result = 0;
                string session = Guid.NewGuid().ToString("N");
                _sessions[session] = mail;
                response.AppendHeader("Set-Cookie", SessionCookie + "=" + session + "; path=/");
            }
            return PortalProtocol.SignedAnswer(string.Format(
                "<response><var id=\"result\">{0:x}</var><var id=\"magic_number\">{1}</var><var id=\"user_status\">0</var></response>",
                result, PortalProtocol.DecodeField(form, "magic_number")), "\n\n");
        }

        /// <summary>result 0 registers the account; 2 is an address already registered.</summary>
        private string Register(Dictionary<string, string> form)
        {
            string mail = PortalProtocol.DecodeField(form, "user_mail");
            int result = 2;
            if (mail.Length > 0 && !_passwordHashes.ContainsKey(mail))
            {
                result = 0;
                _passwordHashes[mail] = Md5(PortalProtocol.DecodeField(form, "user_password"));
            }
            return PortalProtocol.SignedAnswer(string.Format(
                "<response><var id=\"result\">{0:x}</var><var id=\"magic_number\">{1}</var></response>",
                result, PortalProtocol.DecodeField(form, "magic_number")), "\n\n");
        }

        /// <summary>The key registration answer is always a refusal.</summary>
        private static string RefuseLicence(Dictionary<string, string> form)
        {
            return PortalProtocol.SignedAnswer("UnknownUser" + PortalProtocol.DecodeField(form, "magicnumber"), "\n");
        }

        private string UserOf(HttpListenerRequest request)
        {
            Cookie cookie = request.Cookies[SessionCookie];
            string mail;
            return cookie != null && _sessions.TryGetValue(cookie.Value, out mail) ? mail : null;
        }

        private string Store(byte[] body)
        {
            string id = (_uploads.Count + 1).ToString();
            _uploads[id] = body;
            return id;
        }

        private void WriteUpload(HttpListenerResponse response, string id)
        {
            byte[] data;
            if (!_uploads.TryGetValue(id, out data))
            {
                response.StatusCode = 404;
                return;
            }
            response.OutputStream.Write(data, 0, data.Length);
        }

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
