/*
 * Undoable rename of an ActiveObject. Execute captures the object and both names, then records the
 * action with Model.ActionManager. ExecuteCore sets the new name and UnExecuteCore restores the
 * old one.
 */
using GuiLabs.Undo;
using VideoEditor;
using VideoEditor.Components.MarkupTimeline;
using VideoEditor.Model.ActiveObjectModel;

public sealed class RenameActiveObjectAction : ModelCommandBase<MarkupTimelineModel>
{
  private ActiveObject _activeObject;
  private string _newName;
  private string _oldName;

  #region Methods

  public RenameActiveObjectAction(MarkupTimelineModel model)
    : base(model)
  {
  }

  public void Execute(ActiveObject activeObject, string oldName, string newName)
  {
    _activeObject = activeObject;
    _oldName = oldName;
    _newName = newName;

    Model.ActionManager.RecordAction(this);
  }
  
  protected override void ExecuteCore()
  {
    if (!IsInitialized)
    {
      IsInitialized = true;
      // The first run puts a fresh instance in Model.Commands, so later renames do not overwrite
      // the names this recorded action needs for undo.
      Model.Commands.RenameActiveObjectAction = new RenameActiveObjectAction(Model);
    }

    _activeObject.Name = _newName;
  }

  protected override void UnExecuteCore()
  {
    if (IsInitialized)
    {
      _activeObject.Name = _oldName;
    }
  }

  #endregion
}
