/*
 * Code-behind for a dialog window that can be resized from edge and corner rectangles, moved by
 * dragging, minimized, maximized or restored, and closed through a hyperlink. Resizing works as a
 * small state machine: an initiate handler records the direction, window_Resize follows the mouse
 * while the flag is set, and window_endResize clears it. Double-clicking the list runs the model's
 * add-active-object command.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shapes;

namespace VideoEditor.UI.PropertyDialogs
{
    /// <summary>
    /// Interaction logic for AddOnTimeObjectView.xaml
    /// </summary>
    public partial class AddOnTimeObjectView
    {
        /// <summary>
        /// Set by the initiate handlers and cleared on release; while it is true, a mouse-down does
        /// not start a window drag.
        /// </summary>
        private bool isResizing;
           private ResizeType resizeType;
        /// <summary>
        /// Chooses which size window_Resize changes: the width, the height, or both for AllR.
        /// </summary>
        [FlagsAttribute]
        private enum ResizeType
           {
               Width = 0,
               Height = 1,
               AllR = 2
           }
        public AddOnTimeObjectView()
        {
            InitializeComponent();
            SourceInitialized += MainWindowSourceInitialized;
        }

        public MainWindowModel Model
        {
            // Gives null for a null DataContext and throws for a DataContext that is not a
            // MainWindowModel.
            get { return (MainWindowModel) DataContext; }
        }

        private void MainWindowSourceInitialized(object sender, EventArgs e)
        {
            // Window sizing setup runs on SourceInitialized, once the window has its native
            // handle.
            UI.Service.WindowSizing.WindowInitialized(this);
        }

        private void MiMaximizedClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }

        private void BtSysMinClick(object sender, RoutedEventArgs e)
        {
             WindowState = WindowState.Minimized;
        }

   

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
            
            var actualRectangle = (Rectangle)sender;
            actualRectangle.ReleaseMouseCapture();
        }

        /// <summary>
        /// The sender must be a Rectangle in the window's template, because its TemplatedParent is
        /// cast to Window. The mouse is captured on each move during a resize, so movement keeps
        /// being reported after the pointer leaves the thin rectangle; window_endResize releases
        /// it.
        /// </summary>
        private void window_Resize(object sender, MouseEventArgs e)
        {
            var actualRectangle = (Rectangle)sender;
            var mainWindow = (Window)actualRectangle.TemplatedParent;

            if (isResizing)
            {
                actualRectangle.CaptureMouse();
                if(resizeType == ResizeType.Width)
                {
                    // Adds 5 pixels to the pointer position, and widths of 380 or less are
                    // ignored; for example, pointer X 300 gives 305, so Width stays the same.
                    var rectWidth = e.GetPosition(mainWindow).X +5;
                   if (rectWidth > 380)
                       mainWindow.Width = rectWidth;
                }
                if (resizeType == ResizeType.Height)
                {
                    var rectHeight = e.GetPosition(mainWindow).Y + 5;

                    // Uses the same 5-pixel offset, and heights of 350 or less are ignored.
                    if (rectHeight > 350)
                        mainWindow.Height = rectHeight;
                }

                // The corner grip checks each size on its own, so one can change while the other
                // stays held at its limit.
                if (resizeType == ResizeType.AllR)
                {
                    var rectWidth = e.GetPosition(mainWindow).X + 5;
                    if (rectWidth > 380)
                        mainWindow.Width = rectWidth;

                    var rectHeight = e.GetPosition(mainWindow).Y + 5;

                    if (rectHeight > 350)
                        mainWindow.Height = rectHeight;
                }
            }
        }

        private void WindowMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Drags the window only when no resize is in progress, so grabbing a grip does not
            // move it.
            if (isResizing == false)
            {
                DragMove();
            }
        }

        private void HyperlinkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ListBoxMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Runs the command with a null parameter.
            Model.AddActiveObjectCommand.Execute(null);
        }
    }
}
