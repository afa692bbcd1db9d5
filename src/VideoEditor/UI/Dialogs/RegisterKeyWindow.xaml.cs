/*
 * Hosts the registration key dialog. The constructor binds a RegisterKeyModel built from this
 * window, a toggle mode and the main window's model. Dragging the title moves the window, and the
 * close button may end the whole application.
 */
namespace VideoEditor.UI.Dialogs
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using VideoEditor.Model;

    /// <summary>
    /// Логика взаимодействия для RegisterKeyWindow.xaml
    /// </summary>
    public sealed partial class RegisterKeyWindow : Window
    {
        /// <summary>
        /// The dialog VideoEditorData opens, over the main window's model.
        /// </summary>
        public RegisterKeyWindow(bool showMode)
            : this(showMode, ToggleState.Enabled, (MainWindowModel)Application.Current.MainWindow.DataContext)
        {
        }

        public RegisterKeyWindow(bool showMode, ToggleState mode, MainWindowModel model)
        {
            this.InitializeComponent();
            this.DataContext = new RegisterKeyModel(this, mode, model);
            this.ShowMode = showMode;
        }

        public bool ShowMode { get; set; }

        private void TitleMouseMove(object sender, MouseEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            // In ShowMode, closing while the key status is not Registred shuts down the whole
            // application; Close still runs afterwards.
            if (this.ShowMode && RegistrationManager.Instance.RegisterKeyStatus != RegisterKeyStatus.Registred)
            {
                Application.Current.Shutdown();
            }

            this.Close();
        }

  
    }

}
