using VideoEditor.Components.MarkupTimeline;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Commands.Timeline
{
    /// <summary>
    /// Opens the property dialog of the object given, or else of the selected one, as a
    /// double-click on it does (InteractionEditCommand, one per edit as it stays in the undo
    /// history).
    /// </summary>
    public sealed class EditObjectCommand : ModelCommandBase<MarkupTimelineModel>
    {
        public EditObjectCommand(MarkupTimelineModel model)
            : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            base.Execute(parameter);
            new InteractionEditCommand(Model.MainWindowModel).Execute(parameter as ActiveObject ?? Model.SelectedActiveObject);
        }

        public override bool CanExecute(object parameter)
        {
            return Model.IsEnabled && Model.Project != null && !Model.Project.IsLocked &&
                   new InteractionEditCommand(Model.MainWindowModel).CanExecute(parameter as ActiveObject ?? Model.SelectedActiveObject);
        }
    }
}
