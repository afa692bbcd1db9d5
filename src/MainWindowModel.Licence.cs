using System.Windows;
using System.Windows.Input;
using VideoEditor.Commands;
using VideoEditor.Protection;
using VideoEditor.UI.Dialogs;
using VideoEditor.UI.Service;

namespace VideoEditor
{
    /// <summary>
    /// The licence: registering a key, buying, and the about window that
    /// shows the product identifier. The start-up check is made by App once the window is shown.
    /// </summary>
    public sealed partial class MainWindowModel
    {
        private void InitializeLicence()
        {
            RegisterKeyCommand = new RelayCommand(p => ShowRegisterKeyWindow());
            BuyCommand = new BuyCommand(this);
            OpenBuyPageCommand = new OpenBuyPageCommand(this);
            ShowAboutCommand = new RelayCommand(p => ShowLicenceDialog(new AboutWindow()));
        }

        private Visibility _activationLockVisibility = Visibility.Visible;

        /// <summary>The lock over what needs an activated account; a registration lifts it.</summary>
        public Visibility ActivationLockVisibility
        {
            get { return _activationLockVisibility; }
            set
            {
                _activationLockVisibility = value;
                OnPropertyChanged("ActivationLockVisibility");
            }
        }

        #region Licence commands

        /// <summary>Opens the key registration dialog; it needs a logged-in user.</summary>
        public ICommand RegisterKeyCommand { get; private set; }

        public ICommand BuyCommand { get; private set; }

        public ICommand OpenBuyPageCommand { get; private set; }

        public ICommand ShowAboutCommand { get; private set; }

        #endregion

        private void ShowRegisterKeyWindow()
        {
            PauseVideo();
            VideoEditorData.Instance.ShowRegisterWindow(false, User);
        }

        private void ShowLicenceDialog(Window window)
        {
            PauseVideo();
            window.Owner = MainWindow;
            window.ShowDialog();
        }
    }
}
