/*
 * Adds a new popup, sidebar or image active object to the project as an undoable step. The first
 * run builds the object with a default size and title and opens a non-modal property dialog.
 * Nothing reaches the project until that dialog closes with a positive result: WindowClosed then
 * copies the edits back, adds the object, remembers its index and builds a markup section at the
 * current video frame. A later run reinserts the same object at that index, and undo removes it.
 * Creating, reinserting or removing an object also puts a fresh command into
 * Model.AddActiveObjectCommand, so the next add starts clean.
 */
using System;
using System.Windows;
using System.Windows.Media;
using GuiLabs.Undo;
using VideoEditor.Components.Markup;
using VideoEditor.Components.Markup.Types;
using VideoEditor.Model.ActiveObjectModel;
using VideoEditor.Model;
using VideoEditor.UI.PropertyDialogs;
using Image = System.Windows.Controls.Image;

namespace VideoEditor.Commands
{
    public sealed class AddActiveObjectCommand : EditorCommand<MainWindowModel>
    {
        /// <summary>
        /// Create a new command that can do this.
        /// </summary>
        public AddActiveObjectCommand(MainWindowModel model)
            : base(model)
        {
            // RunOnce marks the first run, which builds the object and shows the dialog. An index
            // of -1 means the object has not been added yet, so a later run before a successful
            // dialog does nothing.
            RunOnce = true;
            ActiveObjectIndex = -1;
        }

        private ActiveObject _activeObject;

        public ActiveObject ActiveObject
        {
            get { return _activeObject; }
        }

        public int ActiveObjectIndex { get; set; }

        public bool RunOnce { get; set; }

        /// <summary>
        /// Executes the command: shows the dialog if this is the first time and executes it, stores it and adds it to the actions list to be undone.
        /// </summary>
        public override void Execute(object parameter)
        {
            Model.PauseVideo();
            base.Execute(parameter);
            // This same instance is recorded for undo; once RunOnce is false, any further
            // ExecuteCore call takes the reinsert branch instead of building another object.
            Model.ActionManager.RecordAction(this);
        }

        /// <summary>
        /// Executes the command: instantiate active object and assign it its default properties, shows the dialog if it's the first 'redo'.
        /// </summary>
        protected override void ExecuteCore()
        {
            if (RunOnce)
            {
                // The ID and Z-index come from the project at creation time; the lock flag follows
                // the timeline's lock-all setting.
                _activeObject = new ActiveObjectOnTime(Model.Project.ActiveObjectId)
                                {
                                    ContentType = Model.AddActiveObjectType,
                                    ZIndex = Model.Project.ZIndex,
                                    IsBlocked = Model.MarkupTimelineModel.LockAllObjects
                                };
                // Content is cast to the class that matches ContentType, so setting ContentType
                // must have produced content of that class. Sizes use the 0..1 layout that
                // WindowClosed turns into rectangles, so 0.3 is 30% of an edge; a sidebar has a
                // single size, its thickness.
                switch (Model.AddActiveObjectType)
                {
                    case ActiveObjectType.Image:
                        var imageContent =
                            (ActiveContentImage)
                            _activeObject.Content;
                        imageContent.Size = new Size(0.3, 0.3);
                        _activeObject.Title = string.Format("Image {0}", _activeObject.ID);
                        break;
                    case ActiveObjectType.Popup:
                        var popupContent =
                            (ActiveContentPopup)
                            _activeObject.Content;
                        popupContent.Size = new Size(0.3, 0.3);
                        _activeObject.Title = string.Format("Popup {0}", _activeObject.ID);
                        popupContent.Background = Colors.LightGray;
                        break;
                    case ActiveObjectType.Sidebar:
                        var sidebarContent =
                            (ActiveContentSidebar)
                            _activeObject.Content;
                        sidebarContent.Size = 0.3;
                        _activeObject.Title = string.Format("Sidebar {0}", _activeObject.ID);
                        sidebarContent.Background = Colors.LightGray;
                        break;
                    default:
                        break;
                }
                // A name the user typed replaces the type-based title, for example "Popup 7"; the
                // default name keeps that title.
                if (Model.OnTimeObjectName != Model.DefaultObjectName)
                {
                    _activeObject.Title = Model.OnTimeObjectName;
                }
                // A fresh command replaces this one in the model, so the next add builds a new
                // object while this instance stays in the undo history.
                Model.AddActiveObjectCommand = new AddActiveObjectCommand(Model);
                // This is cleared before the dialog opens, so running this instance again never
                // rebuilds the object or reopens the dialog.
                RunOnce = false;
                if (Model.AddOnTimeObject != null)
                {
                    Model.AddOnTimeObject.Close();
                }
                // The dialog is non-modal, so ExecuteCore returns before the user decides; the
                // object is added later in WindowClosed.
                ShowPropertyWindow();
            }
            else
            {
                // Nothing was added if the dialog was cancelled, or never closed with OK (it was
                // not shown, or is still open), so the index is still -1.
                if (_activeObject == null || ActiveObjectIndex < 0)
                    return;
                // Reinserts the object at the index saved in WindowClosed; the markup built at
                // close is still attached to the object and is not rebuilt here.
                Model.Project.ActiveObjects.Insert(ActiveObjectIndex, _activeObject);
                Model.AddActiveObjectCommand = new AddActiveObjectCommand(Model);
                Model.Project.ActiveObjects.SelectedItem = _activeObject;
            }

        }

