/*
 * A borderless image property dialog with a custom drag, maximize, minimize and edge-resize window
 * frame. The Add button and the hyperlink set Result on the window and on the model to true or
 * false, then close. Dragged picture services are accepted, and the drop is passed to the model.
 * Numeric text boxes are filtered in two stages: key presses first, then the text that would
 * result, which must stay at or below 100 with at most four decimals.
 */
#region

using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using VideoEditor.Model;
using VideoEditor.Resources;
using VideoEditor.ServerInteraction;
using VideoEditor.UI.Service;
using Application = System.Windows.Application;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

#endregion

namespace VideoEditor.UI.PropertyDialogs {
    /// <summary>
    /// Interaction logic for ImagePropertyWindow.xaml
    /// </summary>
    public partial class ImagePropertyWindow : Window {
	/// <summary>
	/// Values are compared only with == in window_Resize and are never combined.
	/// </summary>
	[Flags]
	private enum ResizeType {
	    Width = 0,
	    Height = 1,
	    AllR = 2
	}

	/// <summary>
	/// Set by the initiate handlers and cleared by window_endResize; it gates both DragMove and
	/// window_Resize.
	/// </summary>
	private bool isResizing;

	private ResizeType resizeType;

	public ImagePropertyWindow() {
	    InitializeComponent();
	    
	    SourceInitialized += MainWindowSourceInitialized;
	}

	/// <summary>
	/// Casts DataContext, so a DataContext of another type throws.
	/// </summary>
	public PropertyDialogModel Model { get { return (PropertyDialogModel)DataContext; } }

	public bool Result { get; set; }

	private void MainWindowSourceInitialized(object sender, EventArgs e) {
	    WindowSizing.WindowInitialized(this);
	}

	/// <summary>
	/// Skipped while resizing, so a press on a resize edge does not also move the window.
	/// </summary>
	private void WindowMouseDown(object sender, MouseButtonEventArgs e) {
	    if (!isResizing)
	        DragMove();
	}

	private void HyperlinkClick(object sender, RoutedEventArgs e) {
	    Result = false;
	    Model.Result = false;
	    Close();
	}

	private void BtnAddClick(object sender, RoutedEventArgs e) {
	    Result = true;
	    Model.Result = true;
	    Close();
	}

	#region Helpers

	private void HtmlEditorDrop(object sender, DragEventArgs e) {
	    Model.ProcessDrop(sender, e);
	    var MainWindowModel = Model.MainWindowModel;
	    // After a drop, the registration comment on the main window is hidden.
	    if (MainWindowModel != null) MainWindowModel.ShowRegServComment = false;
	}

	/// <summary>
	/// Accepts only data stored under "Service" whose service type is "picture"; in any other case
	/// the effects are left as they are.
	/// </summary>
	private void HtmlEditorPreviewDragEnter(object sender, DragEventArgs e) {
	    var serv = (ServerInteraction.Service)e.Data.GetData("Service");
	    if (serv == null || sender == null || serv.ServiceType.ServiceType != "picture")
	        return;
	    e.Effects = DragDropEffects.Copy;
	    e.Handled = true;
	}


	private void TextBoxPreviewKeyDown(object sender, KeyEventArgs e) {
	    // The invariant culture's separator is ".", so the period keys are the ones kept.
	    var format = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
	    var altSeparatorKey = Key.Oem2;
	    var separatorKey = Key.OemPeriod;
	    if (format.NumberDecimalSeparator != ".") {
	        altSeparatorKey = Key.Oem1;
	        separatorKey = Key.OemComma;
	    }
	    var isNumPadDigit = e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9 || e.Key == Key.Decimal;
	    var isDigit = e.Key >= Key.D0 && e.Key <= Key.D9 || e.Key == altSeparatorKey || e.Key == separatorKey;
	    // A digit or separator with any modifier, Shift included, is blocked, so Shift+1 cannot
	    // insert a symbol.
	    if ((isDigit || isNumPadDigit) && Keyboard.Modifiers != ModifierKeys.None) {
	        e.Handled = true;
	        return;
	    }
	    // Allows shortcuts using modifiers other than Shift alone, such as Ctrl+C, and the listed
	    // editing and navigation keys.
	    var isOtherKeyAllowed = Keyboard.Modifiers != ModifierKeys.None && Keyboard.Modifiers != ModifierKeys.Shift ||
	                (e.Key == Key.Back ||
	                 e.Key == Key.Delete || e.Key == Key.Insert || e.Key == Key.Down || e.Key == Key.Left ||
	                 e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Tab || e.Key == Key.Next ||
	                 e.Key == Key.Prior || e.Key == Key.Return || e.Key == Key.Return || e.Key == Key.Escape ||
	                 e.Key == Key.Home) || e.Key == Key.End;
	    e.Handled = !isOtherKeyAllowed && !isDigit && !isNumPadDigit;
	}

