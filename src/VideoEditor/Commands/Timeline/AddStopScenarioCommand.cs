/*
 * Undoable markup-timeline command that adds a stop step, at the frame last clicked on the
 * timeline, to the selected scenario; Execute records the instance in the action manager, and undo
 * and redo take out and put back the step built on the first run.
 */
using VideoEditor.Components.MarkupTimeline;
using VideoEditor.Model.ScenarioModel;

namespace VideoEditor.Commands.Timeline
{
    /// <summary>
    /// Adds a stop to the selected scenario at the frame clicked on the markup timeline.
    /// </summary>
    public sealed class AddStopScenarioCommand : ScenarioBaseCommand
    {
        #region Private Fields

        private ScenarioCommand _stopScenario;
        private Scenario _scenario;

        #endregion // Private Fields

        #region Constructors

        public AddStopScenarioCommand(MarkupTimelineModel model)
            : base(model)
        {
        }

        #endregion // Constructors

        #region Public Methods

        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            Model.ActionManager.RecordAction(this);
        }

        #endregion // Public Methods

        #region Protected Methods

        protected override void ExecuteCore()
        {
            var project = Model.Project;
            // A run without a project, selected video or selected scenario returns early, leaving
            // the step unbuilt, so a later undo removes nothing.
            if (project == null || project.Videos.SelectedItem == null || project.Scenarios.SelectedItem == null)
            {
                return;
            }

            if (_stopScenario == null)
            {
                // Holding the scenario ties undo and redo to it, whatever is selected afterwards.
                _scenario = project.Scenarios.SelectedItem;
                _stopScenario = new ScenarioCommand(_scenario)
                {
                    Type = ScenarioCommandType.Stop,
                    FromFrame = Model.ClickFrame,
                    FromVideoFile = project.Videos.SelectedItem,
                    ToVideoFile = project.Videos.SelectedItem
                };

                // A fresh command takes this one's place in the model, as this instance stays in
                // the undo history with its step.
                Model.Commands.AddStopScenarioCommand = new AddStopScenarioCommand(Model);
            }

            _scenario.Commands.Add(_stopScenario);
        }

        protected override void UnExecuteCore()
        {
            if (_stopScenario != null)
            {
                _scenario.Commands.Remove(_stopScenario);
            }
        }

        #endregion // Protected Methods
    }
}
