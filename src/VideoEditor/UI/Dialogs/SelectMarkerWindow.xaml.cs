/*
 * Lets the user pick markers in a window whose DataContext is its view model. The constructor
 * registers the window with that view model, and MainWindowModel reads and writes through the same
 * view model. Once the native window exists, the first ListView found in the window's visual tree
 * is scrolled to its selected item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VideoEditor.UI.Service;

namespace VideoEditor.UI.Dialogs
{
    /// <summary>
    /// Dialog for choosing markers. Uses separate dialog model.
    /// </summary>
    public sealed partial class SelectMarkerWindow : Window
    {
        public SelectMarkerWindow()
        {
            this.InitializeComponent();

            // DataContext must already hold a SelectMarkerViewModel after InitializeComponent, or
            // the cast in ViewModel fails here.
            ViewModel.SelectMarkerWindow = this;
            SourceInitialized += SelectMarkerWindowSourceInitialized;
        }

        #region Public properties


        public bool IsProjectProperties { get; set; }

        public MainWindowModel MainWindowModel
        {
            get { return ViewModel.MainWindowModel; }
            set
            {
                ViewModel.MainWindowModel = value;
            }
        }

        private SelectMarkerViewModel ViewModel
        {
            get { return (SelectMarkerViewModel) DataContext; }
        }
        #endregion

        private void SelectMarkerWindowSourceInitialized(object sender, EventArgs e)
        {
            // The always-true match returns the first ListView in UIHelper's depth-first order.
            var listView = UIHelper.FindChild<ListView>(this, elem => true);
            if (listView == null)
                return;

            listView.ScrollIntoView(listView.SelectedItem);
        }

        private void TitleMouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

    }
}
