using System;
using System.Windows;

namespace VideoEditor.UI.Dialogs
{
    /// <summary>
    /// Drives the progress dialog: a modal Show blocks the caller until a worker calls Close.
    /// </summary>
    public sealed class ProgressDialogModel
    {
        private ProgressDialog _dialog;
        private double _progressValue;
        private bool _isIndeterminate;
        private bool _closedBeforeShown;

        public event EventHandler OnCancelled;

        public bool IsCanceled { get; set; }

        public bool IsIndeterminate
        {
            get { return _isIndeterminate; }
            set
            {
                _isIndeterminate = value;
                Invoke(d => d.prgProgress.IsIndeterminate = value);
            }
        }

        public double ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                Invoke(d => d.prgProgress.Value = value);
            }
        }

        public void SetProgress(double value)
        {
            ProgressValue = value;
        }

        public void Show(string message, bool canCancel, bool modal)
        {
            Show(message, message, canCancel, modal);
        }

        public void Show(string title, string message, bool canCancel, bool modal)
        {
            IsCanceled = false;
            if (_closedBeforeShown)
            {
                // The worker finished before the dialog could open.
                _closedBeforeShown = false;
                return;
            }
            _dialog = new ProgressDialog { Title = title, Owner = Application.Current.MainWindow };
            _dialog.prgProgress.IsIndeterminate = _isIndeterminate;
            _dialog.prgProgress.Value = _progressValue;
            _dialog.btSysClose.IsEnabled = canCancel;
            _dialog.btSysClose.Click += (s, e) => Cancel();
            if (modal)
                _dialog.ShowDialog();
            else
                _dialog.Show();
        }

        public void ShowIndeterminate(string message, bool canCancel, bool modal)
        {
            _isIndeterminate = true;
            Show(message, canCancel, modal);
        }

        /// <summary>Shows the dialog without a cancel button until a worker closes it.</summary>
        public void ShowBlock()
        {
            ShowIndeterminate(string.Empty, false, true);
        }

        public void Close()
        {
            // A worker's close is queued on the window's thread, so it comes after a Show begun
            // there (which only lets it run once the dialog is open).
            var fromWorker = !Application.Current.Dispatcher.CheckAccess();
            Action close = () =>
            {
                // Only a worker's close can come before Show; a repeated close on the window's
                // thread or one after a cancel leaves nothing for the next Show.
                _closedBeforeShown = _dialog == null && !IsCanceled && fromWorker;
                Invoke(d => d.Close());
                _dialog = null;
                _isIndeterminate = false;
                _progressValue = 0;
            };
            if (fromWorker)
                Application.Current.Dispatcher.BeginInvoke(close);
            else
                close();
        }

        /// <summary>
        /// The dialog stays until the caller closes it: the caller may ask whether to cancel and
        /// go on.
        /// </summary>
        private void Cancel()
        {
            IsCanceled = true;
            if (OnCancelled != null)
                OnCancelled(this, EventArgs.Empty);
        }

        private void Invoke(Action<ProgressDialog> action)
        {
            var dialog = _dialog;
            if (dialog != null)
                dialog.Dispatcher.BeginInvoke(action, dialog);
        }
    }
}
