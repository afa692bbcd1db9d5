/*
 * Deletes the selected active object from the project as an undoable action. Execute pauses the
 * video, runs the base execution and then records this command with the action manager.
 * ExecuteCore saves the object and its list index so UnExecuteCore can put it back at the same
 * position. After each run the model gets a new command instance, so the saved object and index
 * stay with the recorded one.
 */
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Commands
{
    public sealed class DeleteActiveObjectCommand : EditorCommand<MainWindowModel>
    {
        private ActiveObject _activeObject;
        /// <summary>
        /// -1 means nothing was deleted; UnExecuteCore then does nothing.
        /// </summary>
        private int _activeObjectIndex = -1;

        public DeleteActiveObjectCommand(MainWindowModel model) : base(model)
        {
        }

        public override bool CanExecute(object parameter)
        {
            // Deletion is refused with no project, no selection, a blocked selection, or while
            // auto tracking runs.
            if (Model.Project == null ||
                Model.Project.ActiveObjects.SelectedItem == null ||
                Model.Project.ActiveObjects.SelectedItem.IsBlocked ||
                (Model.MarkupControlViewModel != null && Model.MarkupControlViewModel.IsAutoTracking))
            {
                return false;
            }
            return true;
        }

        public override void Execute(object parameter)
        {
            Model.PauseVideo();
            base.Execute(parameter);
            Model.ActionManager.RecordAction(this);
        }

        protected override void ExecuteCore()
        {
            if (Model.Project.ActiveObjects.SelectedItem != null)
            {

                ActiveObject activeObject = Model.Project.ActiveObjects.SelectedItem;
                _activeObject = activeObject;
                // The index is read before Remove, because after removal the object has no
                // position to restore.
                _activeObjectIndex = Model.Project.ActiveObjects.IndexOf(activeObject);
                Model.Project.ActiveObjects.Remove(activeObject);
                Model.MarkupControlViewModel.DeleteActiveObject(activeObject.ID);
            }

            Model.DeleteActiveObjectCommand = new DeleteActiveObjectCommand(Model);
        }

        protected override void UnExecuteCore()
        {
            // Guards against undoing a run where no object was selected.
            if (_activeObjectIndex < 0) return;

            // Only the project list is restored here; the markup control takes the object's
            // markup back when it sees the object return to the list.
            Model.Project.ActiveObjects.Insert(_activeObjectIndex, _activeObject);
            Model.DeleteActiveObjectCommand = new DeleteActiveObjectCommand(Model);
        }
    }
}
