/*
 * Asks the markup timeline model to raise its rename event, and is enabled only while an active
 * object is selected and that object is not locked.
 */
using GuiLabs.Undo;
using VideoEditor.Components.MarkupTimeline;

namespace VideoEditor.Commands.Timeline
{
	public sealed class RenameActiveObjectCommand : ModelCommandBase<MarkupTimelineModel>
	{
		public RenameActiveObjectCommand(MarkupTimelineModel model) : base(model)
		{
		}

		public override void Execute(object parameter)
		{
			Model.RaiseRenameEvent();
		}

		public override bool CanExecute(object parameter)
		{
			return (Model.SelectedActiveObject != null && !Model.SelectedActiveObject.IsLocked);
		}
	}
}
