/*
 * Removes a step from the selected scenario's command list as an undoable command, and puts it
 * back at its old position on undo. Execute runs the base class logic and then records this
 * instance with the action manager. Both directions end by placing a fresh instance on the main
 * window model.
 */
using VideoEditor.Components.MarkupTimeline;

namespace VideoEditor.Commands
{
    /// <summary>
    /// Command for deleting a scenario command.
    /// </summary>
    public sealed class DeleteScenarioCommand : ScenarioBaseCommand
    {
        private Model.ScenarioModel.ScenarioCommand _command;
        private Model.ScenarioModel.Scenario _scenario;
        private int _index;
        
        public DeleteScenarioCommand(MarkupTimelineModel model)
            : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            Model.MainWindowModel.ActionManager.RecordAction(this);
        }

        protected override void ExecuteCore()
        {
            _command = (Model.ScenarioModel.ScenarioCommand)CommandParameter;

            // Nothing is removed when the parameter is not a scenario step or no scenario is
            // selected. In that case _scenario stays null, which blocks undo.
            if (_command != null && Model.MainWindowModel.Project.Scenarios.SelectedItem != null)
            {
                _scenario = Model.MainWindowModel.Project.Scenarios.SelectedItem;
                // Undo puts the step back at this position.
                _index = _scenario.Commands.IndexOf(_command);
                _scenario.Commands.Remove(_command);
            }

            // A new instance handles the next deletion. This object keeps the removed step,
            // scenario and index for its undo entry.
            Model.MainWindowModel.DeleteScenarioCommand = new DeleteScenarioCommand(Model);
        }

        protected override void UnExecuteCore()
        {
            // Skipped when nothing was removed. IndexOf returns -1 for a step that was not in the
            // list, and Remove then did nothing, so undo must not insert it.
            if (_scenario != null && _command != null && _index >= 0) _scenario.Commands.Insert(_index, _command);

            Model.MainWindowModel.DeleteScenarioCommand = new DeleteScenarioCommand(Model);
        }
    }
}
