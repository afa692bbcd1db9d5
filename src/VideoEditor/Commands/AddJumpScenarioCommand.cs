/*
 * Adds a jump to the selected scenario as an undoable action, starting at the timeline's click
 * frame and spanning 3% of the selected video's length, capped at its duration. The jump object is
 * built once, then added on each execute and removed on undo. After each change a new instance
 * replaces the main window model's command property, while this instance stays in the undo
 * history.
 */
using GuiLabs.Undo;
using VideoEditor.Components.MarkupTimeline;
using VideoEditor.Model;
using VideoEditor.Model.ScenarioModel;

namespace VideoEditor.Commands
{
    public sealed class AddJumpScenarioCommand : ScenarioBaseCommand
    {
        public AddJumpScenarioCommand(MarkupTimelineModel model)
            : base(model)
        {
        }

        /// <summary>
        /// Created on the first ExecuteCore call and kept, so a redo adds back the same object that
        /// undo removed.
        /// </summary>
        private ScenarioCommand _command;

        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            Model.MainWindowModel.ActionManager.RecordAction(this);
        }

        protected override void ExecuteCore()
        {
            ProjectModel project = Model.MainWindowModel.Project;
            // Without a project or a selected video there is no length to measure the jump
            // against, so nothing is added.
            if (project == null || project.Videos.SelectedItem == null)
            {
                return;
            }

            Scenario scenario = project.Scenarios.SelectedItem;

            if (_command == null)
            {
                int fromFrame = Model.ClickFrame;
                // For a 1000-frame video, a click at frame 900 gives ToFrame 900 + 30 = 930, while
                // a click at 990 gives 1020, which is clipped to 1000 below.
                _command = new ScenarioCommand(scenario)
                {
                    Type = ScenarioCommandType.Jump,
                    FromFrame = fromFrame,
                    ToFrame = fromFrame + (int)(project.Videos.SelectedItem.DurationFrames * 0.03), //3%
                    FromVideoFile = project.Videos.SelectedItem,
                    ToVideoFile = project.Videos.SelectedItem,
                };

                if (_command.ToFrame > project.Videos.SelectedItem.DurationFrames)
                {
                    _command.ToFrame = project.Videos.SelectedItem.DurationFrames;
                }
            }

            // A null scenario still gets a jump built and kept; it just isn't added anywhere.
            if (scenario != null)
            {
                scenario.Commands.Add(_command);
            }

            //the only way to tell that command data changed
            Model.MainWindowModel.AddJumpScenarioCommand = new AddJumpScenarioCommand(Model);
        }

        protected override void UnExecuteCore()
        {
            if (Model.MainWindowModel.Project == null)
            {
                return;
            }

            Scenario scenario = Model.MainWindowModel.Project.Scenarios.SelectedItem;

            // Removes from whichever scenario is selected now, which may differ from the one the
            // jump was added to.
            if (_command != null && scenario != null)
            {
                scenario.Commands.Remove(_command);
            }

            //the only way to tell that command data changed
            Model.MainWindowModel.AddJumpScenarioCommand = new AddJumpScenarioCommand(Model);
        }
    }
}
