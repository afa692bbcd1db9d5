/*
 * On its first run, builds a new active object from the one the copy command holds. The new object
 * gets an ID from the project, the project's ZIndex and its own copy of the markup. It is then
 * inserted into the project's list, announced on the event hub and selected. The instance keeps
 * that object, so undo removes it and redo inserts the same object again. On that first run it
 * also puts a fresh paste command on the model and records itself with the action manager.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using VideoEditor.Components.Markup.Types;
using VideoEditor.Components.MarkupTimeline;
using VideoEditor.Components.MediaPlayer;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Commands.Timeline
{
    /// <summary>
    /// Pastes the object CopyActiveObjectCommand copied as a new object of the project, with its
    /// own ID and markup, in front of the others. Undoable; replaced after its first run.
    /// </summary>
    public sealed class PasteActiveObjectCommand : ModelCommandBase<MarkupTimelineModel>
    {
        /// <summary>
        /// Hub through which the command halts playback and tells listeners that the object list
        /// changed.
        /// </summary>
        private readonly EventHub _eventController;
        /// <summary>
        /// The pasted object, built once on the first run and reused by every later undo and redo
        /// of this instance.
        /// </summary>
        private ActiveObject _activeObject;

        public PasteActiveObjectCommand(MarkupTimelineModel model)
            : base(model)
        {
            _eventController = EventControllerFactory.GetController(this);
        }

        private ActiveObject CopiedActiveObject
        {
            get { return Model.Commands.CopyActiveObjectCommand.CopiedActiveObject; }
        }

        public override void Execute(object parameter)
        {
            // Playback is halted through the hub before the project's list is changed.
            _eventController.RaiseEvent(typeof(StopVideoPlayingHandler), this, EventArgs.Empty);
            base.Execute(parameter);
            // Recorded so the action manager can undo and redo this instance, which holds the
            // pasted object.
            Model.ActionManager.RecordAction(this);
        }

        /// <summary>
        /// Something is copied, and the clipboard still holds the copy's mark.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            // Pasting needs an enabled model, an open and unlocked project, and an object held by
            // the copy command.
            if (!Model.IsEnabled || Model.Project == null || Model.Project.IsLocked || CopiedActiveObject == null)
            {
                return false;
            }
            // Reading the clipboard can throw while another process holds it open; that case
            // counts as nothing to paste.
            try
            {
                return Clipboard.ContainsData(ReservedStatics.blo("~\\KVIZp]UZ\\K"));
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected override void ExecuteCore()
        {
            // Only the first run builds the object; a redo after an undo skips this block and
            // inserts the object kept from before.
            if (!IsInitialized)
            {
                ActiveObject copied = CopiedActiveObject;
                int id = Model.Project.ActiveObjectId;
                // The copy keeps the copied object's kind: on-time stays on-time, and any other
                // kind becomes a hot spot.
                _activeObject = copied.Kind == ActiveObjectKind.OnTime ? (ActiveObject)new ActiveObjectOnTime(id) : new ActiveObjectHotSpot(id);
                copied.CopyTo(_activeObject);
                _activeObject.ZIndex = Model.Project.ZIndex;
                // Assigned after CopyTo, so whatever markup CopyTo may have set is replaced by a
                // copy tied to the new object.
                _activeObject.Markup = CopyMarkup(copied.Markup, _activeObject);

                // Later pastes must build another object, so the model gets a fresh command, while
                // this one stays in the history with its object.
                Model.Commands.PasteActiveObjectCommand = new PasteActiveObjectCommand(Model);
                IsInitialized = true;
            }

            // Listeners hear of the insertion through the hub before the object becomes the
            // model's selected one.
            Model.Project.ActiveObjects.Insert(0, _activeObject);
            _eventController.RaiseEvent(typeof(ActiveObjectsCollectionChangedHandler), this, new ActiveObjectChangedEventArgs { ActiveObject = _activeObject, Action = NotifyCollectionChangedAction.Add });
            Model.SelectedActiveObject = _activeObject;
        }

        protected override void UnExecuteCore()
        {
            // A command that never ran inserted nothing, so there is nothing to take away.
            if (!IsInitialized)
            {
                return;
            }

            Model.Project.ActiveObjects.Remove(_activeObject);
            _eventController.RaiseEvent(typeof(ActiveObjectsCollectionChangedHandler), this, new ActiveObjectChangedEventArgs { ActiveObject = _activeObject, Action = NotifyCollectionChangedAction.Remove });
        }

        /// <summary>
        /// A copy of the markup for the new object: the sections' outlines and on-time elements are
        /// copied too (section copies share them), then all take the new object's ID.
        /// </summary>
        private static TimelineContainer CopyMarkup(TimelineContainer markup, ActiveObject activeObject)
        {
            // The clone's sections still point at the copied object's maps and on-time elements,
            // and the loop below replaces both.
            var container = (TimelineContainer)markup.Clone();
            foreach (MarkupSection section in container.Timeline.Sections)
            {
                var hotSpot = section as MarkupSectionHotSpot;
                if (hotSpot != null && hotSpot.MarkupMap != null)
                {
                    // The element list is read before SetMarkupMap puts the new map on the
                    // section; each element is then cloned and tied to that map, so the copied
                    // object's elements stay untouched.
                    var elements = hotSpot.MarkupElements;
                    var map = new MarkupMap();
                    hotSpot.SetMarkupMap(map);
                    foreach (MarkupElement element in elements)
                    {
                        var copy = (MarkupElement)element.Clone();
                        copy.MarkupMap = map;
                        hotSpot.AddMarkupElement(copy);
                    }
                }
                var onTime = section as MarkupSectionOnTime;
                if (onTime != null && onTime.OnTimeElement != null)
                {
                    // Cloned and pointed at the new object, so the on-time element is no longer
                    // shared with the copied object.
                    onTime.OnTimeElement = (OnTimeElement)onTime.OnTimeElement.Clone();
                    onTime.OnTimeElement.ActiveObject = activeObject;
                }
            }
            // The container takes the new object and its ID, so it no longer answers for the
            // copied one.
            container.ActiveObject = activeObject;
            container.ID = activeObject.ID;
            return container;
        }
    }
}
