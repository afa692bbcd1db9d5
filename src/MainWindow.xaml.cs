using System.Windows;
using System.Windows.Input;
using VideoEditor.ServerInteraction;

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

        /// <summary>
        /// A widget dragged from the widgets popup is dropped as "Service" data into the HTML
        /// editors of the property windows.
        /// </summary>
        private void ServicesPreviewMouseMove(object sender, MouseEventArgs e)
        {
            var service = lstServices.SelectedItem as Service;
            if (e.LeftButton == MouseButtonState.Pressed && service != null)
            {
                DragDrop.DoDragDrop(lstServices, new DataObject("Service", service), DragDropEffects.Copy);
            }
        }
    }
}
