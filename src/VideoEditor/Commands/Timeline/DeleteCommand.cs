/*
 * Deletes whatever is selected on the timeline by handing off to two other commands. The selected
 * scenario command goes to Commands.DeleteScenarioCommand and the selected active object to
 * MainCommands.DeleteActiveObjectCommand. Each runs only if its own CanExecute agrees, and the
 * parameter is ignored.
 */
using VideoEditor.Components.MarkupTimeline;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Commands.Timeline
{
    public sealed class DeleteCommand: ModelCommandBase<MarkupTimelineModel>
    {
        #region Constructors (1) 

        public DeleteCommand(MarkupTimelineModel model): base(model)
        {
        }

        #endregion Constructors 

        #region Delegated Methods (2) 

        public override void Execute(object parameter)
        {
            if (Model.SelectedScenarioCommand != null && Model.Commands.DeleteScenarioCommand.CanExecute(Model.SelectedScenarioCommand))
            {
                Model.Commands.DeleteScenarioCommand.Execute(Model.SelectedScenarioCommand);
            }
            // Checked separately from the scenario branch, so with both selected one call deletes
            // both, scenario first.
            if (Model.SelectedActiveObject != null && Model.MainCommands.DeleteActiveObjectCommand.CanExecute(Model.SelectedActiveObject))
            {
                Model.MainCommands.DeleteActiveObjectCommand.Execute(Model.SelectedActiveObject);
            }

        }

        public override bool CanExecute(object parameter)
        {
            // Needs at least one selection; a locked selected active object disables the whole
            // command, even when a scenario command is also selected.
            if (Model.Project == null || Model.Project.IsLocked || !Model.IsEnabled || (Model.SelectedActiveObject == null && Model.SelectedScenarioCommand == null) || (Model.SelectedActiveObject != null && Model.SelectedActiveObject.IsLocked))
            {
                return false;
            }
            return true;
        }


        #endregion Delegated Methods 
    }
}
