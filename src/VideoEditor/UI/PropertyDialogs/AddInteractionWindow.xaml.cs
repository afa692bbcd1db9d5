/*
 * Borderless dialog, bound to a MarkupItem, that handles its own moving, maximising, minimising
 * and resizing. Resize grips record the resize kind in fields on mouse-down, window_Resize applies
 * it while the mouse moves, and window_endResize clears it. A double-click in the list runs the
 * add-interaction command of the main window model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using VideoEditor.Common;
using VideoEditor.Components.Markup.Components.ViewModel;

namespace VideoEditor.UI.PropertyDialogs
{
    /// <summary>
    /// Interaction logic for AddInteractionWindow.xaml
    /// </summary>
    public partial class AddInteractionWindow
    {
        #region Resize Mechanism
        private MarkupItem _markupItem;
        [Flags]
        enum ResizeType:int{ Width= 0, Height = 1, AllR = 2 }
        /// <summary>
        /// Shared between the grip handlers and WindowMouseDown. While it is set, window dragging
        /// is suppressed.
        /// </summary>
        private bool isResizing;
        private ResizeType resizeType;
        #endregion
        #region Property

        public MarkupItem MarkupItem
        {
            get { return _markupItem; }
            set
            {
                if(_markupItem == value)
                    return;
                _markupItem = value;
            }
        }

        #endregion
        #region Public Constructors

        public AddInteractionWindow()
        {
            InitializeComponent();
            SourceInitialized += MainWindowSourceInitialized;
        }

        #endregion

        #region Private Methods

        
        /// <summary>
        /// Window sizing setup is passed to a shared helper once the native window handle exists.
        /// </summary>
        private void MainWindowSourceInitialized(object sender, EventArgs e)
        {
           VideoEditor.UI.Service.WindowSizing.WindowInitialized(this);
        }

        /// <summary>
        /// Skipped while a grip resize is active, so pressing a grip does not also start moving the
        /// window.
        /// </summary>
        private void WindowMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!isResizing)
                DragMove();
        }

        private void HyperlinkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MiMaximizedClick(object sender, RoutedEventArgs e)
        {
            WindowState = (WindowState==WindowState.Maximized)? WindowState.Normal :WindowState.Maximized ;
        }

        private void BtSysMinClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }


        //-----------resize--------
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
            Rectangle rectangle = (Rectangle)sender;
            rectangle.ReleaseMouseCapture();
        }

        /// <summary>
        /// The sender must be a Rectangle inside the window's template. The new size is the mouse
        /// position relative to the window plus 5, applied only above 380 wide and 350 high. For
        /// example, X = 400 gives width 405, while X = 370 gives 375 and is ignored. The mouse is
        /// captured so moves outside the grip keep arriving until window_endResize releases it.
        /// </summary>
        private void window_Resize(object sender, MouseEventArgs e)
        {
            Rectangle rectangle = (Rectangle)sender;
            Window window = (Window)rectangle.TemplatedParent;
            if (isResizing == true)
            {
                rectangle.CaptureMouse();
                if(resizeType == ResizeType.Width)
                {
                    double wX = e.GetPosition(window).X + 5;
                    if (wX > 380)
                    {
                        window.Width = wX;
                    }
                }
                if (resizeType == ResizeType.Height)
                {
                     double hY = e.GetPosition(window).Y + 5;
                     if (hY > 350)
                     {
                         window.Height = hY;
                     }
                }
                if (resizeType == ResizeType.AllR)
                {
                     double wX = e.GetPosition(window).X + 5;
                     if (wX > 380)
                     {
                         window.Width = wX;
                     }
                     double hY = e.GetPosition(window).Y + 5;
                     if (hY > 350)
                     {
                         window.Height = hY;
                     }
                }
            }
        }
            
            
        //------resize end--------
     
        private void ListBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DataContext must be a MainWindowModel. The command is run with a null parameter.
            var viewModel = DataContext as MainWindowModel;                                       
            viewModel.AddInteractionCommand.Execute(null);
        }
        #endregion

    }
}
