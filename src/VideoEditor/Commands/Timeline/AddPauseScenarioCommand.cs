/*
 * Undoable markup-timeline command that adds a pause step, at the frame last clicked on the
 * timeline, to the selected scenario; Execute records the instance in the action manager, and undo
 * and redo remove and re-add the one step built on the first run.
 */
using VideoEditor.Components.MarkupTimeline;
using VideoEditor.Model.ScenarioModel;

namespace VideoEditor.Commands.Timeline
{
    /// <summary>
    /// Adds a pause to the selected scenario at the frame clicked on the markup timeline.
    /// </summary>
    public sealed class AddPauseScenarioCommand : ScenarioBaseCommand
    {
        #region Private Fields

        private ScenarioCommand _pauseScenario;
        private Scenario _scenario;

        #endregion // Private Fields

        #region Constructors

        public AddPauseScenarioCommand(MarkupTimelineModel model)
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
            // With no project, selected video or selected scenario the run does nothing, and the
            // step stays unbuilt.
            if (project == null || project.Videos.SelectedItem == null || project.Scenarios.SelectedItem == null)
            {
                return;
            }

            if (_pauseScenario == null)
            {
                // The scenario is kept, so undo and redo act on it even if another scenario is
                // selected later.
                _scenario = project.Scenarios.SelectedItem;
                _pauseScenario = new ScenarioCommand(_scenario)
                {
                    Type = ScenarioCommandType.Pause,
                    FromFrame = Model.ClickFrame,
                    FromVideoFile = project.Videos.SelectedItem,
                    ToVideoFile = project.Videos.SelectedItem
                };

                // The model gets a fresh command for the next click, as this one stays in the undo
                // history.
                Model.Commands.AddPauseScenarioCommand = new AddPauseScenarioCommand(Model);
            }

            _scenario.Commands.Add(_pauseScenario);
        }

        protected override void UnExecuteCore()
        {
            if (_pauseScenario != null)
            {
                _scenario.Commands.Remove(_pauseScenario);
            }
        }

        #endregion // Protected Methods
    }
}
