/*
 * Adds a GotoLastAction scenario command, starting at the selected video's current frame, as one
 * undoable step. Execute runs the base Execute and then records this instance with the main
 * window's ActionManager. ExecuteCore builds the ScenarioCommand only once and keeps it in
 * _command. Because of that, undo and redo remove and re-add the same object. After each do or
 * undo, the main window model gets a fresh instance, so the next click records its own action
 * instead of reusing this one.
 */
using GuiLabs.Undo;
using VideoEditor.Components.MarkupTimeline;
using VideoEditor.Model;
using VideoEditor.Model.ScenarioModel;

namespace VideoEditor.Commands
{
    public sealed class AddLastActionScenarioFromCursorCommand : ScenarioBaseCommand
    {
        /// <summary>
        /// Built on the first ExecuteCore and reused after that, so the from-frame captured then
        /// does not change on redo.
        /// </summary>
        private ScenarioCommand _command;

        public AddLastActionScenarioFromCursorCommand(MarkupTimelineModel model) : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            base.Execute(parameter);
            Model.MainWindowModel.ActionManager.RecordAction(this);
        }

        protected override void ExecuteCore()
        {
            ProjectModel project = Model.MainWindowModel.Project;
            if (project == null || project.Videos.SelectedItem == null)
            {
                return;
            }

            Scenario scenario = project.Scenarios.SelectedItem;
            if (_command == null)
            {
                int currFrame = project.Videos.SelectedItem.CurrentVideoFrame;
                _command = new ScenarioCommand(scenario)
                    {
                        Type = ScenarioCommandType.GotoLastAction,                        
                        FromFrame = currFrame,
                        FromVideoFile =  project.Videos.SelectedItem,
                        ToVideoFile = project.Videos.SelectedItem
                    };
            }
            // With no selected scenario the command object is still built, but it is added
            // nowhere.
            if (scenario != null)
            {
                scenario.Commands.Add(_command);
            }
            // Swapped for a new instance because this one now sits in the undo history.
            Model.MainWindowModel.AddLastActionScenarioFromCursorCommand = new AddLastActionScenarioFromCursorCommand(Model);
        }

        protected override void UnExecuteCore()
        {
            // The model comes from CommandParameter and must be a MarkupTimelineModel, or the cast
            // throws. The replacement instance below is still built from Model.
            var model = (MarkupTimelineModel)CommandParameter;
            if (model.MainWindowModel.Project == null)
            {
                return;
            }

            Scenario scenario = model.MainWindowModel.Project.Scenarios.SelectedItem;
            if (_command != null && scenario != null)
            {
                scenario.Commands.Remove(_command);
            }
            model.MainWindowModel.AddLastActionScenarioFromCursorCommand = new AddLastActionScenarioFromCursorCommand(Model);
        }
    }
}
