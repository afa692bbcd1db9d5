/*
 * Shows a registration dialog whose data context is a RegisterKeyModel built from this window, the
 * registration mode and the main window model. The window's own code only drags it by the title,
 * closes it and opens the purchase link.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using VideoEditor.Log;
using VideoEditor.Model;

namespace VideoEditor.UI.Dialogs
{
  public sealed partial class ActivateDialogWindow : Window
  {
    public ActivateDialogWindow(
      bool showMode,
      ToggleState registrationMode,
      MainWindowModel mainWindowModel)
    {
      this.InitializeComponent();
      this.DataContext = (object) new RegisterKeyModel(this, registrationMode, mainWindowModel);
      this.ShowMode = showMode;
    }

    public bool ShowMode { get; set; }

    private void TitleMouseMove(object sender, MouseEventArgs e)
    {
      if (e.LeftButton != MouseButtonState.Pressed)
        return;
      this.DragMove();
    }

    private void CloseClick(object sender, RoutedEventArgs e)
    {
      // In ShowMode, closing while the key status is not Registred shuts down the whole
      // application. Close is still called after that.
      if (this.ShowMode && RegistrationManager.Instance.RegisterKeyStatus != RegisterKeyStatus.Registred)
        Application.Current.Shutdown();
      this.Close();
    }

    private void ButtonClick(object sender, RoutedEventArgs e)
    {
      try
      {
        Process.Start(App.BuyUrl);
      }
      catch (Exception ex)
      {
        VideoEditorLog.WriteException(ex);
      }
    }
  }
}
