/*
 * Copies the timeline's active object. Execute first raises a stop-playback event through the
 * event hub. It then clones either the object passed as the parameter or the model's selected
 * object, and keeps the clone in CopiedActiveObject. Only the clone's ID is put on the system
 * clipboard. CanExecute picks the object the same way and refuses when the model is disabled,
 * there is no project, or the project or object is locked.
 */
using System;
using System.Windows;
using VideoEditor.Components.Markup.Types;
using VideoEditor.Components.MarkupTimeline;
using VideoEditor.Components.MarkupTimelineObject;
using VideoEditor.Components.MediaPlayer;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Commands.Timeline
{
    public sealed class CopyActiveObjectCommand : ModelCommandBase<MarkupTimelineModel>
    {
        /// <summary>
        /// Hub obtained for this command instance; used only to ask the player to stop before
        /// copying.
        /// </summary>
        private readonly EventHub _eventController;

        public CopyActiveObjectCommand(MarkupTimelineModel model)
            : base(model)
        {
            CopiedActiveObject = null;
            _eventController = EventControllerFactory.GetController(this);
        }

        public ActiveObject CopiedActiveObject
        {
            get;
            private set;
        }

        public override void Execute(object parameter)
        {
            _eventController.RaiseEvent(typeof(StopVideoPlayingHandler), this, EventArgs.Empty);
            base.Execute(parameter);
            // An ActiveObject parameter wins; any other parameter, including null, falls back to
            // the current selection.
            var activeObject = parameter as ActiveObject ?? Model.SelectedActiveObject;
            CopiedActiveObject = (ActiveObject) activeObject.Clone();
            // Markup is cloned on its own after the object's Clone, and that clone replaces the
            // copy's Markup.
            CopiedActiveObject.Markup = (TimelineContainer) activeObject.Markup.Clone();
            try
            {
                Clipboard.Clear();
                // Any exception from the clipboard calls is ignored, so CopiedActiveObject stays
                // set even when the clipboard write fails.
                Clipboard.SetData(ReservedStatics.blo("~\\KVIZp]UZ\\K"), CopiedActiveObject.ID);
            }
            catch (Exception)
            {
            }
        }

        public override bool CanExecute(object parameter)
        {
            var activeObject = parameter as ActiveObject ?? Model.SelectedActiveObject;
            // Disabled, project-less, locked project, no object or a locked object each block
            // copying.
            if (!Model.IsEnabled || Model.Project == null || Model.Project.IsLocked ||
                activeObject == null || activeObject.IsLocked)
            {
                return false;
            }
            return true;
        }
    }
}
