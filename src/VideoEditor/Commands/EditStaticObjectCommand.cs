/*
 * Edits the selected active object through a modeless property dialog and keeps the edit as an
 * undoable action. Execute pauses video, records this instance and gives the menu a fresh one.
 * ExecuteCore opens the dialog that matches the object's content type; when it closes with a
 * positive result, WindowClosed saves the prior content, copies the dialog's object onto the
 * original and restyles the selected markup item's on-time element if it has one. UnExecuteCore
 * puts back what WindowClosed saved.
 */
using System;
using System.Collections.Generic;
using VideoEditor.Components.Markup.Types;
using VideoEditor.Model.ActiveObjectModel;
using VideoEditor.UI.PropertyDialogs;

namespace VideoEditor.Commands
{
    public class EditStaticObjectCommand : EditorCommand<MainWindowModel>
    {
        public EditStaticObjectCommand(MainWindowModel model)
            : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            Model.PauseVideo();
            base.Execute(parameter);

            // The dialog is modeless, so its edit lands in WindowClosed, possibly after this
            // recording; until then UnExecuteCore sees _isApplied false and does nothing.
            Model.ActionManager.RecordAction(this);
            // This instance stays in the undo history; the menu gets a fresh one.
            Model.EditStaticObjectCommand = new EditStaticObjectCommand(Model);
        }

        /// <summary>
        /// Chosen when ExecuteCore runs; WindowClosed and UnExecuteCore act on this object even if
        /// the selection changes later.
        /// </summary>
        private ActiveObject _activeObject;
        /// <summary>
        /// What the object and its on-time element were before the dialog's object was copied
        /// onto it, for undo.
        /// </summary>
        private ActiveContent _originalContent;
        private ActiveObjectType _originalContentType;
        /// <summary>
        /// Set only when the selected markup item had an on-time section; null tells UnExecuteCore
        /// to leave markup alone.
        /// </summary>
        private MarkupSectionOnTime _section;
        private OnTimeElement _originalElement;
        /// <summary>
        /// True only between a confirmed dialog and the next undo, so undo after a cancel, or a
        /// second undo, changes nothing.
        /// </summary>
        private bool _isApplied;

        protected override void ExecuteCore()
        {
            // A redo comes through here again and reopens the dialog on the object selected now,
            // rather than replaying the earlier edit.
            _activeObject = Model.Project.ActiveObjects.SelectedItem;

            if (_activeObject == null)
            {
                return;
            }

            ShowPropertyWindow();
        }

        public void ShowPropertyWindow()
        {
            // Only one property dialog at a time; if one is visible, nothing opens and this
            // command never hears a close.
            if (Model.PropertyDialogModel.IsDialogVisible)
            {
                return;
            }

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
                // Other content types have no dialog, so the object stays as it is.
                default:
                    return;
            }

            Model.PropertyDialogModel.OriginalObject = _activeObject;

