/*
 * Adds a stop command to the selected scenario as an undoable action, starting at the current
 * frame of the selected video. The command object is built on the first run and reused after that,
 * so undo and redo remove and re-add the same instance. The first run also puts a fresh instance
 * of this command into the model's command set, so the next user request creates a new stop
 * command.
 */
using System.Linq;

using VideoEditor.Components.MarkupTimeline;
using VideoEditor.Model.ScenarioModel;


namespace VideoEditor.Commands.Timeline
{
    public sealed class AddStopScenarioFromCursorCommand : ScenarioBaseCommand
    {
        #region Private Fields

        /// <summary>
        /// Scenario command made on the first execution; undo removes this exact object and redo
        /// adds it back.
        /// </summary>
        private ScenarioCommand _stopScenarioFromCursor;

        #endregion // Private Fields

        #region Constructors

        public AddStopScenarioFromCursorCommand(MarkupTimelineModel model)
            : base(model)
        {
        }

        #endregion // Constructors

        #region Public Methods

        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            // Puts this instance into the action manager's history so it can be undone.
            Model.ActionManager.RecordAction(this);
        }

        #endregion // Public Methods

        #region Protected Methods

        protected override void ExecuteCore()
        {
            var project = Model.Project;
            var scenario = project.Scenarios.SelectedItem;
            if (_stopScenarioFromCursor == null)
            {
                int frameNumber = project.Videos.SelectedItem.CurrentVideoFrame;

                _stopScenarioFromCursor = new ScenarioCommand(scenario)
                {
                    Type = ScenarioCommandType.Stop,
                    FromFrame = frameNumber,
                    FromVideoFile = project.Videos.SelectedItem,
                    ToVideoFile  = project.Videos.SelectedItem
                };

                // Later requests go to this new instance, which builds its own stop command and
                // leaves this one tied to its own object.
                Model.Commands.AddStopScenarioFromCursorCommand = new AddStopScenarioFromCursorCommand(Model);
            }

            scenario.Commands.Add(_stopScenarioFromCursor);
        }

        protected override void UnExecuteCore()
        {
            var scenario = Model.Project.Scenarios.SelectedItem;

            // Skips removal if nothing was ever created or no scenario is selected. Removal
            // targets whichever scenario is selected when undo runs.
            if (_stopScenarioFromCursor != null && scenario != null)
            {
                scenario.Commands.Remove(_stopScenarioFromCursor);
            }
        }
        #endregion // Protected Methods
    }
}
