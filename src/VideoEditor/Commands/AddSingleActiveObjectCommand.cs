/*
 * Creates one hotspot active object for a markup item, adds it to the project and records the
 * command with the action manager. The first run builds the object and links it both ways with the
 * item's timeline container. Later runs only re-add that same instance, and undo removes it.
 */
using System;
using System.Windows;
using GuiLabs.Undo;
using VideoEditor.Components.Markup.Components.ViewModel;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Commands
{
    /// <summary>
    /// Add single active object on video
    /// </summary>
    public sealed class AddSingleActiveObjectCommand : EditorCommand<MainWindowModel>
    {
        /// <summary>
        /// Built on the first execution and kept, so re-adding and removing always use the same
        /// instance.
        /// </summary>
        private ActiveObjectHotSpot _activeObject;

        public AddSingleActiveObjectCommand(MainWindowModel model)
            : base(model)
        {
        }

        /// <summary>
        /// Pauses playback, runs the base execution with the parameter, then hands this command to
        /// the action manager.
        /// </summary>
        public override void Execute (object parameter)
        {
            // No try/catch on purpose - this generates popup with the error
            Model.PauseVideo();
            base.Execute (parameter);
            Model.ActionManager.RecordAction(this);
        }

        protected override void ExecuteCore ()
        {
            // Only the first call builds and links the object; later calls skip straight to
            // re-adding it.
            if (!IsExecuted)
            {
                _activeObject = new ActiveObjectHotSpot(Model.Project.ActiveObjectId)
                                    {
                                        ZIndex = Model.Project.ZIndex,
                                        IsBlocked = Model.MarkupTimelineModel.LockAllObjects
                                    };
                // The parameter must be a MarkupItem; any other type throws an
                // InvalidCastException.
                var markupItem = (MarkupItem)CommandParameter;
                markupItem.ActiveObject = _activeObject;
                markupItem.ID = _activeObject.ID;
                markupItem.MarkupSection.MarkupTimeline.TimelineContainer.ActiveObject = _activeObject;

                // For example, ID 7 gives the title "HotSpot 7".
                _activeObject.Title = String.Format("HotSpot {0}", _activeObject.ID);

                _activeObject.Markup = markupItem.MarkupSection.MarkupTimeline.TimelineContainer;
                _activeObject.Markup.ID = _activeObject.ID;

                // Swaps in a fresh command so the next add builds a new object instead of
                // re-adding this one.
                Model.AddSingleActiveObjectCommand = new AddSingleActiveObjectCommand(Model);
                IsExecuted = true;
            }
            Model.Project.ActiveObjects.Add(_activeObject);
            Model.Project.ActiveObjects.SelectedItem = _activeObject;
        }

        protected override void UnExecuteCore()
        {
            // There is nothing to remove if the object was never built.
            if (!IsExecuted || _activeObject == null)
                return;

            Model.Project.ActiveObjects.Remove(_activeObject);
        }
    }
}