	private void TextBoxPreviewTextInput(object sender, TextCompositionEventArgs e) {
	    var format = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
	    var numberDecimalSeparator = format.NumberDecimalSeparator;
	    // Only the first character of the input is checked: it must be a digit or the invariant
	    // separator.
	    if (e.Text.Length > 0) {
	        var c = e.Text[0];
	        if (!char.IsNumber(c) && c + "" != numberDecimalSeparator) {
	            e.Handled = true;
	            return;
	        }
	    }
	    var textBox = sender as TextBox;
	    if (textBox == null)
	        return;
	    string str;
	    // Builds the text as it would be after insertion. For example, "12" with the caret at 1
	    // and input "5" gives "152". Any selected text is not removed.
	    if (textBox.CaretIndex == textBox.Text.Length)
	        str = textBox.Text + e.Text;
	    else
	        str = textBox.Text.Insert(textBox.CaretIndex, e.Text);
	    if (string.IsNullOrEmpty(str)) {
	        e.Handled = true;
	        textBox.Text = "0";
	        return;
	    }
	    // Rejects a second separator, for example "." typed into "1.5".
	    if (e.Text == numberDecimalSeparator && textBox.Text.IndexOf(numberDecimalSeparator) != -1) {
	        e.Handled = true;
	        return;
	    }
	    // A lone "." is replaced by "0." and the typed character is swallowed.
	    if (str == numberDecimalSeparator) {
	        e.Handled = true;
	        textBox.Text = "0" + numberDecimalSeparator;
	        return;
	    }
	    // With a selection, the range and precision checks are skipped because str does not
	    // account for the replaced text.
	    if (!string.IsNullOrEmpty(textBox.SelectedText))
	        return;
	    double value;
	    // A failed parse leaves value at 0, which passes both checks below.
	    double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat,
	        out value);
	    // For example, "100" plus "1" parses as 1001 and is rejected, while "99.5" passes.
	    if (value > 100) {
	        e.Handled = true;
	        return;
	    }
	    var rounded = Math.Round(value, 4);
	    // Blocks a fifth decimal: 1.23456 rounds to 1.2346, which differs, so the input is
	    // rejected.
	    if (Math.Abs(rounded - value) > double.Epsilon)
	        e.Handled = true;
	}

	private void BtnWidgetsClick(object sender, RoutedEventArgs e) {
	    // Offline users only get a login prompt.
	    if (App.CurrentUser.Status != UserStatus.Online) {
	        MessageBox.Show(Application.Current.MainWindow, LocalizedStrings.MsgNeedLogin, "Login", MessageBoxButton.OK,
	            MessageBoxImage.Asterisk, MessageBoxResult.OK);
	        return;
	    }
	    var MainWindowModel = Model.MainWindowModel;
	    if (MainWindowModel == null)
	        return;
	    // Anchors the info popup to the Widgets button, raises a change for Services and toggles
	    // the registration comment.
	    MainWindowModel.MainWindow.popupInfo.PlacementTarget = btnWidgets;
	    MainWindowModel.OnPropertyChanged("Services");
	    MainWindowModel.ShowRegServComment = !MainWindowModel.ShowRegServComment;
	}

	private void MiMaximizedClick(object sender, RoutedEventArgs e) {
	    WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
	}

	private void BtSysMinClick(object sender, RoutedEventArgs e) {
	    WindowState = WindowState.Minimized;
	}

	/// <summary>
	/// Each initiate handler records which edge started the resize; the resizing itself happens in
	/// window_Resize.
	/// </summary>
	private void window_initiateResizeWE(Object sender, MouseEventArgs e) {
	    isResizing = true;
	    resizeType = ResizeType.Width;
	}

	private void window_initiateResizeNS(Object sender, MouseEventArgs e) {
	    isResizing = true;
	    resizeType = ResizeType.Height;
	}

	private void window_initiateResizeNSWE(Object sender, MouseEventArgs e) {
	    isResizing = true;
	    resizeType = ResizeType.AllR;
	}

	private void window_endResize(Object sender, MouseEventArgs e) {
	    isResizing = false;
	    var rectangle = (Rectangle)sender;
	    // Releases the mouse capture taken in window_Resize.
	    rectangle.ReleaseMouseCapture();
	}

	private void window_Resize(Object sender, MouseEventArgs e) {
	    var rectangle = (Rectangle)sender;
	    var templatedParent = (Window)rectangle.TemplatedParent;
	    if (isResizing) {
	        // Captures the mouse so that moves outside the thin rectangle still arrive while
	        // resizing.
	        rectangle.CaptureMouse();
	        if (resizeType == ResizeType.Width) {
	            var mPos = e.GetPosition(templatedParent);
	            // The size is the mouse position relative to the window plus 5, applied only above
	            // a minimum. For example, X = 400 gives width 405, while X = 370 gives 375 and is
	            // ignored.
	            var newWidth = mPos.X + 5;
	            if (newWidth > 380) templatedParent.Width = newWidth;
	        }

	        if (resizeType == ResizeType.Height) {
	            var mPos = e.GetPosition(templatedParent);
	            var newHeight = mPos.Y + 5;
	            // The height minimum is 350: Y = 346 gives 351, which is applied.
	            if (newHeight > 350) templatedParent.Height = newHeight;
	        }

	        if (resizeType == ResizeType.AllR) {
	            var mPos = e.GetPosition(templatedParent);
	            var newWidth = mPos.X + 5;
	            if (newWidth > 380) templatedParent.Width = newWidth;
	            var newHeight = e.GetPosition(templatedParent).Y + 5;
	            if (newHeight > 350) templatedParent.Height = newHeight;
	        }
	    }
	}

	#endregion
    }

}
