/*
 * Dialog that the user can drag by pressing a mouse button anywhere, closing with Result true from
 * the button or false from the hyperlink.
 */
using System.Windows;
using System.Windows.Controls;

namespace VideoEditor.UI.PropertyDialogs
{
    public sealed partial class PropertyDialogInsertLink : Window
    {
        /// <summary>
        /// Defaults to false, so closing by any other means reads as not confirmed.
        /// </summary>
        public bool Result;

        public PropertyDialogInsertLink()
        {
            InitializeComponent();
        }

        private void WindowMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            Result = true;
            Close();
        }

        private void HyperlinkClick(object sender, RoutedEventArgs e)
        {
            // Sets false explicitly, marking the hyperlink as the cancel path.
            Result = false;
            Close();
        }

    }
}
