/*
 * Downloads a portal project's files one at a time through a single WebClient. Download queues
 * (portal path, local file) pairs according to DownloadAvsx and DownloadFlv, creates the client
 * and starts the first transfer. Each completion runs DownloadNext, which starts the next queued
 * file. When the queue is empty, DownloadNext clears IsStarted, hides the progress bar and
 * disposes the client. IsStarted therefore marks the whole run, and ProgressValue shows only the
 * current file's percentage.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Windows.Input;
using VideoEditor.Common;
using VideoEditor.Log;
using VideoEditor.UI.Service;

namespace VideoEditor.UI.Portal
{
    /// <summary>
    /// The model of a portal project's window (DownloadWindow): DownloadCommand fetches the
    /// project file and the video from the portal to DestAvsxName and DestFlvName; false as its
    /// parameter stops a running download.
    /// </summary>
    public sealed class ProjectPropertiesModel : ModelBase
    {
        private Visibility _progressVisibility;
        private double _progressValue;
        private bool _isStarted;
        private WebClient _client;
        /// <summary>
        /// Key is the file's path on the portal, resolved against the client's BaseAddress; value
        /// is the local destination file.
        /// </summary>
        private readonly Queue<KeyValuePair<string, string>> _files = new Queue<KeyValuePair<string, string>>();

        public ProjectPropertiesModel(MainWindowModel mainModel)
        {
            MainModel = mainModel;
            DownloadAvsx = true;
            DownloadFlv = true;
            DownloadCommand = new RelayCommand(Download);
        }

        public MainWindowModel MainModel { get; private set; }

        public ProjectsListModel ParentModel { get; set; }

        public ProjectsWindowMode Mode { get; set; }

        public ProjectData CurrentProjectData { get; set; }

        public string PortalAddress { get; set; }

        public string DestAvsxName { get; set; }

        public string DestFlvName { get; set; }

        public bool DownloadAvsx { get; set; }

        public bool DownloadFlv { get; set; }

        public ICommand DownloadCommand { get; private set; }

        public bool IsStarted
        {
            get { return _isStarted; }
            private set
            {
                _isStarted = value;
                OnPropertyChanged("IsStarted");
            }
        }

        public Visibility ProgressVisibility
        {
            get { return _progressVisibility; }
            set
            {
                _progressVisibility = value;
                OnPropertyChanged("ProgressVisibility");
            }
        }

        public double ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                OnPropertyChanged("ProgressValue");
            }
        }

        private void Download(object parameter)
        {
            // Only a boxed false cancels; null or any other parameter starts a download.
            if (parameter is bool && !(bool)parameter)
            {
                if (_client != null)
                {
                    // The cancelled transfer still raises DownloadFileCompleted with Cancelled
                    // set, which empties the queue and lets DownloadNext tear the run down.
                    _client.CancelAsync();
                }
                return;
            }
            // A second start while files are still transferring is ignored, so the queue and
            // client are never replaced mid-run.
            if (IsStarted)
            {
                return;
            }

            _files.Clear();
            if (DownloadAvsx)
            {
                _files.Enqueue(new KeyValuePair<string, string>(CurrentProjectData.AvsxPath, DestAvsxName));
            }
            if (DownloadFlv)
            {
                _files.Enqueue(new KeyValuePair<string, string>(CurrentProjectData.FlvPath, DestFlvName));
            }

            _client = new WebClient
                {
                    BaseAddress = PortalAddress.Contains("://") ? PortalAddress : "http://" + PortalAddress
                };
            _client.DownloadProgressChanged += (s, e) => ProgressValue = e.ProgressPercentage;
            _client.DownloadFileCompleted += DownloadFileCompleted;
            IsStarted = true;
            ProgressVisibility = Visibility.Visible;
            // With both flags false the queue is empty, and this call immediately resets the state
            // and disposes the new client.
            DownloadNext();
        }

        private void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                VideoEditorLog.WriteException(e.Error);
            }
            // After an error or cancel the remaining files are dropped, so the run ends after the
            // current one.
            if (e.Cancelled || e.Error != null)
            {
                _files.Clear();
            }
            DownloadNext();
        }

        private void DownloadNext()
        {
            if (_files.Count == 0)
            {
                IsStarted = false;
                ProgressVisibility = Visibility.Collapsed;
                _client.Dispose();
                _client = null;
                return;
            }
            KeyValuePair<string, string> file = _files.Dequeue();
            // Reset per file: with two files the bar climbs to 100, drops to 0, then climbs again.
            ProgressValue = 0;
            // A key starting with "/" replaces the base address's path; a key without it is
            // resolved relative to the base's last segment.
            _client.DownloadFileAsync(new System.Uri(new System.Uri(_client.BaseAddress), file.Key), file.Value);
        }
    }
}
