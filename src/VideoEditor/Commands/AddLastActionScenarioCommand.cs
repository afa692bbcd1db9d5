/*
 * Adds a go-to-last-action step to the selected scenario at the frame held in the timeline model's
 * ClickFrame, as an undoable action. Unlike the jump, it sets no ToFrame, and it keeps the
 * selected video as both source and target.
 */
using System;
using System.Collections.Generic;
using GuiLabs.Undo;
using VideoEditor.Model;
using VideoEditor.Model.ScenarioModel;
using VideoEditor.Components.MarkupTimeline;

namespace VideoEditor.Commands
{
    public sealed class AddLastActionScenarioCommand : ScenarioBaseCommand
    {
        private ScenarioCommand _command;

        public AddLastActionScenarioCommand(MarkupTimelineModel model)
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
            ProjectModel project = Model.MainWindowModel.Project;

            if (project == null || project.Videos.SelectedItem == null)
                return;

            Scenario scenario = project.Scenarios.SelectedItem;

            // Built only on the first run; redo re-adds this same instance, keeping the frame
            // captured then even if ClickFrame has since moved.
            if (_command == null)
            {
                int currentFrame = Model.ClickFrame;
                _command = new ScenarioCommand(scenario)
                {
                    Type = ScenarioCommandType.GotoLastAction,
                    FromFrame = currentFrame, 
                    FromVideoFile = project.Videos.SelectedItem,
                    ToVideoFile = project.Videos.SelectedItem
                };
            }

            if (scenario != null)
                scenario.Commands.Add(_command);
            // Replacing the bound command gives the next click its own command, while this one
            // stays in the undo history.
            Model.MainWindowModel.AddLastActionScenarioCommand = new AddLastActionScenarioCommand(Model);
        }

        protected override void UnExecuteCore()
        {
            if (Model.MainWindowModel.Project == null)
                return;
            Scenario scenario = Model.MainWindowModel.Project.Scenarios.SelectedItem;

            if (_command != null && scenario != null)
            {
                scenario.Commands.Remove(_command);
            }
            Model.MainWindowModel.AddLastActionScenarioCommand = new AddLastActionScenarioCommand(Model);
        }
    }
}
