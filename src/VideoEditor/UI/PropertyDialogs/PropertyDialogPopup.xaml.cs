/*
 * Code-behind for a property dialog window whose DataContext is a PropertyDialogModel. Its
 * title-bar handlers drag the window and toggle maximize on a double-click. Its resize handlers
 * pass a system command to the native window so that Windows performs the sizing. Whenever the
 * embedded Browser reports a style change, its selection color and size are copied into the model.
 * The two closing handlers store true or false in Model.Result before closing the window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using VideoEditor.UI.Controls;

namespace VideoEditor.UI.PropertyDialogs
{
    /// <summary>
    /// Interaction logic for PropertyDialogPopup.xaml
    /// </summary>
    public sealed partial class PropertyDialogPopup
    {
        #region Fields

        /// <summary>
        /// Win32 WM_SYSCOMMAND message id, sent with a ResizeCommand value as wParam.
        /// </summary>
        private const int wmSyscommand = 0x0112;

        #endregion

        #region Public Methods

        // The Win32 API is P/Invoked like this to enable the resizing.
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

        #endregion

        #region Constructors

        public PropertyDialogPopup()
        {
            InitializeComponent();
            SourceInitialized += MainWindowSourceInitialized;
            Browser.StyleUpdated += BrowserStyleUpdated;
            SizeChanged += PropertyDialogPopupSizeChanged;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// A null DataContext gives null. Any other non-model object makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public PropertyDialogModel Model
        {
            get { return (PropertyDialogModel) DataContext; }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Copies the editor's current selection styling into the model so that the dialog's font
        /// controls can reflect it.
        /// </summary>
        private void BrowserStyleUpdated(object sender, EventArgs e)
        {
            if (Model != null)
            {
                Model.EditorFontColorValue = Browser.SelectionColor;
                // The model stores one less than the browser's size, so a selection size of 13
                // becomes 12.
                Model.EditorFontSizeValue = Browser.SelectionSize - 1;
            }
        }

        /// <summary>
        /// Each value is the SC_SIZE command 0xF000 plus a Win32 edge code from 1 to 8, so Left
        /// gives 0xF001 and BottomRight gives 0xF008.
        /// </summary>
        private enum ResizeCommand
        {
            Left = 0xF001,
            Right = 0xF002,
            Top = 0xF003,
            TopLeft = 0xF004,
            TopRight = 0xF005,
            Bottom = 0xF006,
            BottomLeft = 0xF007,
            BottomRight = 0xF008
        }

        #endregion

        #region Methods

        private void MainWindowSourceInitialized(object sender, EventArgs e)
        {
            Browser.Focus();
        }

        private void TitleMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Maximize / restore state when you double-click
            if (e.ClickCount > 1)
            {
                e.Handled = true;
                // Capture is held across the state change and is released by
                // PropertyDialogPopupSizeChanged once the resulting resize arrives.
                CaptureMouse();
                WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            }
        }

        private void PropertyDialogPopupSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Releasing here ends the capture taken on a title double-click; otherwise the title
            // would keep receiving all mouse input.
            if (IsMouseCaptured) ReleaseMouseCapture();
        }

        private void TitleMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                e.Handled = true;

                // DragMove throws unless the left button is down, which the check above
                // guarantees.
                DragMove();
            }
        }

        private void HyperlinkClick(object sender, RoutedEventArgs e)
        {
            Model.Result = false;
            Close();
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            Model.Result = true;
            Close();
        }

        private void HtmlEditorPreviewDragEnter(object sender, System.Windows.DragEventArgs e)
        {
            // Preview tunnels from the window inward, so this runs before the editor itself and
            // marks the drag as a copy.
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }

        /// <summary>
        /// Clicking a tab that is not yet selected first moves focus to its TabControl. Selected
        /// tabs and tabs without a TabControl parent are left alone.
        /// </summary>
        private void TabItemPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is System.Windows.Controls.TabItem)) return;

            var item = (System.Windows.Controls.TabItem)sender;
            if (item.IsSelected) return;

            if (!(item.Parent is System.Windows.Controls.TabControl)) return;

            var control = (System.Windows.Controls.TabControl)item.Parent;
            control.Focus();
        }

        private void ProcessResize(ResizeCommand command)
        {
            // Windows then runs its own sizing loop for the chosen edge, following the mouse until
            // the button is released. For example, Left sends wParam 0xF001.
            SendMessage(new WindowInteropHelper(this).Handle, wmSyscommand, (int) command, 0);
        }

        private void ResizeLeftSide(object sender, MouseButtonEventArgs e)
        {
            ProcessResize(ResizeCommand.Left);
        }

        private void ResizeRightSide(object sender, MouseButtonEventArgs e)
        {
            ProcessResize(ResizeCommand.Right);
        }

        private void ResizeTopSide(object sender, MouseButtonEventArgs e)
        {
            ProcessResize(ResizeCommand.Top);
        }

        private void ResizeBottomSide(object sender, MouseButtonEventArgs e)
        {
            ProcessResize(ResizeCommand.Bottom);
        }

        private void ResizeTopLeftSide(object sender, MouseButtonEventArgs e)
        {
            ProcessResize(ResizeCommand.TopLeft);
        }

        private void ResizeTopRightSide(object sender, MouseButtonEventArgs e)
        {
            ProcessResize(ResizeCommand.TopRight);
        }

        private void ResizeBottomLeftSide(object sender, MouseButtonEventArgs e)
        {
            ProcessResize(ResizeCommand.BottomLeft);
        }

        private void ResizeBottomRightSide(object sender, MouseButtonEventArgs e)
        {
            ProcessResize(ResizeCommand.BottomRight);
        }

        private void ShowLeftRightResize(object sender, MouseEventArgs e)
        {
            // The cursor is set on the whole window, so HideResize must reset it to the arrow when
            // the pointer leaves an edge.
            Cursor = Cursors.SizeWE;
        }

        private void HideResize(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        private void ShowTopBottomResize(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.SizeNS;
        }

        private void ShowTltoBrResize(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.SizeNWSE;
        }

        private void ShowTrtoBlResize(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.SizeNESW;
        }
        #endregion
    }
}
