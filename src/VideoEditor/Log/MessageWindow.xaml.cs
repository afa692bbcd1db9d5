/*
 * Shows a modal message window on the given dispatcher's thread with a message and link text;
 * clicking the link tries to open it through Process.Start and logs any failure, and either the
 * link or the close button shuts the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;

namespace VideoEditor.Log
{
    public sealed partial class MessageWindow : Window
    {
        public MessageWindow()
        {
            InitializeComponent();
        }

        public static void ShowDialog(System.Windows.Threading.Dispatcher disp, string msg, string lnk)
        {
            Func<string, string, bool> displayMessageWindow = (string message, string link) =>
            {
                MessageWindow wndMessage = new MessageWindow();
                wndMessage.txtMessage.Text = message;
                wndMessage.lnkGo.Text = link;
                wndMessage.ShowDialog();
                return true;
            };
            // Invoke blocks until the lambda returns, which is only after the modal dialog closes.
            disp.Invoke(displayMessageWindow, msg, lnk);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void lnkGo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (String.IsNullOrEmpty(lnkGo.Text))
                return;

            try
            {
                Process.Start(lnkGo.Text);
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
            }
            // Reached whether or not the start succeeded, so a failed link still closes the
            // window.
            Close();
        }
    }
}
