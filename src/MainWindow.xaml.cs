using System.Windows;

namespace VideoEditor
{
    /// <summary>
    /// The main window: its menu and areas are bound to the MainWindowModel set as DataContext.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void ExitClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
