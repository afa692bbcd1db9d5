/*
 * Pauses the video, then opens the property dialog that matches an active object's content type,
 * and records the command with the action manager for undo. For on-time objects, it first copies
 * the on-time element's rectangle into image or popup content. That element comes from the
 * timeline section covering the current frame. A visibility-change handler is registered through
 * the event controller before the dialog is shown. Undo puts back stored content with its matching
 * content type and refreshes the markup view. CanExecute rejects null or locked objects, a missing
 * markup view model, and on-time objects whose frame check reports they cannot be read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GuiLabs.Undo;
using VideoEditor;
using VideoEditor.Components.Markup.Components.ViewModel;
using VideoEditor.Components.Markup.Types;
using VideoEditor.Model.ActiveObjectModel;
using VideoEditor.UI;
using VideoEditor.UI.PropertyDialogs;
using VideoEditor.UI.Service;

#region Markup

/// <summary>
/// Open property dialog for active object dubble-click handler
/// </summary>
public sealed partial class InteractionEditCommand : ModelCommandBase<MainWindowModel>
{
    /// <summary>
    /// Taken from the last command parameter in ExecuteCore; UnExecuteCore later restores content
    /// on this same object.
    /// </summary>
    private ActiveObject _activeObject;
    /// <summary>
    /// Content restored on undo; while it is null, UnExecuteCore returns without changing anything.
    /// </summary>
    private ActiveContent _originalContent;
    /// <summary>
    /// Section of the object's timeline that contains the current video frame, found in
    /// ExecuteCore.
    /// </summary>
    private MarkupSection _section;

    public InteractionEditCommand(MainWindowModel model)
        : base(model)
    {
    }

    public override void Execute(object parameter)
    {
        // Pausing first keeps the current frame fixed while the section and its geometry are read.
        Model.PauseVideo();

        base.Execute(parameter);

        // Recorded after base.Execute, so the action manager receives the command once ExecuteCore
        // has run.
        Model.ActionManager.RecordAction(this);
    }

    protected override void ExecuteCore()
    {
        _activeObject = (ActiveObject)this.LastParameter;
        if (_activeObject == null)
            return;

        if (_activeObject.Kind == ActiveObjectKind.OnTime)
        {
            int currentFrame = this.Model.Project.Videos.SelectedItem.CurrentVideoFrame;
            // SingleOrDefault gives null when no section holds the frame and throws if several do;
            // with sections over frames 0–99 and 100–199, frame 120 selects the second.
            _section = (from s in this._activeObject.Markup.Timeline.Sections where (s.ContainsFrame(currentFrame)) select s).SingleOrDefault();

            var sectionOnTime = _section as MarkupSectionOnTime;
            // A missing section, or one that is not on-time, ends the command without showing a
            // dialog.
            if (sectionOnTime == null)
                return;

            var onTimeElement = sectionOnTime.OnTimeElement;

            // Only image and popup content take the element's position and size; other content
            // types keep their own geometry.
            switch (_activeObject.ContentType)
            {
                case ActiveObjectType.Image:
                    var imageContent = (ActiveContentImage) _activeObject.Content;
                    imageContent.PositionX = onTimeElement.Rectangle.Location.X;
                    imageContent.PositionY = onTimeElement.Rectangle.Location.Y;
                    imageContent.Width = onTimeElement.Rectangle.Size.Width;
                    imageContent.Height = onTimeElement.Rectangle.Size.Height;
                    break;
                case ActiveObjectType.Popup:
                    var popupContent = (ActiveContentPopup) _activeObject.Content;
                    popupContent.PositionX = onTimeElement.Rectangle.Location.X;
                    popupContent.PositionY = onTimeElement.Rectangle.Location.Y;
                    popupContent.Width = onTimeElement.Rectangle.Size.Width;
                    popupContent.Height = onTimeElement.Rectangle.Size.Height;
                    break;
            }
        }

        // When a dialog is already visible nothing new opens, although the geometry copy above has
        // still been applied.
        if (Model.PropertyDialogModel.IsDialogVisible)
            return;

        switch (_activeObject.ContentType)
        {
            case ActiveObjectType.Popup:
                Model.PropertyDialogModel.SetDialog(new PropertyDialogPopup());
                break;
            case ActiveObjectType.Sidebar:
                Model.PropertyDialogModel.SetDialog(new SidebarPropertyWindow());
                break;
            case ActiveObjectType.Image:
                Model.PropertyDialogModel.SetDialog(new ImagePropertyWindow());
                break;
            case ActiveObjectType.Link:
                Model.PropertyDialogModel.SetDialog(new LinkPropertyWindow());
                break;
            // Content types without a dialog return before any handler is registered or dialog
            // shown.
            default:
                return;
        }

        var messagingHelper = EventControllerFactory.GetController(this);
        // Registered before ShowDialog so visibility changes after showing reach this command.
        messagingHelper.AddHandler(typeof(PropertyDialogVisibilityChangedHandler), OnPropertyDialogVisibilityChanged);

        // The target object is set before ShowDialog, so the dialog already has it when shown.
        Model.PropertyDialogModel.OriginalObject = _activeObject;
        Model.PropertyDialogModel.ShowDialog();
    }

    protected override void UnExecuteCore()
    {
        if (_originalContent == null)
        {
            return;
        }

        // The content type follows the stored content's runtime type, keeping type and content
        // consistent; any other content type leaves ContentType unchanged.
        if (_originalContent is ActiveContentImage)
        {
            _activeObject.ContentType = ActiveObjectType.Image;
        }
        else if (_originalContent is ActiveContentPopup)
        {
            _activeObject.ContentType = ActiveObjectType.Popup;
        }
        else if (_originalContent is ActiveContentSidebar)
        {
            _activeObject.ContentType = ActiveObjectType.Sidebar;
        }
        else if (_originalContent is ActiveContentLink)
        {
            _activeObject.ContentType = ActiveObjectType.Link;
        }
        
        _activeObject.Content = _originalContent;

        // After restoring, the view model is updated for this object's ID and the markup is
        // redrawn.
        Model.MarkupControlViewModel.SetActiveObjectContentProperty(_activeObject.ID, true);
        Model.MarkupControlViewModel.UpdateMarkup();
    }

    public override bool CanExecute(object parameter)
    {
        var activeObject = parameter as ActiveObject;
        if (activeObject == null)
            return false;

        // Cannot modify locked objects
        if (activeObject.IsLocked || (Model.MarkupControlViewModel == null))
        {
            return false;
        }

        if (activeObject.Kind == ActiveObjectKind.OnTime)
        {
            var eventController = EventControllerFactory.GetController(this);
            var result = new CheckFrameEventArgs();
            result.ActiveObject = activeObject;
            // Handlers answer through CanRead on the shared args object, which is read once
            // RaiseEvent returns.
            eventController.RaiseEvent(typeof(CheckFrameForActiveObjectHandler), this, result);

            if (result.CanRead == false)
                return false;
        }

        return true;
    }
}

#endregion
