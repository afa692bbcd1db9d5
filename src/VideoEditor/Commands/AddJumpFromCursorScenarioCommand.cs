/*
 * Adds a jump to the selected scenario that starts at the selected video's current frame, as an
 * undoable action recorded in the main window's action manager. The scenario command is built once
 * and reused, so redo adds back the same instance that undo removed.
 */
using System;
using System.Collections.Generic;
using GuiLabs.Undo;
using VideoEditor.Model;
using VideoEditor.Model.ScenarioModel;
using VideoEditor.Components.MarkupTimeline;

namespace VideoEditor.Commands
{
    public sealed class AddJumpFromCursorScenarioCommand : ScenarioBaseCommand
    {
        private ScenarioCommand _command;
        
        public AddJumpFromCursorScenarioCommand(MarkupTimelineModel model)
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

            if (_command == null)
            {
                int currentFrame = project.Videos.SelectedItem.CurrentVideoFrame;
                // The jump target lies 3% of the video's length ahead: with 1000 frames and the
                // cursor at 500, ToFrame is 500 + 30 = 530; at 990 it would be 1020 and is clamped
                // to 1000 below.
                _command = new ScenarioCommand(scenario)
                {
                    Type = ScenarioCommandType.Jump,
                    FromFrame = currentFrame,
                    ToFrame = currentFrame + (int)(project.Videos.SelectedItem.DurationFrames*0.03),
                    FromVideoFile = project.Videos.SelectedItem,
                    ToVideoFile = project.Videos.SelectedItem
                };
                if (_command.ToFrame > project.Videos.SelectedItem.DurationFrames)
                    _command.ToFrame = project.Videos.SelectedItem.DurationFrames;
            }

            // With no scenario selected, the command is built but added nowhere.
            if (scenario != null)
                scenario.Commands.Add(_command);
            // A fresh instance replaces the bound command so the next use starts with no saved
            // scenario command, while this one stays in the undo history.
            Model.MainWindowModel.AddJumpFromCursorScenarioCommand = new AddJumpFromCursorScenarioCommand(Model);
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
            Model.MainWindowModel.AddJumpFromCursorScenarioCommand = new AddJumpFromCursorScenarioCommand(Model);
        }
    }
}
