/*
 * Creates the commands for preview, saving the presentation, editor options, updates, help and
 * support, and closing the welcome screen. It also decides whether the welcome screen opens with
 * the program by reading a flag from the settings file at Settings.Default.EditProjectFilePath.
 */
using System.Windows.Input;
using VideoEditor.Commands;
using VideoEditor.Log;
using VideoEditor.Model;
using VideoEditor.Properties;

namespace VideoEditor
{
    /// <summary>
    /// Preview, save presentation, options, updates, help and support, and the welcome screen.
    /// </summary>
    public sealed partial class MainWindowModel
    {
        /// <summary>
        /// The stored preference; _welcomeScreenVisible is whether the screen is shown now. They
        /// are separate values and only start out equal.
        /// </summary>
        private bool _showWelcomeScreen;
        private bool _welcomeScreenVisible;

        private void InitializeMisc()
        {
            InitializePreview();
            SavePresentationCommand = new SavePresentationCommand(this);
            ChangeEditorOptionsCommand = new ChangeEditorOptionsCommand(this);
            UpdateCommand = new UpdateCommand(this);
            ShowHelpCommand = new ShowHelpCommand(this);
            GoToSupportCommand = new GoToSupportCommand(this);
            CloseWelcomeScreenCommand = new CloseWelcomeScreenCommand(this);

            // Read from where CloseWelcomeScreenCommand writes it; shown unless turned off there.
            bool showWelcomeScreen;
            // The value comes back as an object and is read as a string; a missing entry gives
            // null.
            object value = XmlSettingsProgram.GetValueParameter(Settings.Default.EditProjectFilePath, ReservedStatics.blo("lWPHhZS\\PRZl\\MZZQ"));
            // The default is shown. Only text that bool.TryParse accepts, "true" or "false" in any
            // letter case, changes it; null or "yes" leaves it true.
            ShowWelcomeScreen = true;
            if (value != null && bool.TryParse((string)value, out showWelcomeScreen))
            {
                ShowWelcomeScreen = showWelcomeScreen;
            }
            // Copied once at start-up; later changes to ShowWelcomeScreen do not change the
            // current visibility through these setters.
            WelcomeScreenVisible = ShowWelcomeScreen;
        }

        #region Properties

        /// <summary>Whether the welcome screen opens with the program.</summary>
        public bool ShowWelcomeScreen
        {
            get { return _showWelcomeScreen; }
            set
            {
                _showWelcomeScreen = value;
                OnPropertyChanged("ShowWelcomeScreen");
            }
        }

        public bool WelcomeScreenVisible
        {
            get { return _welcomeScreenVisible; }
            set
            {
                _welcomeScreenVisible = value;
                OnPropertyChanged("WelcomeScreenVisible");
            }
        }

        /// <summary>How often updates are looked for.</summary>
        public EnumUpdateFrequency LauncherFrequency
        {
            // Read from SettingsProject.Instance on each get; nothing is stored or raised here.
            get { return SettingsProject.Instance.LauncherFrequency; }
        }

        #endregion

        #region Commands

        public ICommand PreviewCommand { get; private set; }

        public ICommand SavePresentationCommand { get; private set; }

        public ICommand ChangeEditorOptionsCommand { get; private set; }

        public ICommand UpdateCommand { get; private set; }

        public ICommand ShowHelpCommand { get; private set; }

        public ICommand GoToSupportCommand { get; private set; }

        public ICommand CloseWelcomeScreenCommand { get; private set; }

        #endregion
    }
}
