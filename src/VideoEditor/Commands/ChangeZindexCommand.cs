/*
 * Undoable swap of two project objects' drawing order. ProcessMarkup checks that both objects
 * belong to the project's ActiveObjects list, remembers their list positions, swaps their ZIndex
 * values and records itself with the action manager. ExecuteCore moves the selected object to the
 * target's position, and UnExecuteCore moves it back; both renumber every ZIndex to match list
 * order and then refresh the markup view. TimelineModel must be set before ProcessMarkup is
 * called.
 */
using GuiLabs.Undo;
using VideoEditor.Common;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Commands
{
    /// <summary>
    ///     Changes z index of projects objects
    /// </summary>
    public sealed class ChangeZindexCommand : ActionCommand
    {
        private bool _isExecuted;
        private int _newIndex;
        private int _oldIndex;

        /// <summary>
        ///     Sets timeline model
        /// </summary>
        public VideoEditor.Components.MarkupTimeline.MarkupTimelineModel TimelineModel { get; set; }

        /// <summary>
        ///     Records an action to affect all objects, when selected changes z order
        /// </summary>
        /// <param name="selected">Selected object</param>
        /// <param name="target">Object that was selected before an action</param>
        public void ProcessMarkup(ActiveObject selected, ActiveObject target)
        {
            ItemsList<ActiveObject> objectsModels = TimelineModel.MainWindowModel.Project.ActiveObjects;
            // Null or foreign objects leave the command unrecorded, so nothing changes and no undo
            // step is added.
            if (selected == null || !objectsModels.Contains(selected) || target == null || !objectsModels.Contains(target))
            {
                return;
            }
            _oldIndex = TimelineModel.MainWindowModel.Project.ActiveObjects.IndexOf(selected);
            _newIndex = TimelineModel.MainWindowModel.Project.ActiveObjects.IndexOf(target);
            int i = selected.ZIndex;
            selected.ZIndex = target.ZIndex;
            target.ZIndex = i;
            TimelineModel.MainWindowModel.ActionManager.RecordAction(this);
        }

        #region CommandBase Members

        /// <summary>
        ///     Performs an action
        /// </summary>
        protected override void ExecuteCore()
        {
            if (!_isExecuted)
            {
                _isExecuted = true;
            }
            ItemsList<ActiveObject> objectsModels = TimelineModel.MainWindowModel.Project.ActiveObjects;
            objectsModels.Move(_oldIndex, _newIndex);
            int objectsCount = objectsModels.Count;
            // Z indexes are rewritten from list order, so after the move each object's ZIndex
            // equals its position, 0 to Count-1, whatever values the swap in ProcessMarkup left.
            for (int index = 0; index < objectsCount; index++)
            {
                objectsModels[index].ZIndex = index;
            }
            TimelineModel.MainWindowModel.MarkupControlViewModel.UpdateMarkup();
        }

        /// <summary>
        ///     Recovers object when an action was undone
        /// </summary>
        protected override void UnExecuteCore()
        {
            // Undo does nothing until ExecuteCore has run once.
            if (!_isExecuted)
            {
                return;
            }

            ItemsList<ActiveObject> objectsModels = TimelineModel.MainWindowModel.Project.ActiveObjects;
            // Reverses the move with the two positions exchanged, then renumbers the same way.
            objectsModels.Move(_newIndex, _oldIndex);
            int objectsCount = objectsModels.Count;
            for (int index = 0; index < objectsCount; index++)
            {
                objectsModels[index].ZIndex = index;
            }
            TimelineModel.MainWindowModel.MarkupControlViewModel.UpdateMarkup();
        }

        #endregion
    }
}
