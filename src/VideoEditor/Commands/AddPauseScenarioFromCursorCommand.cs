/*
 * Adds a Pause scenario command at the selected video's current frame to the selected scenario,
 * and records itself in the action manager. The ScenarioCommand is built on the first run only and
 * kept, so a repeated run adds the same object and undo can remove it by reference. After each run
 * or undo, the main window model gets a fresh instance of this command, so the next user action
 * never reuses an instance already held by the action manager.
 */
using System.Linq;
using VideoEditor.Components.MarkupTimeline;
using VideoEditor.Model;
using VideoEditor.Model.ScenarioModel;

namespace VideoEditor.Commands {
	/// <summary>
	/// Команда для добавления паузы интерактивному видео
	/// </summary>
    public sealed class AddPauseScenarioFromCursorCommand : ScenarioBaseCommand {

		public AddPauseScenarioFromCursorCommand(MarkupTimelineModel model) : base(model) { }
        /// <summary>
        /// Null until the first ExecuteCore that gets past the project and video checks; after that
        /// it holds the one pause entry this instance adds and removes.
        /// </summary>
        private ScenarioCommand _command;
        public override void Execute(object parameter)
        {
            // The base execution runs first, then this instance is recorded with the action
            // manager.
            base.Execute(parameter);
            Model.MainWindowModel.ActionManager.RecordAction(this);
        }

        protected override void ExecuteCore() {
            var project = Model.MainWindowModel.Project;

            if (project == null || project.Videos.SelectedItem == null) return;

            var scenario = project.Scenarios.SelectedItem;
            // On a repeated run the frame is not read again, so the pause keeps its first
            // position.
            if (_command == null) {
                var currentFrame = project.Videos.SelectedItem.CurrentVideoFrame;
                _command = new ScenarioCommand(scenario) {
                    Type = ScenarioCommandType.Pause,
                    FromFrame = currentFrame,
                    FromVideoFile = project.Videos.SelectedItem,
                    ToVideoFile = project.Videos.SelectedItem
                };
            }
            // With no selected scenario the command is still built, but nothing is added.
            if (scenario != null) {
                scenario.Commands.Add(_command);
            }
            Model.MainWindowModel.AddPauseScenarioFromCursorCommand = new AddPauseScenarioFromCursorCommand(Model);
        }
        protected override void UnExecuteCore()
        {
            if (Model.MainWindowModel.Project == null) return;
            
            // The pause was added to the selected scenario, so it is removed from there.
            var scenario = Model.MainWindowModel.Project.Scenarios.SelectedItem;
            if (_command != null && scenario != null)
            {
                // Removes by reference from whichever scenario is selected now, which may not be
                // the one the pause was added to.
                scenario.Commands.Remove(_command);
            }
            Model.MainWindowModel.AddPauseScenarioFromCursorCommand = new AddPauseScenarioFromCursorCommand(Model);
        }

    }
}
