/*
 * Deletes an active object from the project as an undoable action. The first execution takes its
 * target from the command parameter or else the timeline selection, remembers the target's list
 * position and puts a fresh command instance into the model for the next delete; redo reuses
 * these. Execute and undo each send a notification through the shared event hub, adjust ZIndex
 * values to close or reopen the gap, and move the selection to a nearby object.
 */
using System.Collections.Specialized;
using System.Linq;
using VideoEditor;
using VideoEditor.Model;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor
{
    public sealed class DeleteActiveObjectCommand2 : ModelCommandBase<MainWindowModel>
    { 
        public DeleteActiveObjectCommand2(MainWindowModel model)
            : base(model)
        {
            _eventController = EventControllerFactory.GetController(this);
        }

        #region Private Fields

        /// <summary>
        /// Position of the deleted object in the project list, where undo puts it back; -1 until
        /// the first execution.
        /// </summary>
        private int _activeObjectIndex = -1;
        private ActiveObject _activeObject;
        private readonly EventHub _eventController;

        #endregion // Private Fields

        #region Public Methods

        public override bool CanExecute(object parameter)
        {
            // Disabled when there is no project, the project or object is locked, there is nothing
            // to delete, or auto and manual tracking are both on.
            var activeObject = parameter as ActiveObject ?? Model.MarkupTimelineModel.SelectedActiveObject;

            if (Model.Project == null || Model.Project.IsLocked
                || activeObject == null || activeObject.IsLocked 
                || (Model.MarkupControlViewModel != null && Model.MarkupControlViewModel.IsAutoTracking && Model.MarkupControlViewModel.IsManualTracking))
            {
                return false;
            }

            return true;
        }

        public override void Execute(object parameter)
        {
            Model.PauseVideo();

            base.Execute(parameter);

            // Puts this instance into the action manager's history so undo can restore the object.
            Model.ActionManager.RecordAction(this);
        }

        #endregion // Public Methods

        #region Protected Methods

        protected override void ExecuteCore()
        {
            // Target and index are captured once, so redo deletes the same object even if the
            // selection has changed.
            if (!IsInitialized)
            {
                _activeObject = LastParameter as ActiveObject ??
                               Model.MarkupTimelineModel.SelectedActiveObject;

                _activeObjectIndex = Model.Project.ActiveObjects.IndexOf(_activeObject);

                // Later deletes go to a new instance, while this one stays bound to its own object
                // for undo and redo.
                Model.Commands.DeleteActiveObjectCommand = new DeleteActiveObjectCommand2(Model);

                IsInitialized = true;
            }

            Model.Project.ActiveObjects.Remove(_activeObject);
            _eventController.RaiseEvent(typeof(ActiveObjectsCollectionChangedHandler), this, new ActiveObjectChangedEventArgs { ActiveObject = _activeObject, Action = NotifyCollectionChangedAction.Remove });

            #region Reinit all indicies after remove

            const int normalizeAfterIndex = 1;

            // Objects above the deleted one each drop by one, so ZIndex values 0,1,2,3 become
            // 0,1,2 after the object with ZIndex 1 is deleted.
            foreach (ActiveObject activeObject in Model.Project.ActiveObjects.Where(a => a.ZIndex > _activeObject.ZIndex))
            {
                activeObject.ZIndex -= normalizeAfterIndex;
            }
            
            #endregion // Reinit all indicies after remove
            

            var toBeSelectedObjects = Model.Project.ActiveObjects;

            int count = toBeSelectedObjects.Count;

            // If the deleted object was last, its old index is now past the end, so the new last
            // object is selected: deleting index 3 of 4 selects index 2.
            if (count > 0 && _activeObjectIndex>=count)
            {
                Model.MarkupTimelineModel.SelectedActiveObject = toBeSelectedObjects[count - 1];
                return;
            }

            // Otherwise the object that moved into the vacated slot is selected, or nothing when
            // the list is empty.
            Model.MarkupTimelineModel.SelectedActiveObject = count > 0 ? toBeSelectedObjects[_activeObjectIndex] : null;
        }

        protected override void UnExecuteCore()
        {
            // There is nothing to restore if execute never ran.
            if (!IsInitialized)
            {
                return;
            }

            var list = Model.Project.ActiveObjects;

            list.Insert(_activeObjectIndex, _activeObject);
            _eventController.RaiseEvent(typeof(ActiveObjectsCollectionChangedHandler), this, new ActiveObjectChangedEventArgs { ActiveObject = _activeObject, Action = NotifyCollectionChangedAction.Add });

            Model.MarkupTimelineModel.SelectedActiveObject = list[_activeObjectIndex];
            
            var count = list.Count;

            // The restored object's ZIndex becomes one more than that of the object now after it,
            // or 0 if it is last, and every ZIndex at or above that value rises by one. Example:
            // ZIndex [3,2,1,0] with index 1 deleted leaves [2,1,0]; on undo zIndex is 1+1=2, the
            // first entry goes to 3, and the later assignment sets the restored object back to 2,
            // giving [3,2,1,0].
            int zIndex = _activeObjectIndex < count - 1 ? list[_activeObjectIndex + 1].ZIndex + 1 : 0;

            foreach (var activeObject in list.Where(a => a.ZIndex >= zIndex))
            {
                activeObject.ZIndex += 1;
            }

            _activeObject.ZIndex = zIndex;
        }
        #endregion // Protected Methods
    }
}
