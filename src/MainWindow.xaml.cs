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
        /// The widgets popup reads the user's widgets from the portal each time it opens, from the
        /// menu or from a property window's widgets button.
        /// </summary>
        private void PopupInfoOpened(object sender, System.EventArgs e)
        {
            var model = (MainWindowModel)DataContext;
            model.ShowServicePopupMessage = Visibility.Collapsed;
            model.UpdateServicesList();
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
