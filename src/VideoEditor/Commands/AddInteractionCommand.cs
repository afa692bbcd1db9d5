/*
 * Adds an interaction to a hotspot on the markup timeline as an undoable step. Execute pauses the
 * video, runs the base command, records this instance in the action manager and puts a fresh
 * command in its place for the next use. ExecuteCore finds the hotspot for the interaction
 * window's markup item and opens a non-modal property dialog for it. The hotspot itself only
 * changes later, in WindowClosed, when the dialog reports success, and UnExecuteCore puts back the
 * content saved there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GuiLabs.Undo;
using VideoEditor.Common;
using VideoEditor.Components.Markup.Components.ViewModel;
using VideoEditor.Model;
using VideoEditor.Model.ActiveObjectModel;
using VideoEditor.UI.PropertyDialogs;

namespace VideoEditor.Commands
{
    public class AddInteractionCommand : AddObjectCommand
    {
        private ActiveObject _activeObject;
        private MarkupItem _item;
        /// <summary>
        /// What the hotspot had before the dialog's object was copied onto it, for undo.
        /// </summary>
        private ActiveContent _originalContent;
        private ActiveObjectType _originalContentType;
        private bool _originalHasActiveObject;
        private bool _isApplied;

        public AddInteractionCommand(MainWindowModel model)
            : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            Model.PauseVideo();
            base.Execute(parameter);

            Model.ActionManager.RecordAction(this);
            // This instance stays in the undo history; the window gets a fresh one.
            Model.AddInteractionCommand = new AddInteractionCommand(Model);
        }

        protected override void ExecuteCore()
        {
            _item = Model.AddInteractionWindow.MarkupItem;

            Model.AddInteractionWindow.Close();
            // An item without an object is matched to the project's hotspot whose ID equals its
            // markup section's ID; if none matches, the object stays null and the command ends
            // below.
            if (_item.ActiveObject == null)
                _item.ActiveObject = Model.Project.ActiveObjects.Where(a => a.ID == Model.AddInteractionWindow.MarkupItem.MarkupSection.ID).OfType<ActiveObjectHotSpot>().FirstOrDefault();
            _activeObject = _item.ActiveObject;

            
            if (_activeObject == null)
                return;

            ShowPropertyWindow();
        }

        public void ShowPropertyWindow()
        {
            if (Model.PropertyDialogModel.IsDialogVisible)
                return;
            // The dialog edits PropertyDialogModel.ActiveObject; OriginalObject only receives
            // those edits through CopyTo in WindowClosed, so cancelling leaves the hotspot as it
            // was.
            Model.PropertyDialogModel.OriginalObject = _activeObject;
            ActiveObject activeObject = Model.PropertyDialogModel.ActiveObject;

            activeObject.ContentType = Model.AddInteractionType;

            // Each cast below requires Content to already be of the class that matches the chosen
            // type. Any other type returns before a dialog is shown, so WindowClosed never runs
            // and undo does nothing.
            switch (activeObject.ContentType)
            {
                case ActiveObjectType.Popup:
                    Model.PropertyDialogModel.Dialog = new PopupPropertyWindow();
                    ActiveContentPopup popup = (ActiveContentPopup)activeObject.Content;
                    // New popups and images start at 0.3 by 0.3, and sidebars at 0.3, as
                    // fractions of the frame.
                    popup.Size = new System.Windows.Size(0.3, 0.3);
                    break;
                case ActiveObjectType.Sidebar:
                    Model.PropertyDialogModel.Dialog = new SidebarPropertyWindow();
                    ActiveContentSidebar sidebar = (ActiveContentSidebar)activeObject.Content;
                    sidebar.Size = 0.3;
                    break;
                case ActiveObjectType.Image:
                    Model.PropertyDialogModel.Dialog = new ImagePropertyWindow();
                    ActiveContentImage image = (ActiveContentImage)activeObject.Content;
                    image.Size = new System.Windows.Size(0.3, 0.3);
                    break;
                case ActiveObjectType.Link:
                    Model.PropertyDialogModel.Dialog = new LinkPropertyWindow();
                    break;
                default:
                    return;
            }


            // Owner keeps the dialog above the main window; Show is non-modal, so control returns
            // at once and the rest of the work waits for the Closed event.
            Model.PropertyDialogModel.Dialog.Owner = Model.MainWindow;
            Model.PropertyDialogModel.Dialog.ShowInTaskbar = false;
            Model.PropertyDialogModel.Dialog.Closed += WindowClosed;
            Model.PropertyDialogModel.Dialog.DataContext = Model.PropertyDialogModel;
            Model.PropertyDialogModel.Dialog.Show();
        }

        private void WindowClosed(object sender, EventArgs e)
        {
            // Unhooking first keeps a later close of the same dialog from running this again, and
            // clearing DataContext detaches the dialog from the shared dialog model.
            Model.PropertyDialogModel.Dialog.Closed -= WindowClosed;
            Model.PropertyDialogModel.Dialog.DataContext = null;

            if (!Model.PropertyDialogModel.Result)
                return;

            // The snapshot must be taken before CopyTo below overwrites the hotspot, or undo would
            // restore the new values.
            _originalContent = _activeObject.Content;
            _originalContentType = _activeObject.ContentType;
            _originalHasActiveObject = _item.HasActiveObject;
            _isApplied = true;
            _item.HasActiveObject = true;

            switch (Model.PropertyDialogModel.ActiveObject.ContentType)
            {
                case ActiveObjectType.Link:
                    ActiveContentLink link = (ActiveContentLink)Model.PropertyDialogModel.ActiveObject.Content;
                    if (link.LinkValue.ToLower().StartsWith("http"))
                    {
                        link.LinkType = ActiveContentLinkType.Url;
                    }
                    break;
            }    

            Model.PropertyDialogModel.ActiveObject.CopyTo(Model.PropertyDialogModel.OriginalObject);
        }

        /// <summary>
        /// Gives the hotspot back what it had before the interaction was added.
        /// </summary>
        protected override void UnExecuteCore()
        {
            // Nothing was changed when the dialog was cancelled.
            if (!_isApplied)
                return;
            _isApplied = false;
            _activeObject.ContentType = _originalContentType;
            _activeObject.Content = _originalContent;
            _item.HasActiveObject = _originalHasActiveObject;
        }
    }
}