        public void ShowPropertyWindow()
        {
            // If a dialog is already visible, this returns without subscribing WindowClosed, so
            // the object is never added and ActiveObjectIndex stays -1; an unknown content type
            // below has the same result.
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
                default:
                    return;
            }
            // On OK, WindowClosed copies the dialog model's ActiveObject onto this OriginalObject.
            Model.PropertyDialogModel.OriginalObject = _activeObject;
            Model.PropertyDialogModel.Dialog.Owner = Model.MainWindow;
            Model.PropertyDialogModel.Dialog.ShowInTaskbar = false;
            Model.PropertyDialogModel.Dialog.Closed += WindowClosed;
            Model.PropertyDialogModel.Dialog.DataContext = Model.PropertyDialogModel;
            Model.PropertyDialogModel.Dialog.Show();
        }

        private void WindowClosed(object sender, EventArgs e)
        {
            Model.PropertyDialogModel.Dialog.Closed -= WindowClosed;
            Model.PropertyDialogModel.Dialog.DataContext = null;
            // On cancel nothing is added; the object stays out of the project (and out of redo).
            if (!Model.PropertyDialogModel.Result)
            {
                _activeObject = null;
                return;
            }
            // The edits are copied onto the object built in ExecuteCore, so the instance that undo
            // and redo later handle is the one that gets added.
            Model.PropertyDialogModel.ActiveObject.CopyTo(Model.PropertyDialogModel.OriginalObject);
            Model.Project.ActiveObjects.Add(_activeObject);
            Model.Project.ActiveObjects.SelectedItem = _activeObject;
            // Saved for redo, which inserts at this index.
            ActiveObjectIndex = Model.Project.ActiveObjects.IndexOf(_activeObject);
            var timeline = new MarkupTimeline
                           {
                               ID = _activeObject.ID,
                           };
            // A timeline is added only when none exists for this ID, and the lookup is repeated so
            // the container is read after any addition.
            var timelineContainer = Model.MarkupControlViewModel.GetTimelineContainer(_activeObject.ID);
            if (timelineContainer == null)
            {
                Model.MarkupControlViewModel.AddMarkupTimeline(timeline);
            }
            timelineContainer = Model.MarkupControlViewModel.GetTimelineContainer(_activeObject.ID);
            timelineContainer.ActiveObject = _activeObject;
            _activeObject.Markup = Model.MarkupControlViewModel.GetTimelineContainer(_activeObject.ID);
            // The section starts at the selected video's current frame and lasts one frame; its
            // first content is the image the dialog rendered on closing.
            var sectionOnTime = new MarkupSectionOnTime
                                {
                                    ID = _activeObject.ID,
                                    StartingFrame = Model.Project.Videos.SelectedItem.CurrentVideoFrame,
                                    Duration = 1,
                                    OnTimeElement = new OnTimeElement
                                                    {
                                                        ActiveObject = _activeObject,
                                                        Content = new Image { Source = Model.PropertyDialogModel.RenderedImage }
                                                    },
                                    MarkupTimeline = timeline
                                };
            switch (_activeObject.ContentType)
            {
                case ActiveObjectType.Popup:
                    var popupContent = (ActiveContentPopup)_activeObject.Content;
                    sectionOnTime.OnTimeElement.Rectangle = new Rect(popupContent.Position, popupContent.Size);
                    sectionOnTime.OnTimeElement.Background = popupContent.Background;
                    sectionOnTime.OnTimeElement.Transparency = popupContent.Transparency;
                    break;
                case ActiveObjectType.Sidebar:
                    var sidebarContent = (ActiveContentSidebar)_activeObject.Content;
                    // Sidebar rectangles span the full edge, with Size as the thickness. Right
                    // with Size 0.3 gives x 0.7, width 0.3 and height 1; Bottom gives y 0.7 and
                    // height 0.3. Any other location leaves the rectangle unset.
                    switch (sidebarContent.Location)
                    {
                        case ActiveContentSidebarLocation.Left:
                            sectionOnTime.OnTimeElement.Rectangle = new Rect(0, 0, sidebarContent.Size, 1);
                            break;
                        case ActiveContentSidebarLocation.Top:
                            sectionOnTime.OnTimeElement.Rectangle = new Rect(0, 0, 1, sidebarContent.Size);
                            break;
                        case ActiveContentSidebarLocation.Right:
                            sectionOnTime.OnTimeElement.Rectangle = new Rect(1 - sidebarContent.Size, 0, sidebarContent.Size, 1);
                            break;
                        case ActiveContentSidebarLocation.Bottom:
                            sectionOnTime.OnTimeElement.Rectangle = new Rect(0, 1 - sidebarContent.Size, 1, sidebarContent.Size);
                            break;
                    }
                    sectionOnTime.OnTimeElement.Background = sidebarContent.Background;
                    sectionOnTime.OnTimeElement.Transparency = sidebarContent.Transparency;
                    break;
                case ActiveObjectType.Image:
                    var imageContent = (ActiveContentImage)_activeObject.Content;
                    sectionOnTime.OnTimeElement.Rectangle = new Rect(imageContent.Position, imageContent.Size);
                    // With an image URL, the element shows the bitmap loaded from that URL instead
                    // of the rendered dialog image; an empty URL keeps the rendered image.
                    if (!string.IsNullOrEmpty(imageContent.Url))
                    {
                        sectionOnTime.OnTimeElement.Content = new Image() { Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(imageContent.Url)) };
                    }
                    break;
                default:
                    break;
            }
            _activeObject.Markup.Timeline.Sections.Add(sectionOnTime);
            // The object was added before it had markup, so its timeline row is built now.
            Model.MarkupTimelineModel.Update();
            Model.MainWindow.Activate();
            Model.ShowRegServComment = false;
            Model.MarkupControlViewModel.UpdateMarkup();
        }

        /// <summary>
        /// Undoes the execution of this command.
        /// </summary>
        protected override void UnExecuteCore()
        {
            if (_activeObject == null)
                return;
            // Only the object leaves ActiveObjects; the markup timeline and the section built at
            // close are not removed here.
            Model.Project.ActiveObjects.Remove(_activeObject);
            Model.AddActiveObjectCommand = new AddActiveObjectCommand(Model);
        }
    }
}
