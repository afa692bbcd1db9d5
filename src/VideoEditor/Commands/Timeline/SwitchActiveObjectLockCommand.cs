/*
 * Toggles the lock flag of the model's selected active object and announces the new state through
 * the event controller as an ActiveObjectLockChangedHandler event. Execution is allowed only while
 * the model is enabled and its project is not locked; with nothing selected, Execute returns after
 * the base call without raising anything.
 */
namespace VideoEditor.Commands.Timeline
{
    using VideoEditor.Components;
    using VideoEditor.Components.MarkupTimeline;

    public sealed class SwitchActiveObjectLockCommand : ModelCommandBase<MarkupTimelineModel>
    {
        #region Constructors (1)

        public SwitchActiveObjectLockCommand(MarkupTimelineModel model) : base(model) { }

        #endregion Constructors

        #region Methods (2)

        // Public Methods (2) 

        public override void Execute(object parameter)
        {
            base.Execute(parameter);
            if (Model.SelectedActiveObject == null)
                return;
            Model.SelectedActiveObject.IsLocked = !Model.SelectedActiveObject.IsLocked;
            EventControllerFactory.GetController(this).RaiseEvent(typeof(ActiveObjectLockChangedHandler), this,
                new ActiveObjectLockArgs { ActiveObject = Model.SelectedActiveObject, IsLocked = Model.SelectedActiveObject.IsLocked });
        }

        public override bool CanExecute(object parameter)
        {
            return Model.IsEnabled && !Model.Project.IsLocked;
        }

        #endregion Methods
    }
}
