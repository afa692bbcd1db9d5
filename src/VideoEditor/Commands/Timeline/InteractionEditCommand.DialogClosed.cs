/*
 * Runs when the property dialog changes visibility: on hiding it stops listening, ignores a dialog
 * without a true Result, and otherwise applies the edit, reshapes the on-time element to the
 * popup, sidebar or image, and redraws the markup.
 */
using System;
using System.Windows;
using VideoEditor;
using VideoEditor.Components.Markup.Types;
using VideoEditor.Model.ActiveObjectModel;
using VideoEditor.UI.PropertyDialogs;

/// <summary>
/// The rest of InteractionEditCommand (InteractionEditCommand.cs): what the property dialog gives
/// back when it closes.
/// </summary>
public sealed partial class InteractionEditCommand
{
    /// <summary>
    /// A confirmed dialog's object replaces the original; the content it had is kept for undo. An
    /// on-time object's element at the frame takes the new place and look.
    /// </summary>
    private void OnPropertyDialogVisibilityChanged(object sender, EventArgs args)
    {
        // Showing the dialog raises the same event, so only its hiding goes on.
        if (((PropertyDialogVisibilityChangedArgs)args).IsVisible)
        {
            return;
        }

        // The handler unsubscribes itself, so later visibility changes no longer reach it.
        EventControllerFactory.GetController(this).RemoveHandler(typeof(PropertyDialogVisibilityChangedHandler), OnPropertyDialogVisibilityChanged);

        // A dialog closed without a true Result leaves the object and the markup as they were.
        if (!Model.PropertyDialogModel.Result)
        {
            return;
        }

        // Taken before the copy below.
        _originalContent = _activeObject.Content;
        Model.PropertyDialogModel.ActiveObject.CopyTo(Model.PropertyDialogModel.OriginalObject);

        var sectionOnTime = _section as MarkupSectionOnTime;
        if (sectionOnTime != null)
        {
            var popup = _activeObject.Content as ActiveContentPopup;
            if (popup != null)
            {
                sectionOnTime.OnTimeElement.Rectangle = new Rect(popup.Position, popup.Size);
                sectionOnTime.OnTimeElement.Background = popup.Background;
                sectionOnTime.OnTimeElement.Transparency = popup.Transparency;
            }
            var sidebar = _activeObject.Content as ActiveContentSidebar;
            if (sidebar != null)
            {
                // Sidebar coordinates run from 0 to 1 across the frame: Size 0.25 on the Right
                // gives Rect(0.75, 0, 0.25, 1), a full-height strip at the right edge; any other
                // location keeps the old rectangle but still takes the background and
                // transparency.
                switch (sidebar.Location)
                {
                    case ActiveContentSidebarLocation.Left:
                        sectionOnTime.OnTimeElement.Rectangle = new Rect(0.0, 0.0, sidebar.Size, 1.0);
                        break;
                    case ActiveContentSidebarLocation.Top:
                        sectionOnTime.OnTimeElement.Rectangle = new Rect(0.0, 0.0, 1.0, sidebar.Size);
                        break;
                    case ActiveContentSidebarLocation.Right:
                        sectionOnTime.OnTimeElement.Rectangle = new Rect(1.0 - sidebar.Size, 0.0, sidebar.Size, 1.0);
                        break;
                    case ActiveContentSidebarLocation.Bottom:
                        sectionOnTime.OnTimeElement.Rectangle = new Rect(0.0, 1.0 - sidebar.Size, 1.0, sidebar.Size);
                        break;
                }
                sectionOnTime.OnTimeElement.Background = sidebar.Background;
                sectionOnTime.OnTimeElement.Transparency = sidebar.Transparency;
            }
            var image = _activeObject.Content as ActiveContentImage;
            if (image != null)
            {
                // An image sets only the rectangle; background and transparency stay as they were.
                sectionOnTime.OnTimeElement.Rectangle = new Rect(image.Position, image.Size);
            }
        }

        // The content property is set for the object's ID before the markup is redrawn.
        Model.MarkupControlViewModel.SetActiveObjectContentProperty(_activeObject.ID, true);
        Model.MarkupControlViewModel.UpdateMarkup();
    }
}
