using VideoEditor.Components.MarkupTimeline;

namespace VideoEditor.Commands
{
    /// <summary>
    /// Base of the undoable commands that add or remove scenario commands of the project's selected
    /// scenario, from the markup timeline.
    /// </summary>
    public abstract class ScenarioBaseCommand : EditorCommand<MarkupTimelineModel>
    {
        protected ScenarioBaseCommand(MarkupTimelineModel model)
            : base(model)
        {
        }

        /// <summary>
        /// The scenario commands work on the selected video, so none runs without one.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return Model.Project != null && Model.Project.Videos.SelectedItem != null;
        }
    }
}
