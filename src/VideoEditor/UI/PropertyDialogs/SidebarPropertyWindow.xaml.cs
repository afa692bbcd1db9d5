/*
 * Code-behind for a property dialog window that works through a PropertyDialogModel held in
 * DataContext. Mouse-down drags the window, while edge and corner handlers hand resizing to
 * Windows by sending a WM_SYSCOMMAND size command to the window handle, and hover handlers switch
 * to the matching resize cursor. The two buttons record a false or true Result on both the window
 * and the model, then close it; every close then copies the browser image into
 * Model.RenderedImage. File drops on the HTML editor go to the model, and two preview handlers
 * keep a text box to a decimal no greater than 100 with at most four fractional digits.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using VideoEditor.Commands;
using VideoEditor.UI.Service;


namespace VideoEditor.UI.PropertyDialogs
{
    /// <summary>
	/// Логика взаимодействия для SidebarPropertyWindow.xaml
	/// </summary>
	public partial class SidebarPropertyWindow : Window
	{
        /// <summary>
        /// Each value is the Win32 SC_SIZE command (0xF000, 61440) plus a sizing-edge code, e.g.
        /// Left = 61440 + 1 and BottomRight = 61440 + 8. The added code selects which edge or
        /// corner the system drags.
        /// </summary>
        private enum ResizeCommand
        {
            Left = 61441,
            Right = 61442,
            Top = 61443,
            TopLeft = 61444,
            TopRight = 61445,
            Bottom = 61446,
            BottomLeft = 61447,
            BottomRight = 61448,
        }

        /// <summary>
        /// WM_SYSCOMMAND, the message that carries the ResizeCommand value as wParam.
        /// </summary>
        private const int wmSyscommand = 0x0112; // 274

        /// <summary>
        /// Win32 SendMessage; it returns only after the window procedure has handled the message.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern Int32 SendMessage(IntPtr hWnd, uint Msg, Int32 wParam, Int32 lParam);

        public SidebarPropertyWindow()
		{
			InitializeComponent();

		    // Runs the WindowSizing setup once the native window handle exists, the same handle
		    // that ProcessResize needs.
		    SourceInitialized += MainWindowSourceInitialized;
            // Closing fires however the window is closed, so the rendered image is copied to the
            // model after either button or a system close.
            Closing += delegate
		    {
		        Model.RenderedImage = Browser.ImageSource;
		    };
		}

        public PropertyDialogModel Model
        {
            // A direct cast: DataContext must hold a PropertyDialogModel before Closing or any
            // handler that uses Model runs.
            get { return (PropertyDialogModel) DataContext; }
        }

        public bool Result { get; set; }

        void MainWindowSourceInitialized(object sender, EventArgs e)
		{
            WindowSizing.WindowInitialized(this);
		}
		
		void WindowMouseDown(object sender, MouseButtonEventArgs e)
		{
			DragMove();
		}
        
		void HyperlinkClick(object sender, RoutedEventArgs e)
		{
		    // Cancel path: sets Result to false on both the window and the model so a caller can
		    // read either. The Closing handler still copies the image.
		    this.Result = false;
            this.Model.Result = false;
			Close();
		}
		void ButtonClick(object sender, RoutedEventArgs e)
		{
            // Confirm path: the same as HyperlinkClick but with Result set to true.
            this.Result = true;
            this.Model.Result = true; 
			Close();
		}

        /// <summary>
        /// обработка события сброса файла на текстовое поле
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void HtmlEditorDrop(object sender, DragEventArgs e)
        {
            Model.ProcessDrop(sender, e);
        }

        void HtmlEditorPreviewDragEnter(object sender, DragEventArgs e)
        {
            // Accepts any dragged data as a copy; whether the data is usable is left to
            // Model.ProcessDrop.
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }

        /// <summary>
        /// Filters key presses before text input. Digit and separator keys pass only with no
        /// modifier, so Shift+D5 is blocked. Editing and navigation keys pass, and so does any
        /// chord with a modifier other than Shift alone, such as Ctrl+C. Anything else, such as A
        /// or Shift+A, is marked handled and dropped.
        /// </summary>
        private void TextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            // Определяем символ разделения дробной части (запятая или точка)
            Key separatorKey = Key.Oem2; // Соответствует точке
            Key separatorKeyNepadKey = Key.OemPeriod; // Соответствует точке
            // The separator keys follow NumberDecimalSeparator of the invariant number format, the
            // same separator TextBoxPreviewTextInput checks.
            if (nfi.NumberDecimalSeparator != ".")
            {
                separatorKey = Key.Oem1; // Соответствует запятой
                separatorKeyNepadKey = Key.OemComma;
            }

            // Цифры и разделитель с цифровой клавиатуры
            bool isNepadDigit = ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Decimal) ;
            // Цифры и разделитель с основной клавиатуры
            bool isKeyDigit = ((e.Key >= Key.D0 && e.Key <= Key.D9) ||
                                e.Key == separatorKey || e.Key == separatorKeyNepadKey);

            // Digit and separator keys combined with any modifier, Shift included, are rejected
            // here before the general rule below.
            if (isKeyDigit || isNepadDigit)
            {
                // Если нажат какой-либо модификатор - запрещаем ввод
                if (Keyboard.Modifiers != ModifierKeys.None)
                {
                    e.Handled = true;
                    return;
                }
            }

            // разрешаем прочие клавиши
             bool isOtherKeyAllowed = (Keyboard.Modifiers != ModifierKeys.None && Keyboard.Modifiers != ModifierKeys.Shift) ||
                                (e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Insert
                                 || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up
                                 || e.Key == Key.Tab || e.Key == Key.Next || e.Key == Key.Prior || e.Key == Key.Enter
                                 || e.Key == Key.Return || e.Key == Key.Escape || e.Key == Key.Home || e.Key == Key.End);

            // если не обрабатывается предыдущими процедурами - запрещаем
            e.Handled = !(isOtherKeyAllowed || isKeyDigit || isNepadDigit);
        }

        /// <summary>
        /// Checks the text the box would hold rather than the key pressed. Each check either lets
        /// the input through or sets Handled to drop it.
        /// </summary>
        private void TextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            // Определяем символ разделения дробной части (запятая или точка)
            string separatorKey = nfi.NumberDecimalSeparator;

            // Проверяем, является ли вводимый символ цифрой или символом разделителя
            if (e.Text.Length != 0)
            {
                var s = e.Text[0];
                // Only the first character is checked: anything that is neither a number nor the
                // separator is dropped.
                var isMoreAllowed = !(char.IsNumber(s) || s.ToString() == separatorKey);
                if (isMoreAllowed)
                {
                    e.Handled = true;
                    return;
                }
            }

            // Определяем элемент, для которого происходит процесс ввода (TextBox)
            var currentBox = sender as TextBox;
            if (currentBox == null)
                return;

            string workWith;
            // Определяем позицию каретки
            // Если каретка находится в конце - склеиваем символы
            if (currentBox.CaretIndex == currentBox.Text.Length)
            {
                workWith = currentBox.Text + e.Text;
            }
            // Если каретка не в конце, вставляем новый символ в соответствующую позицию
            else
            {
                workWith = currentBox.Text.Insert(currentBox.CaretIndex, e.Text);
            }

            // Запрещаем пустой ввод
            if (string.IsNullOrEmpty(workWith))
            {
                e.Handled = true;
                currentBox.Text = "0";
                return;
            }

            // Запрещаем ввод второго разделительного символа
            if (e.Text == separatorKey)
            {
                // A second separator is dropped when the box already contains one.
                if (currentBox.Text.IndexOf(separatorKey) != -1)
                {
                    e.Handled = true;
                    return;
                }
            }

            // Запрещаем первым вводить символ разделителя
            if (workWith == separatorKey)
            {
                e.Handled = true;
                currentBox.Text = "0" + separatorKey;
                return;
            }

            // При выделенном тексте дальнейшие проверки не выполняются
            if (!string.IsNullOrEmpty(currentBox.SelectedText))
            {
                return;
            }

            // Ограничиваем значение 100 %
            double resultD;
            // A failed parse leaves 0, which passes both checks. For example, 100.5 parses above
            // 100 and is dropped, while 99. parses as 99 and is kept.
            double.TryParse(workWith, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out resultD);
            if (resultD > 100)
            {
                e.Handled = true;
                return;
            }

            // Ограничиваем точность введённого числа
            var resultPercentDouble = Math.Round(resultD, 4);

            if (Math.Abs(resultPercentDouble - resultD) > double.Epsilon)
                e.Handled = true;
        }

        /// <summary>
        /// Sends the size command for the chosen edge to this window's handle; the system then
        /// tracks the mouse and resizes the window.
        /// </summary>
        private void ProcessResize(ResizeCommand command)
        {

            var hwnd = new WindowInteropHelper(this).Handle;
            SendMessage(hwnd, wmSyscommand, (int)command , 0);
        }

        /// <summary>
        /// Each edge or corner handler below passes its own ResizeCommand to ProcessResize.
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
        /// Shows the horizontal two-way resize cursor.
        /// </summary>
        private void ShowLeftRightResize(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Cursor = Cursors.SizeWE;
        }

        /// <summary>
        /// Restores the default arrow when the pointer leaves a resize area.
        /// </summary>
        private void HideResize(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Shows the vertical two-way resize cursor.
        /// </summary>
        private void ShowTopBottomResize(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Cursor = Cursors.SizeNS;
        }

        /// <summary>
        /// Shows the diagonal cursor running from top-left to bottom-right.
        /// </summary>
        private void ShowTltoBrResize(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Cursor = Cursors.SizeNWSE;
        }

        /// <summary>
        /// Shows the diagonal cursor running from top-right to bottom-left.
        /// </summary>
        private void ShowTrtoBlResize(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Cursor = Cursors.SizeNESW;
        }
    }
}
