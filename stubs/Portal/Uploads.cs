// Stand-in for the web portal: the project upload endpoints (/addvideo_status and /addvideo of the
// older upload, /addvideo3_status and /addvideo3 of the newer one). A well-formed request is a
// multipart/form-data body with the editor's fields; the projects are kept in memory per user,
// keyed by the portal's project id (older upload) or the project's GUID (newer upload).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Portal
{
    internal sealed class Uploads
    {
        private sealed class Project
        {
            public string Id;
            public string Name;
            public byte[] Avsx;
            public byte[] Video;
            public string VideoSign;
            public byte[] Screen;
            public bool Private;
        }

        /// <summary>
        /// The projects a user whose licence is not activated may keep; the stand-in activates no
        /// licence, so this holds for every user.
        /// </summary>
        private const int NotActivatedLimit = 1;

        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        private static readonly Regex PartName = new Regex("(?<!file)name=\"?([^\";\r\n]*)");

        private readonly Dictionary<string, string> _passwordHashes;
        private readonly Dictionary<string, List<Project>> _projects = new Dictionary<string, List<Project>>();
        private int _lastId;

        public Uploads(Dictionary<string, string> passwordHashes)
        {
            _passwordHashes = passwordHashes;
        }

        /// <summary>
        /// The answer to a request on an upload endpoint. A body that is no multipart form gets
        /// UPLOAD_ERROR, or an empty answer on a status endpoint.
        /// </summary>
        public string Handle(string path, string contentType, byte[] body)
        {
            bool status = path.EndsWith("_status");
            Dictionary<string, byte[]> form = ParseForm(contentType, body);
            if (form == null)
                return status ? string.Empty : "UPLOAD_ERROR";

            string hash;
            if (!_passwordHashes.TryGetValue(Text(form, "UserLogin"), out hash))
                return "USER_NOT_REGISTERED";
            if (hash != Text(form, "UserPwd"))
                return "USER_LOGIN_ERROR";

            List<Project> projects;
            if (!_projects.TryGetValue(Text(form, "UserLogin"), out projects))
                _projects[Text(form, "UserLogin")] = projects = new List<Project>();
            bool newer = path.StartsWith("/addvideo3");
            string id = Text(form, newer ? "GUID" : "ProjectId");
            Project project = projects.FirstOrDefault(p => p.Id == id);

            if (status)
                return project != null && project.VideoSign == Text(form, "VideoSign") ? "FLV_EXIST" : "FLV_ABSENT";

            byte[] avsx;
            if (!form.TryGetValue("AVSData", out avsx) || (newer && id.Length == 0))
                return "UPLOAD_ERROR";
            if (Md5(avsx) != Text(form, "AVSSign"))
                return "FAILED_AVS_CHECKSUM";
            byte[] video;
            if (form.TryGetValue("VideoData", out video))
            {
                if (Md5(video) != Text(form, "VideoSign"))
                    return "FAILED_FLV_CHECKSUM";
            }
            else if (project == null)
            {
                return "UPLOAD_ERROR";
            }

            if (project == null)
            {
                if (projects.Count >= NotActivatedLimit)
                    return "USER_NOT_ACTIVATED_LIMIT_EXCEPT";
                project = new Project { Id = newer ? id : (++_lastId).ToString() };
                projects.Add(project);
            }
            project.Name = Text(form, "ProjectName");
            project.Avsx = avsx;
            if (video != null)
            {
                project.Video = video;
                project.VideoSign = Text(form, "VideoSign");
            }
            form.TryGetValue("ScreenImage", out project.Screen);
            project.Private = Text(form, "Private") == "1";
            return "UPLOAD_SUCCESS|" + project.Id;
        }

        private static string Text(Dictionary<string, byte[]> form, string name)
        {
            byte[] value;
            return form.TryGetValue(name, out value) ? Encoding.UTF8.GetString(value) : string.Empty;
        }

        /// <summary>The parts of a multipart/form-data body by name; null for any other body.</summary>
        internal static Dictionary<string, byte[]> ParseForm(string contentType, byte[] body)
        {
            const string boundaryKey = "boundary=";
            if (contentType == null || !contentType.StartsWith("multipart/form-data") || contentType.IndexOf(boundaryKey) < 0)
                return null;

            string delimiter = "--" + contentType.Substring(contentType.IndexOf(boundaryKey) + boundaryKey.Length).Trim('"');
            string text = Latin1.GetString(body);
            var form = new Dictionary<string, byte[]>();
            int start = text.IndexOf(delimiter);
            if (start < 0)
                return null;
            while (true)
            {
                start += delimiter.Length;
                if (string.CompareOrdinal(text, start, "--", 0, 2) == 0)
                    return form;
                int next = text.IndexOf("\r\n" + delimiter, start);
                int headersEnd = text.IndexOf("\r\n\r\n", start);
                if (next < 0 || headersEnd < 0 || headersEnd > next)
                    return null;
                Match name = PartName.Match(text.Substring(start, headersEnd - start));
                if (!name.Success)
                    return null;
                form[name.Groups[1].Value] = Latin1.GetBytes(text.Substring(headersEnd + 4, next - headersEnd - 4));
                start = next + 2;
            }
        }

        private static string Md5(byte[] data)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(data).Select(b => b.ToString("x2")));
        }
    }
}
