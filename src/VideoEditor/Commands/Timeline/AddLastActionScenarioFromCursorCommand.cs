/*
 * Undoable markup-timeline command that adds a go-to-last-action step, starting at the selected
 * video's current frame, to the selected scenario; Execute records the instance in the action
 * manager, and undo takes the step out again.
 */
using VideoEditor.Components.MarkupTimeline;
using VideoEditor.Model.ScenarioModel;

namespace VideoEditor.Commands.Timeline
{
    #region Scenario

    /// <summary>
    /// Создать сценарий перемещения курсора на последнюю активность на таймлайне разметки
    /// </summary>
    public sealed class AddLastActionScenarioFromCursorCommand : ScenarioBaseCommand
    {
        private ScenarioCommand _scenarioCommand;

        public AddLastActionScenarioFromCursorCommand(MarkupTimelineModel model)
            : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            this.Model.ActionManager.RecordAction(this);
        }

        protected override void ExecuteCore()
        {
            var project = Model.Project;
            var scenario = project.Scenarios.SelectedItem;

            // The step is built only on the first run, so a redo adds back the very same step; the
            // model gets a fresh command for the next click, since this instance now belongs to
            // the undo history.
            if (this._scenarioCommand == null)
            {
                var currentFrame = project.Videos.SelectedItem.CurrentVideoFrame;
                _scenarioCommand = new ScenarioCommand(scenario) { Type = ScenarioCommandType.GotoLastAction, FromFrame = currentFrame, FromVideoFile = project.Videos.SelectedItem, ToVideoFile = project.Videos.SelectedItem };

                this.Model.Commands.AddLastActionScenarioFromCursorCommand = new AddLastActionScenarioFromCursorCommand(Model);
            }

            scenario.Commands.Add(_scenarioCommand);
        }

        protected override void UnExecuteCore()
        {
            var scenario = this.Model.Project.Scenarios.SelectedItem;

            // Nothing is removed if no step was ever built.
            if (this._scenarioCommand != null)
            {
                scenario.Commands.Remove(this._scenarioCommand);
            }
        }
    }

    #endregion
}
