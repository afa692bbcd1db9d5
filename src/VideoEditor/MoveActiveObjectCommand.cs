/*
 * Reorders the project's active objects as an undoable action. Execute moves the item at
 * _indexFrom to _indexTo; undo moves it back and scrolls the timeline to it. Both directions raise
 * a Move notification through the event hub and then renumber every ZIndex, so the first list
 * entry is on top.
 */
using System.Collections.Specialized;

using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor
{
    public sealed class MoveActiveObjectCommand : ModelCommandBase<VideoEditor.Components.MarkupTimeline.MarkupTimelineModel> 
    {
        private readonly EventHub _eventController;

        public MoveActiveObjectCommand(VideoEditor.Components.MarkupTimeline.MarkupTimelineModel model) : base(model)
        {
            _eventController = EventControllerFactory.GetController(this);
        }

        #region Private Fields

        /// <summary>
        /// Target and source positions in the active object list; both must be valid indexes when
        /// the command runs.
        /// </summary>
        private int _indexTo;
        private int _indexFrom;

        #endregion // Private Fields

        #region Protected Methods

        protected override void ExecuteCore() 
        {
            if (!IsInitialized)
            {
                IsInitialized = true;
            }

            var list = Model.Project.ActiveObjects;
            var activeObject = list[_indexFrom];

            // The insert index counts positions after the removal, so moving from 0 to 2 in
            // [A,B,C,D] gives [B,C,A,D].
            list.Remove(activeObject);
            list.Insert(_indexTo, activeObject);

            _eventController.RaiseEvent(typeof(ActiveObjectsCollectionChangedHandler), this, new ActiveObjectChangedEventArgs { ActiveObject = list[_indexTo], Action = NotifyCollectionChangedAction.Move });

            // ZIndex runs from Count-1 at index 0 down to 0 at the end; with four items that is
            // 3,2,1,0.
            for (var i = 0; i <= list.Count - 1; i++)
            {
                list[i].ZIndex = list.Count - 1 - i;
            }
        }

        protected override void UnExecuteCore()
        {
            // Undo does nothing before any execute.
            if (!IsInitialized)
            {
                return;
            }

            var list = Model.Project.ActiveObjects;

            // After execute the moved object sits at _indexTo, so it is taken from there and put
            // back at _indexFrom.
            var markupObj = list[_indexTo];
            list.Remove(markupObj);

            list.Insert(_indexFrom, markupObj);
            _eventController.RaiseEvent(typeof(ActiveObjectsCollectionChangedHandler), this, new ActiveObjectChangedEventArgs { ActiveObject = list[_indexFrom], Action = NotifyCollectionChangedAction.Move });

            for (var i = 0; i <= list.Count - 1; i++)
            {
                list[i].ZIndex = list.Count - 1 - i;
            }

            Model.ScrollToIndex(_indexFrom);
        }
        #endregion // Protected Methods
    }
}
