/*
 * Opens the marker selection dialog modally over the main window and gives it the main window
 * model. Any window this command opened before is closed first.
 */
using GuiLabs.Undo;
using VideoEditor.UI.Dialogs;
using System.Windows;

public sealed class ShowSelectMarkerCommand : ModelCommandBase<VideoEditor.MainWindowModel>
{
  private SelectMarkerWindow _selectMarkerWindow;

  #region Methods

  public ShowSelectMarkerCommand(VideoEditor.MainWindowModel model)
    : base(model)
  {
  }

  public override void Execute(object parameter)
  {
    if (_selectMarkerWindow != null)
    {
      _selectMarkerWindow.Close();
    }

    var selectMarkerWindow = new SelectMarkerWindow();
    selectMarkerWindow.Owner = Model.MainWindow;
    selectMarkerWindow.MainWindowModel = Model;
    _selectMarkerWindow = selectMarkerWindow;

    // ShowDialog blocks until the user closes the window.
    _selectMarkerWindow.ShowDialog();
  }
  public override bool CanExecute(object parameter)
  {
    return true;
  }

  #endregion

}
