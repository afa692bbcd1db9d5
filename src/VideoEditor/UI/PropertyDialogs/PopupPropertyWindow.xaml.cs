/*
 * Code-behind for the popup property dialog, whose DataContext is a PropertyDialogModel. The OK
 * button and the hyperlink set Model.Result to true or false and close the window. On any close,
 * the browser's current image is stored in Model.RenderedImage for the caller to read. Two preview
 * handlers keep the numeric text boxes to digits and one separator and refuse typed values above
 * 100 or with more than four decimals. The resize handlers pass edge and corner drags to the
 * system through a window message.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace VideoEditor.UI.PropertyDialogs
{
    /// <summary>
    /// Interaction logic for PopupPropertyWindow.xaml
    /// </summary>
    public partial class PopupPropertyWindow
    {
        /// <summary>
        /// Win32 SendMessage, which ProcessResize uses to start a system resize.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

        /// <summary>
        /// WM_SYSCOMMAND; sent with a ResizeCommand value, it asks the system to size the window
        /// from one edge or corner.
        /// </summary>
        private const int wmSyscommand = 0x112;

        public PopupPropertyWindow()
        {
            InitializeComponent();
            SourceInitialized += MainWindowSourceInitialized;
            // This runs on every close, OK or cancel, so RenderedImage is set before the caller's
            // Closed handler reads it.
            Closing += (sender, e) => { Model.RenderedImage = Browser.ImageSource; };
        }

        public PropertyDialogModel Model
        {
            // Any DataContext that is not a PropertyDialogModel makes this cast throw; a missing
            // DataContext gives null.
            get { return ((PropertyDialogModel)DataContext); }
        }

        void MainWindowSourceInitialized(object sender, EventArgs e)
        {
            Service.WindowSizing.WindowInitialized(this);
        }

        private void WindowMouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void HyperlinkClick(object sender, RoutedEventArgs e)
        {
            Model.Result = false;
            Close();
            Application.Current.MainWindow.Focus();
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            // Result must be set before Close, because the caller's Closed handler reads it to
            // decide whether to add the object.
            Model.Result = true;
            Close();
            Application.Current.MainWindow.Focus();
        }

        private void HtmlEditorDrop(object sender, DragEventArgs e)
        {
            Model.ProcessDrop(sender, e);
        }

        private void HtmlEditorPreviewDragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }

        /// <summary>
        /// Processes keyboard events within appropriate textbox.
        /// </summary>
        /// <param name="sender">Textbox sender.</param>
        /// <param name="e">Key down event arguments.</param>
        private void TextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The invariant culture is used, so the separator is "." and the slash and period keys
            // count as digit keys.
            var numberFormatInfo = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            var numSlash = Key.Oem2;
            var numDot = Key.OemPeriod;
            if (numberFormatInfo.NumberDecimalSeparator != ".")
            {
                numSlash = Key.Oem1;
                numDot = Key.OemComma;
            }
            // A digit key pressed with any modifier is blocked, whether it is on the numpad or the
            // main row; for example, Shift+1 would type a symbol.
            var isNumerNoModifier = ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Decimal);
            var isDigitNoModifier = ((e.Key >= Key.D0 && e.Key <= Key.D9) || e.Key == numSlash || e.Key == numDot);
            if (isDigitNoModifier || isNumerNoModifier)
                if (Keyboard.Modifiers != ModifierKeys.None)
                {
                    e.Handled = true; // block if some modifier 
                    return;
                }

            // Other keys pass only with a modifier other than Shift alone, such as Ctrl+C, or as
            // editing and navigation keys; letters and Shift+letter are blocked.
            var isAnyKeyNoDigitExtra = Keyboard.Modifiers != ModifierKeys.None && Keyboard.Modifiers != ModifierKeys.Shift
                                       || (e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Insert || e.Key == Key.Down ||
                                           e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Tab ||
                                           e.Key == Key.Next || e.Key == Key.Prior || e.Key == Key.Return || e.Key == Key.Enter ||
                                           e.Key == Key.Escape || e.Key == Key.Home || e.Key == Key.End);
            e.Handled = !isAnyKeyNoDigitExtra && !isDigitNoModifier && !isNumerNoModifier;
        }

        /// <summary>
        /// Processes text input within appropriate textbox.
        /// </summary>
        /// <param name="sender">Textbox sender.</param>
        /// <param name="e">Text composition event arguments.</param>
        private void TextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var numberFormatInfo = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            var separator = numberFormatInfo.NumberDecimalSeparator;
            // Only the first character is checked; input that does not start with a number or the
            // separator is refused.
            if (e.Text.Length != 0)
            {
                var c = e.Text[0];
                var isDigit = Char.IsNumber(c) || c.ToString() == separator;
                if (!isDigit)
                {
                    e.Handled = true;
                    return;
                }
            }
            var box = sender as TextBox;
            if (box == null)
                return;
            // Builds the text as it would read after inserting at the caret, ignoring any
            // selection; a non-empty selection ends the checks below before the range test.
            var finalString = box.CaretIndex == box.Text.Length ? box.Text + e.Text : box.Text.Insert(box.CaretIndex, e.Text);
            if (string.IsNullOrEmpty(finalString))
            {
                e.Handled = true;
                box.Text = "0";
                return;
            }
            if (e.Text == separator && box.Text.IndexOf(separator) != -1)
            {
                e.Handled = true;
                return;
            }
            // A lone separator becomes "0." so the box never holds just ".".
            if (finalString == separator)
            {
                e.Handled = true;
                box.Text = "0" + separator;
                return;
            }
            if (!string.IsNullOrEmpty(box.SelectedText))
                return;
            double finalValue;
            // A failed parse leaves finalValue at 0, which passes both checks below.
            double.TryParse(finalString, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out finalValue);
            // Typing 1 after "10" gives 101, which is blocked, while "100" passes.
            if (finalValue > 100)
            {
                e.Handled = true;
                return;
            }
            // Typing 6 after "1.2345" gives 1.23456, which rounds to 1.2346; the values differ, so
            // the key is blocked.
            var rounded = Math.Round(finalValue, 4);
            if (Math.Abs(rounded - finalValue) > Double.Epsilon)
                e.Handled = true;
        }
        
        private void ProcessResize(ResizeCommand command)
        {
            var handle = new WindowInteropHelper(this).Handle;
            // The ResizeCommand value goes in wParam, and the system then runs the sizing drag for
            // that edge.
            SendMessage(handle, wmSyscommand, (int)command, 0);
        }

        private enum ResizeCommand
        {
            Left = 0xF001,
            Right = 0xF002,
            Top = 0xF003,
            TopLeft = 0xF004,
            TopRight = 0xF005,
            Bottom = 0xF006,
            BottomLeft = 0xF007,
            BottomRight = 0xF008,
        }

        /// <summary>
        /// These mouse-down handlers start a system resize from the matching edge or corner of the
        /// borderless window.
        /// </summary>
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

        /// <summary>
        /// These hover handlers show the sizing cursor for the border under the mouse, and
        /// HideResize puts back the arrow.
        /// </summary>
        private void ShowLeftRightResize(object sender, MouseEventArgs e)
        {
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
    }
}
