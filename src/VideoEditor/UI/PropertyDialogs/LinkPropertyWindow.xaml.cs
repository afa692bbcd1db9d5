/*
 * Code-behind for the property dialog that edits a link, with its own window chrome. Dragging
 * anywhere moves the window unless an edge resize is in progress; edge rectangles start, track and
 * end resizing, and the minimize and maximize buttons set WindowState. The confirm button and the
 * hyperlink write true or false into the shared PropertyDialogModel's Result, close the dialog and
 * refocus the main window. A combo box change normalizes the link's value for its type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using VideoEditor.UI.Service;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.UI.PropertyDialogs
{
    /// <summary>
    /// Interaction logic for LinkPropertyWindow.xaml
    /// </summary>
    public partial class LinkPropertyWindow : Window
    {
        [Flags]
        enum ResizeType
        {
            Width = 0,
            Height = 1,
            AllR = 2
        }


        public LinkPropertyWindow()
        {
            InitializeComponent();
            this.SourceInitialized += MainWindowSourceInitialized;
        }


        public bool Result { get; set; }

        /// <summary>
        /// Reads the dialog model from DataContext, which AddInteractionCommand sets before Show
        /// and clears in its Closed handler, so it is null outside that span.
        /// </summary>
        private PropertyDialogModel Model
        {
            get { return (PropertyDialogModel)DataContext; }
        }

        /// <summary>
        /// isResizing and resizeType are set when the pointer goes down on an edge and read on each
        /// move; isResizing also keeps DragMove from starting during a resize.
        /// </summary>
        private bool isResizing = false;
        private ResizeType resizeType;

        private void MainWindowSourceInitialized(object sender, EventArgs e)
        {
            WindowSizing.WindowInitialized(this);
        }

        private void WindowMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!isResizing)
                this.DragMove();
        }

        private void HyperlinkClick(object sender, RoutedEventArgs e)
        {
            // Result is set before Close so the Closed handler sees it; false means the edits are
            // not applied.
            Model.Result = false;
            Close();
            Application.Current.MainWindow.Focus();
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            Model.Result = true;
            Close();
            Application.Current.MainWindow.Focus();
        }

        private void MiMaximizedClick(object sender, RoutedEventArgs e)
        {            
            WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;               
        }

        private void BtSysMinClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        #region Window Resizing

        private void window_initiateResizeWE(object sender, MouseEventArgs e)
        {
            isResizing = true;
            resizeType = ResizeType.Width;
        }

        private void window_initiateResizeNS(object sender, MouseEventArgs e)
        {
            isResizing = true;
            resizeType = ResizeType.Height;
        }

        private void window_initiateResizeNSWE(object sender, MouseEventArgs e)
        {
            isResizing = true;
            resizeType = ResizeType.AllR;
        }

        private void window_endResize(object sender, MouseEventArgs e)
        {
            isResizing = false;
            Rectangle r = (Rectangle)sender;
            r.ReleaseMouseCapture();
        }

        /// <summary>
        /// Runs on mouse moves over a resize rectangle, which must sit in the window's template
        /// because its TemplatedParent is cast to Window. Capturing the mouse keeps moves coming
        /// after the pointer leaves the thin rectangle.
        /// </summary>
        private void window_Resize(object sender, MouseEventArgs e)
        {
            Rectangle r = (Rectangle)sender;
            Window w = (Window)r.TemplatedParent;

            if (isResizing)
            {
                r.CaptureMouse();

                if (resizeType == ResizeType.Width)
                {
                    // The new width is the pointer's X in window coordinates plus 5 and must
                    // exceed 380: X = 400 gives 405, while X = 370 gives 375 and leaves the width
                    // unchanged. Heights use Y and a floor of 350.
                    double resizePos = e.GetPosition(w).X + 5;

                    if (resizePos > 380)
                    {
                        w.Width = resizePos;
                    }
                }
                if (resizeType == ResizeType.Height)
                {
                    double resizePos = e.GetPosition(w).Y + 5;

                    if (resizePos > 350)
                    {
                        w.Height = resizePos;
                    }
                }
                if (resizeType == ResizeType.AllR)
                {
                    double resizePos = e.GetPosition(w).X + 5;

                    if (resizePos > 380)
                    {
                        w.Width = resizePos;
                    }

                    resizePos = e.GetPosition(w).Y + 5;

                    if (resizePos > 350)
                    {
                        w.Height = resizePos;
                    }
                }
            }
        }
        #endregion        

        #region Combobox Methods

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Model == null || Model.ActiveObject == null)
                return;

            ActiveContentLink plContent = Model.ActiveObject.Content as ActiveContentLink;

            if (plContent == null || plContent.LinkValue == null)
                return;

            // Frame links keep only a whole non-negative number: 120 stays 120, while abc or -5
            // fails to parse, leaves i at 0 and becomes 0.
            if (plContent.LinkType == ActiveContentLinkType.Frame)
            {
                uint i = 0;
                uint.TryParse(plContent.LinkValue, out i);
                plContent.LinkValue = i.ToString();
                return;
            }

            // An address with any scheme (http:, https:, mailto:, ...) or a www. address is kept.
            if (plContent.LinkValue.IndexOf(":") == -1 && plContent.LinkValue.IndexOf("www.") == -1)
                plContent.LinkValue = "http://";
        }

        #endregion
    }
}
