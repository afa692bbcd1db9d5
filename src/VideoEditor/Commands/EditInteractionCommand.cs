/*
 * Lets the user edit an active object tied to a markup item through a non-modal property dialog,
 * and makes that edit undoable. Execute pauses the video, records this command in the undo history
 * and gives the main model a fresh command for the next edit. ExecuteCore resolves the object and
 * shows the dialog; WindowClosed runs later, when the dialog closes. On acceptance it saves the
 * object's old content and element, copies the dialog's object onto the real one and refreshes the
 * on-time element. UnExecuteCore puts the saved values back. _item and _activeObject are set in
 * ExecuteCore and read by both later steps, so those steps rely on ExecuteCore having run first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GuiLabs.Undo;
using VideoEditor.Components.Markup.Components.ViewModel;
using VideoEditor.Components.Markup.Types;
using VideoEditor.Model;
using VideoEditor.Model.ActiveObjectModel;
using VideoEditor.UI.PropertyDialogs;

namespace VideoEditor.Commands
{
    public class EditInteractionCommand : AddObjectCommand
    {
        /// <summary>
        /// Set in ExecuteCore from the item and kept so WindowClosed and UnExecuteCore work on the
        /// same object.
        /// </summary>
        private ActiveObject _activeObject;
        private MarkupItem _item;
        /// <summary>
        /// What the object and its on-time element were before the dialog's object was copied
        /// onto it, for undo.
        /// </summary>
        private ActiveContent _originalContent;
        /// <summary>
        /// Saved together with _originalContent, because the copy from the dialog can change the
        /// object's type as well as its content.
        /// </summary>
        private ActiveObjectType _originalContentType;
        /// <summary>
        /// Null when the item is not on-time, so undo then leaves the markup section alone.
        /// </summary>
        private OnTimeElement _originalElement;
        /// <summary>
        /// True only after an accepted dialog has been applied. The command is recorded while the
        /// dialog is still open, so a cancelled edit must make undo do nothing.
        /// </summary>
        private bool _isApplied;

        public EditInteractionCommand(MainWindowModel model)
            : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            Model.PauseVideo();
            base.Execute(parameter);
            // Recorded before the user has accepted or cancelled, because Show does not wait for
            // the dialog to close.
            Model.ActionManager.RecordAction(this);
            // This instance stays in the undo history; the markup control gets a fresh one.
            Model.EditInteractionCommand = new EditInteractionCommand(Model);
        }

        protected override void ExecuteCore()
        {
            // The command parameter must be a MarkupItem; any other value fails this cast.
            _item = (MarkupItem) CommandParameter;

            if (_item.ActiveObject == null)
            {
                // Only hotspot objects with the item's ID are matched, and the first match is
                // cached on the item so later edits skip the lookup.
                _item.ActiveObject =
                    Model.Project.ActiveObjects.Where(a => a.ID == _item.ID).OfType<ActiveObjectHotSpot>().
                        FirstOrDefault();
            }

            _activeObject = _item.ActiveObject;

            // When no object matches, no dialog opens and _isApplied stays false, so undo has no
            // effect.
            if (_activeObject == null)
                return;

            // Before the dialog opens, the element's current rectangle is copied into image and
            // popup content so the dialog starts from where the element now sits. Sidebar
            // placement comes from Location and Size (see UpdateSidebar), so there is nothing to
            // copy, and links fall through.
            if (_item.IsOnTime)
            {
                var markup = (MarkupSectionOnTime) _item.MarkupSection;
                OnTimeElement element = markup.OnTimeElement;

                switch (_activeObject.ContentType)
                {
                    case ActiveObjectType.Sidebar:
                        break;
                    case ActiveObjectType.Image:
                        var image = (ActiveContentImage) _activeObject.Content;
                        image.Position = element.Rectangle.Location;
                        image.Size = element.Rectangle.Size;
                        break;
                    case ActiveObjectType.Popup:
                        var popup = (ActiveContentPopup) _activeObject.Content;
                        popup.Position = element.Rectangle.Location;
                        popup.Size = element.Rectangle.Size;
                        break;
                }
            }
            ShowPropertyWindow();
        }

        private void ShowPropertyWindow()
        {
            // Only one property dialog at a time. A second request while one is visible does
            // nothing, and this command's WindowClosed is never attached.
            if (Model.PropertyDialogModel.IsDialogVisible)
                return;

            switch (_activeObject.ContentType)
            {
                case ActiveObjectType.Popup:
                    Model.PropertyDialogModel.Dialog = new PopupPropertyWindow();
                    break;
                case ActiveObjectType.Sidebar:
                    Model.PropertyDialogModel.Dialog = new SidebarPropertyWindow();
                    break;
                case ActiveObjectType.Image:
                    Model.PropertyDialogModel.Dialog = new ImagePropertyWindow();
                    break;
                case ActiveObjectType.Link:
                    Model.PropertyDialogModel.Dialog = new LinkPropertyWindow();
                    break;
                // Other content types get no dialog, so WindowClosed never runs and the command
                // stays unapplied.
                default:
                    return;
            }

            // WindowClosed copies the edited object back onto this reference.
            Model.PropertyDialogModel.OriginalObject = _activeObject;
            Model.PropertyDialogModel.Dialog.Owner = Model.MainWindow;
            Model.PropertyDialogModel.Dialog.ShowInTaskbar = false;
            // Closing the dialog is the only path that applies an edit.
            Model.PropertyDialogModel.Dialog.Closed += WindowClosed;
            Model.PropertyDialogModel.Dialog.DataContext = Model.PropertyDialogModel;
            Model.PropertyDialogModel.Dialog.Show();
        }

        private void WindowClosed(object s, EventArgs e)
        {
            // Detached first so this dialog instance cannot call the handler again, and
            // DataContext is cleared to release the dialog model.
            Model.PropertyDialogModel.Dialog.Closed -= WindowClosed;
            Model.PropertyDialogModel.Dialog.DataContext = null;

            // If Result is false the edit was cancelled; nothing is saved or applied.
            if (!Model.PropertyDialogModel.Result)
                return;

            switch (Model.PropertyDialogModel.ActiveObject.ContentType)
            {
                case ActiveObjectType.Link:
                    var content = (ActiveContentLink) Model.PropertyDialogModel.ActiveObject.Content;
                    if (content.LinkValue.ToLower().StartsWith("http"))
                    {
                        content.LinkType = ActiveContentLinkType.Url;
                    }
                    break;
            }

            // Captured before CopyTo so undo has the pre-edit values.
            _originalContent = _activeObject.Content;
            _originalContentType = _activeObject.ContentType;
            // The element is cloned because UpdateImage, UpdatePopup and UpdateSidebar change it
            // in place; the clone keeps the old rectangle, background and other values.
            _originalElement = _item.IsOnTime ? (OnTimeElement)((MarkupSectionOnTime)_item.MarkupSection).OnTimeElement.Clone() : null;
            _isApplied = true;

            Model.PropertyDialogModel.ActiveObject.CopyTo(Model.PropertyDialogModel.OriginalObject);

            // After the copy, the on-time element is rebuilt from the new content. Links have no
            // on-time element to update.
            if (_item.IsOnTime)
            {
                switch (_activeObject.ContentType)
                {
                    case ActiveObjectType.Image:
                        UpdateImage(_item);
                        break;
                    case ActiveObjectType.Popup:
                        UpdatePopup(_item, Model.PropertyDialogModel.RenderedImage);
                        break;
                    case ActiveObjectType.Sidebar:
                        UpdateSidebar(_item, Model.PropertyDialogModel.RenderedImage);
                        break;
                }
            }
        }

        /// <summary>
        /// Gives the object, and an on-time object's element, back what they had before the edit.
        /// </summary>
        protected override void UnExecuteCore()
        {
            // Nothing was changed when the dialog was cancelled.
            if (!_isApplied)
                return;
            _isApplied = false;
            _activeObject.ContentType = _originalContentType;
            _activeObject.Content = _originalContent;
            // Only on-time items saved an element, so only they get their section's element
            // swapped back.
            if (_originalElement != null)
                ((MarkupSectionOnTime)_item.MarkupSection).OnTimeElement = _originalElement;
            // Refreshes the markup view so the restored values show.
            Model.MarkupControlViewModel.UpdateMarkup();
        }

        /// <summary>
        /// Loads a new bitmap only when the element shows an Image and a URL is set; an empty URL
        /// keeps the current picture. The rectangle is always reset from Position and Size.
        /// </summary>
        private void UpdateImage(MarkupItem item)
        {
            var imageContent = (ActiveContentImage) item.ActiveObject.Content;
            var sec = (MarkupSectionOnTime) item.MarkupSection;
            OnTimeElement element = sec.OnTimeElement;

            var img = element.Content as Image;

            if (img != null && !String.IsNullOrEmpty(imageContent.Url))
            {
                img.Source = new BitmapImage(new Uri(imageContent.Url));
            }

            element.Rectangle = new Rect(imageContent.Position, imageContent.Size);
        }

        /// <summary>
        /// contentSource is the dialog model's rendered image of the popup, shown in the element's
        /// Image when there is one.
        /// </summary>
        private void UpdatePopup(MarkupItem item, ImageSource contentSource)
        {
            var content = (ActiveContentPopup) item.ActiveObject.Content;
            var sec = (MarkupSectionOnTime) item.MarkupSection;
            OnTimeElement element = sec.OnTimeElement;

            var img = element.Content as Image;

            if (img != null)
            {
                img.Source = contentSource;
            }

            element.Rectangle = new Rect(content.Position, content.Size);
            element.Background = content.Background;
            element.Transparency = content.Transparency;
        }

        private void UpdateSidebar(MarkupItem item, ImageSource contentSource)
        {
            var content = (ActiveContentSidebar) item.ActiveObject.Content;
            var sec = (MarkupSectionOnTime) item.MarkupSection;
            OnTimeElement element = sec.OnTimeElement;

            var img = element.Content as Image;

            if (img != null)
            {
                img.Source = contentSource;
            }

            // Treats the frame as running from 0 to 1, so the sidebar spans the full side along
            // its edge. Example: Right with Size 0.25 gives Rect(0.75, 0, 0.25, 1). A location
            // outside these four cases leaves the old rectangle.
            switch (content.Location)
            {
                case ActiveContentSidebarLocation.Left:
                    element.Rectangle = new Rect(0, 0, content.Size, 1);
                    break;
                case ActiveContentSidebarLocation.Top:
                    element.Rectangle = new Rect(0, 0, 1, content.Size);
                    break;
                case ActiveContentSidebarLocation.Right:
                    element.Rectangle = new Rect(1 - content.Size, 0, content.Size, 1);
                    break;
                case ActiveContentSidebarLocation.Bottom:
                    element.Rectangle = new Rect(0, 1 - content.Size, 1, content.Size);
                    break;
            }
            element.Background = content.Background;
            element.Transparency = content.Transparency;
            // The z-order comes from the object itself, not from the sidebar content.
            element.ZIndex = item.ActiveObject.ZIndex;
        }
    }
}
