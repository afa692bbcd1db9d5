/*
 * Shows a download window that drags on any mouse press and asks before closing while a download
 * is running. It also hooks its Win32 message loop to switch resizing off during system moves.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace VideoEditor.UI.Portal
{
  public sealed partial class DownloadWindow : Window
  {
    public DownloadWindow()
    {
      this.InitializeComponent();
      // An HwndSource exists only once the native window has been created, so the hook is attached
      // on SourceInitialized.
      this.SourceInitialized += (sender, e) => {
        if (!(PresentationSource.FromVisual(this) is HwndSource hwndSource))
          return;
        hwndSource.AddHook(new HwndSourceHook(this.SourceHook));
      };
    }

    private void WindowMouseDown(object sender, MouseButtonEventArgs e) => this.DragMove();

    private void BtnCloseClick(object sender, RoutedEventArgs e)
    {
      if (this.DataContext is ProjectPropertiesModel dataContext && dataContext.IsStarted)
      {
        // Only a Yes answer (No is the default) stops the download by executing DownloadCommand
        // with false and then closes the window.
        if (Microsoft.Windows.Controls.MessageBox.Show(this, ReservedStatics.blo("{P\u001FFPJ\u001FH^QK\u001FKP\u001F\\^Q\\ZS\u001FKWZ\u001F[PHQSP^[\u001FOMPUZ\\K\0"), ReservedStatics.blo("{PHQSP^[\u001FOMPUZ\\K"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
          return;
        dataContext.DownloadCommand.Execute(false);
      }
      this.Close();
      Application.Current.MainWindow.Focus();
    }

    private void BtnSysMinClick(object sender, RoutedEventArgs e) => this.WindowState = System.Windows.WindowState.Minimized;

    private IntPtr SourceHook(
      IntPtr hwnd,
      int msg,
      IntPtr wParam,
      IntPtr lParam,
      ref bool handled)
    {
      switch (msg)
      {
        // For WM_SYSCOMMAND the low four bits of wParam are masked off, and only SC_MOVE (61456)
        // turns resizing off.
        case 274:
          if ((wParam.ToInt32() & -16) != 61456)
            break;
          this.ResizeMode = System.Windows.ResizeMode.NoResize;
          break;
        // WM_NCMOUSELEAVE turns resizing back on once the pointer leaves the non-client area.
        case 674:
          this.ResizeMode = System.Windows.ResizeMode.CanResize;
          break;
      }
      return IntPtr.Zero;
    }
  }
}
