using System;
using System.IO;
using System.Net;
using System.Threading;
using VideoEditor.Log;

namespace VideoEditor.Update
{
    /// <summary>
    /// Asks the update source on the portal for the newest version of the editor and shows the
    /// answer in the message window, with the page to get the new version from.
    /// </summary>
    public sealed class Updater
    {
        /// <summary>
        /// Answers the newest version on its first line and the page to get it from on the second.
        /// </summary>
        private const string UpdateUrl = "/editor_update.php";

        private static Updater _instance;

        public static Updater Instance
        {
            get { return _instance ?? (_instance = new Updater()); }
        }

        /// <summary>The main window's model; the answer is shown on its window's dispatcher.</summary>
        public MainWindowModel MainWindowModel { get; set; }

        /// <summary>
        /// Asks on a worker thread and shows the answer.
        /// </summary>
        public void DoBeginUpdate(bool userRequest)
        {
            string portal = SettingsProject.Instance.PortalAddress;
            string version = App.CurrentVersion;
            ThreadPool.QueueUserWorkItem(state =>
                {
                    string link;
                    UpdatesStatus status = CheckUpdates(portal, version, out link);
                    ShowStatus(status, link);
                });
        }

        /// <summary>
        /// Yes when the update source names a version newer than currentVersion; Error when it
        /// cannot be reached or gives no version.
        /// </summary>
        public UpdatesStatus CheckUpdates(string portal, string currentVersion, out string link)
        {
            link = string.Empty;
            try
            {
                WebRequest req = WebRequest.Create(portal + UpdateUrl);
                req.Timeout = 10000;
                string[] answer;
                using (WebResponse response = req.GetResponse())
                {
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        answer = reader.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                }

                Version newest;
                if (answer.Length == 0 || !Version.TryParse(answer[0].Trim(), out newest))
                {
                    return UpdatesStatus.Error;
                }
                if (newest <= new Version(currentVersion))
                {
                    return UpdatesStatus.No;
                }
                link = answer.Length > 1 ? answer[1].Trim() : portal;
                return UpdatesStatus.Yes;
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
                return UpdatesStatus.Error;
            }
        }

        private void ShowStatus(UpdatesStatus status, string link)
        {
            string message;
            switch (status)
            {
                case UpdatesStatus.Yes:
                    message = "A new version of the editor is available:";
                    break;
                case UpdatesStatus.No:
                    message = "You have the latest version of the editor.";
                    break;
                default:
                    message = "Cannot check for updates. Try again later.";
                    break;
            }
            MessageWindow.ShowDialog(MainWindowModel.MainWindow.Dispatcher, message, link);
        }
    }
}
