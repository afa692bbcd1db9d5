/*
 * Saves the project under a path chosen in an .avsx save dialog that starts from the project's
 * current file name, then raises ProjectName; cancelling changes nothing. It does not go through
 * the undo manager, and it is enabled only when a project with at least one video exists.
 */
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using VideoEditor.Log;

namespace VideoEditor.Commands
{
  /// <summary>
  /// Saving Project
  /// </summary>
  public sealed class SaveAsProjectCommand : EditorCommand<MainWindowModel>
  {
    public SaveAsProjectCommand(MainWindowModel model) : base(model)
    {
    }

    public override void Execute(object parameter)
    {
      Model.PauseVideo();
      var saveAsFileDialog = new SaveFileDialog
                             {
                               FileName = Model.Project.FileName,
                               Filter = "Avsx files (*.avsx)|*.avsx",
                               Title = "Save project file"
                             };
      string fileName;
      var saveAsResult = saveAsFileDialog.ShowDialog();
      // ShowDialog returns false on cancel, so the project stays unsaved.
      if (saveAsResult.Value)
      {
        fileName = saveAsFileDialog.FileName;
      }
      else
      {
        return;
      }
      Model.Project.Save(fileName, true);
      Model.OnPropertyChanged("ProjectName");
    }

    public override bool CanExecute(object parameter)
    {
      return Model != null && Model.Project != null && Model.Project.Videos.Count != 0;
    }
  }
}