            Model.PropertyDialogModel.Dialog.Owner = Model.MainWindow;
            Model.PropertyDialogModel.Dialog.ShowInTaskbar = false;
            // The close handler performs the apply step; it detaches itself and clears the data
            // context when it runs.
            Model.PropertyDialogModel.Dialog.Closed += WindowClosed;
            Model.PropertyDialogModel.Dialog.DataContext = Model.PropertyDialogModel;
            Model.PropertyDialogModel.Dialog.Show();
        }

        private void WindowClosed(object sender, EventArgs e)
        {
            Model.PropertyDialogModel.Dialog.Closed -= WindowClosed;
            Model.PropertyDialogModel.Dialog.DataContext = null;

            if (!Model.PropertyDialogModel.Result)
            {
                return;
            }

            // Saved before CopyTo overwrites the original object; undo puts this content reference
            // and type back.
            _originalContent = _activeObject.Content;
            _originalContentType = _activeObject.ContentType;
            // Reset so that an earlier apply's section isn't restored by this apply's undo.
            _section = null;
            _isApplied = true;

            Model.PropertyDialogModel.ActiveObject.CopyTo(Model.PropertyDialogModel.OriginalObject);

            // The markup item selected when the dialog closes gets restyled, not necessarily the
            // one selected when it opened.
            MarkupSectionOnTime section =
                Model.MarkupControlViewModel.SelectedMarkupItem.MarkupSection as MarkupSectionOnTime;

            if (section == null)
            {
                return;
            }

            _section = section;
            // A clone is kept because the live element's properties are changed in place below.
            _originalElement = (OnTimeElement)section.OnTimeElement.Clone();

            // The dialog's rendered image is the default content; an Image object with a URL
            // replaces it below.
            section.OnTimeElement.Content =
                new System.Windows.Controls.Image { Source = Model.PropertyDialogModel.RenderedImage };

            switch (_activeObject.ContentType)
            {
                case ActiveObjectType.Popup:
                    var popup = (ActiveContentPopup)_activeObject.Content;
                    section.OnTimeElement.Rectangle = new System.Windows.Rect(popup.Position, popup.Size);
                    section.OnTimeElement.Background = popup.Background;
                    section.OnTimeElement.Transparency = popup.Transparency;
                    break;
                case ActiveObjectType.Sidebar:
                    var sidebar = (ActiveContentSidebar)_activeObject.Content;
                    // Rectangles use coordinates where 1.0 is the full frame: a Right sidebar of
                    // size 0.25 gets x 0.75, y 0, width 0.25, height 1.
                    switch (sidebar.Location)
                    {
                        case ActiveContentSidebarLocation.Left:
                            section.OnTimeElement.Rectangle = new System.Windows.Rect(
                                0.0, 0.0, sidebar.Size, 1.0);
                            break;
                        case ActiveContentSidebarLocation.Top:
                            section.OnTimeElement.Rectangle = new System.Windows.Rect(
                                0.0, 0.0, 1.0, sidebar.Size);
                            break;
                        case ActiveContentSidebarLocation.Right:
                            section.OnTimeElement.Rectangle = new System.Windows.Rect(
                                1.0 - sidebar.Size, 0.0, sidebar.Size, 1.0);
                            break;
                        case ActiveContentSidebarLocation.Bottom:
                            section.OnTimeElement.Rectangle = new System.Windows.Rect(
                                0.0, 1.0 - sidebar.Size, 1.0, sidebar.Size);
                            break;
                    }
                    // A Location outside the four cases leaves the rectangle unchanged; background
                    // and transparency are still set.
                    section.OnTimeElement.Background = sidebar.Background;
                    section.OnTimeElement.Transparency = sidebar.Transparency;
                    break;
                case ActiveObjectType.Image:
                    var image = (ActiveContentImage)_activeObject.Content;
                    section.OnTimeElement.Rectangle = new System.Windows.Rect(image.Position, image.Size);
                    // A non-empty Url swaps the rendered image for a bitmap loaded from it; a
                    // malformed Url makes the Uri constructor throw here.
                    if (!string.IsNullOrEmpty(image.Url))
                    {
                        section.OnTimeElement.Content = new System.Windows.Controls.Image
                        {
                            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(image.Url))
                        };
                    }
                    break;
            }

            // Focus goes back to the owner window the dialog sat over, then the markup is redrawn
            // with the new element.
            Model.MainWindow.Activate();
            Model.MarkupControlViewModel.UpdateMarkup();
        }

        /// <summary>
        /// Gives the object, and its on-time element, back what they had before the edit.
        /// </summary>
        protected override void UnExecuteCore()
        {
            // Nothing was changed when the dialog was cancelled.
            if (!_isApplied)
            {
                return;
            }
            _isApplied = false;
            // Type and content are restored together so they stay matched.
            _activeObject.ContentType = _originalContentType;
            _activeObject.Content = _originalContent;
            if (_section != null)
            {
                // The saved clone replaces the live element as a whole instead of reverting each
                // property.
                _section.OnTimeElement = _originalElement;
            }
            Model.MarkupControlViewModel.UpdateMarkup();
        }
    }
}
