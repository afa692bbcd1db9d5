using VideoEditor.Components.MarkupTimeline;

namespace VideoEditor.Commands
{
    /// <summary>
    /// Command for deleting a scenario command.
    /// </summary>
    public sealed class DeleteScenarioCommand : ScenarioBaseCommand
    {
        /// <summary>
        /// Kept so undo can put the removed step back into the same scenario.
        /// </summary>
        private Model.ScenarioModel.ScenarioCommand _command;
        private Model.ScenarioModel.Scenario _scenario;
        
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

            if (_command != null && Model.MainWindowModel.Project.Scenarios.SelectedItem != null)
            {
                _scenario = Model.MainWindowModel.Project.Scenarios.SelectedItem;
                // Undo re-adds the step at the end of the list, so its original position is not
                // restored.
                _scenario.Commands.Remove(_command);
            }

            // Replaced with a fresh instance because this one now belongs to the undo history.
            Model.MainWindowModel.DeleteScenarioCommand = new DeleteScenarioCommand(Model);
        }

        protected override void UnExecuteCore()
        {
            if (_scenario != null && _command != null) _scenario.Commands.Add(_command);

            Model.MainWindowModel.DeleteScenarioCommand = new DeleteScenarioCommand(Model);
        }
    }
}
