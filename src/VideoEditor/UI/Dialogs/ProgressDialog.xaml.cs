/*
 * Code-behind for a progress window that offers its own minimize button and lets the user move the
 * window by pressing the mouse anywhere on it.
 */
using System.Windows.Input;

namespace VideoEditor.UI.Dialogs
{
    /// <summary>
    /// Interaction logic for ProgressDialog.xaml
    /// </summary>
    public sealed partial class ProgressDialog
    {
        public ProgressDialog()
        {
            InitializeComponent();
        }

        private void BtSysMinClick(object sender, System.Windows.RoutedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Minimized;
        }

        private void WindowMouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove hands the move to the window until the button is released.
            DragMove();
        }
    }
}
