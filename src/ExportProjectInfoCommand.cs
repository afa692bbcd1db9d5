/*
 * Writes an information file for the current project after the user picks a target in a save
 * dialog. It writes formatted lines with the application version, the current time, the project
 * file name, the project size and every info parameter of the selected video. Labels pass through
 * EscapeHtmlText before formatting. CanExecute enables the command only when a project exists and
 * its selected video has at least one info parameter.
 */
using System.IO;
using GuiLabs.Undo;
using VideoEditor;
using VideoEditor.Model;

public sealed class ExportProjectInfoCommand : ModelCommandBase<MainWindowModel>
{
  #region Methods

  public ExportProjectInfoCommand(MainWindowModel model)
    : base(model)
  {
  }

  public override void Execute(object parameter)
  {
    if (Model.Project == null)
    {
      return;
    }
    var projectFileExt = Path.GetExtension(Model.Project.FileName);
    // A project file name without an extension ends the command before any dialog is shown.
    if (string.IsNullOrEmpty(projectFileExt))
    {
      return;
    }
    // The suggested name keeps the project's base name and replaces its extension with a fixed
    // suffix.
    var infoFileName = Path.GetFileNameWithoutExtension(Model.Project.FileName) + ReservedStatics.blo("\u0011WKRS");
    var dlg = new System.Windows.Forms.SaveFileDialog
                {
                  FileName = infoFileName,
                  Filter = VideoEditor.Resources.LocalizedStrings.FileDialogHtmlFilter,
                  Title = VideoEditor.Resources.LocalizedStrings.SaveInfoProjectTitle,
                  InitialDirectory = Model.LastProjectFolder
               };
    // Cancelling or closing the dialog writes nothing.
    if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) { return; }

    // Passing false makes the StreamWriter overwrite an existing file rather than append to it.
    using(var sw = new StreamWriter(dlg.FileName, false))
    {
      sw.WriteLine(string.Format(ReservedStatics.blo(""), System.Environment.NewLine));
      sw.WriteLine(string.Format(ReservedStatics.blo(""), EscapeHtmlText(VideoEditor.Resources.LocalizedStrings.ProjectPropertiesHtmlParameterText), EscapeHtmlText(VideoEditor.Resources.LocalizedStrings.ProjectPropertiesHtmlValueText)));
      sw.WriteLine(string.Format(ReservedStatics.blo(""), EscapeHtmlText(VideoEditor.Resources.LocalizedStrings.ProjectPropertiesHtmlTordeNiaEditorText), VideoEditor.App.CurrentVersion));
      sw.WriteLine(string.Format(ReservedStatics.blo(""), EscapeHtmlText(VideoEditor.Resources.LocalizedStrings.ProjectPropertiesHtmlDateText), System.DateTime.Now));
      sw.WriteLine(string.Format(ReservedStatics.blo(""), EscapeHtmlText(VideoEditor.Resources.LocalizedStrings.ProjectPropertiesHtmlProjectFileText), Model.Project.FileName));
      sw.WriteLine(string.Format(ReservedStatics.blo(""), EscapeHtmlText(VideoEditor.Resources.LocalizedStrings.ProjectPropertiesHtmlProjectSize), Model.ProjectFileSize));
      // Only the selected video's info parameters are written, one formatted line each.
      foreach (InfoParametersRecord aItem in Model.Project.Videos.SelectedItem.InfoParameters)
      {
        sw.WriteLine(string.Format(ReservedStatics.blo(""), EscapeHtmlText(aItem.ParamName), aItem.ParamValue));
      }
      sw.WriteLine(ReservedStatics.blo(""), System.Environment.NewLine);
      sw.Close();
    }
  }

  private string EscapeHtmlText(string text)
  {
    // Replaces every occurrence of one fixed string with another. Only labels and parameter names
    // go through it; the values are written as they are.
    return text.Replace(ReservedStatics.blo("\u001F"), ReservedStatics.blo("\u0019Q]LO\u0004"));
  }

  public override bool CanExecute(object parameter)
  {
    if (Model.Project == null ||
        Model.Project.Videos.SelectedItem == null ||
        Model.Project.Videos.SelectedItem.InfoParameters == null ||
        Model.Project.Videos.SelectedItem.InfoParameters.Count == 0)
    {
      return false;
    }
    return true;
  }

  #endregion

}
