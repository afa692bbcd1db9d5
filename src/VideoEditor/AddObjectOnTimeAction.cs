/*
 * Adds a new on-time active object (image, popup or sidebar) to the project as an undoable action.
 * Running the command pauses the video and shows a type picker. Confirming records the action,
 * whose first execution builds the object, names it and opens the matching property dialog. When
 * that dialog closes with a positive result, the object gets a timeline section at the current
 * frame and is inserted into the project. Later re-executions and undos then reinsert or remove
 * the same object, raising collection-changed events each time.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using GuiLabs.Undo;
using VideoEditor.Components.Markup.Drawing;
using VideoEditor.Components.Markup.Types;
using VideoEditor.Model.ActiveObjectModel;
using VideoEditor.Resources;
using VideoEditor.UI.PropertyDialogs;
using VideoEditor.UI.Service;

namespace VideoEditor
{
    /// <summary>
    /// Holds the created object across undo and redo, so one instance stands for one added object.
    /// </summary>
    public sealed class AddObjectOnTimeAction : ModelCommandBase<VideoEditor.MainWindowModel>
    {
        private readonly EventHub _eventController;
        private readonly SelectObjectTypeView _selectObjectTypeView;
        private readonly SelectObjectTypeViewModel _selectObjectTypeViewModel;

        /// <summary>
        /// Stays null until the first execution builds an object, and goes back to null if the
        /// property dialog is cancelled. Both redo and undo then do nothing.
        /// </summary>
        private ActiveObject _activeObject;
        /// <summary>
        /// Records where the object sat in the project list after it was first added, so redo can
        /// put it back at the same position. It starts at -1.
        /// </summary>
        private int _insertIndex;

        /// <summary>
        /// Builds the type-picker window once per action and wires its OK and Cancel buttons to
        /// this instance. The picker is owned by the main window and kept off the taskbar. It is
        /// flagged for on-time objects only.
        /// </summary>
        public AddObjectOnTimeAction(VideoEditor.MainWindowModel model)
            : base(model)
        {
            IsInitialized = false;
            InsertIndex = -1;

            _eventController = EventControllerFactory.GetController(this);

            _selectObjectTypeView = new SelectObjectTypeView();
            _selectObjectTypeView.Owner = Application.Current.MainWindow;
            _selectObjectTypeView.ShowInTaskbar = false;
            // The view model is read from the view's DataContext, so the cast assumes the view
            // creates a SelectObjectTypeViewModel.
            _selectObjectTypeViewModel = (SelectObjectTypeViewModel)_selectObjectTypeView.DataContext;
            _selectObjectTypeViewModel.IsOnTimeObject = true;
            _selectObjectTypeViewModel.OkCommand = new RelayCommand(OnOk);
            _selectObjectTypeViewModel.CancelCommand = new RelayCommand(OnCancel);
        }

        public ActiveObject ActiveObject
        {
            get { return _activeObject; }
        }

        public int InsertIndex
        {
            get { return _insertIndex; }
            set { _insertIndex = value; }
        }

        /// <summary>
        /// Cancel only closes the picker. Nothing is recorded, so no object is created.
        /// </summary>
        private void OnCancel(object parameter)
        {
            if (_selectObjectTypeView != null)
            {
                _selectObjectTypeView.Close();
            }
        }

        /// <summary>
        /// The video is paused and any active markup tool is aborted before the modal picker
        /// appears, so the current frame stays fixed for the new section.
        /// </summary>
        public override void Execute(object parameter)
        {
            Model.PauseVideo();
            Model.MarkupControlViewModel.AbortTool();
            base.Execute(parameter);
            // The command slot gets a fresh action, so the next add starts with its own state.
            // This instance can then belong to the undo history.
            Model.Commands.AddOnTimeObjectCommand = new AddObjectOnTimeAction(Model);

            // Blocks until the picker is closed through OK, Cancel or the window itself.
            _selectObjectTypeView.ShowDialog();
        }

        private void OnOk(object parameter)
        {
            if (_selectObjectTypeView != null)
            {
                _selectObjectTypeView.Close();
            }
            // Recording hands this action to the undo manager. This leads to ExecuteCore with the
            // type chosen in the picker.
            Model.ActionManager.RecordAction(this);
        }

        /// <summary>
        /// The first run prepares the object and opens its property dialog. The object is only
        /// added once that dialog reports it hidden. Later runs (redo) reinsert the already-built
        /// object.
        /// </summary>
        protected override void ExecuteCore()
        {
            if (!IsInitialized)
            {
                // Leaves IsInitialized false when another property dialog is open or there is no
                // markup view, so a later run can still try again.
                if (Model.PropertyDialogModel.IsDialogVisible || Model.MarkupControlViewModel == null)
                {
                    return;
                }

                // The new object takes its ID and z-order from the project. Its content class
                // follows the type chosen in the picker.
                _activeObject = new ActiveObjectOnTime(Model.Project.ActiveObjectId) { ContentType = _selectObjectTypeViewModel.SelectedType, ZIndex = Model.Project.ZIndex };
                switch (_activeObject.ContentType)
                {
                    case ActiveObjectType.Image:
                        _activeObject.Content = new ActiveContentImage();
                        break;
                    case ActiveObjectType.Link:
                        _activeObject.Content = new ActiveContentLink();
                        break;
                    case ActiveObjectType.Popup:
                        _activeObject.Content = new ActiveContentPopup();
                        break;
                    case ActiveObjectType.Sidebar:
                        _activeObject.Content = new ActiveContentSidebar();
                        break;
                }

                // The content shares the object's ID.
                _activeObject.Content.ID = _activeObject.ID;

                // Sets defaults per type: 0.3 for size values and the dialog's second fill colour
                // as the popup or sidebar background. It also sets a localized base name.
                switch (_activeObject.ContentType)
                {
                    case ActiveObjectType.Image:
                        {
                            ActiveContentImage content = (ActiveContentImage)_activeObject.Content;
                            content.Width = 0.3;
                            content.Height = 0.3;

                            _activeObject.Name = LocalizedStrings.ObjectNameImage;
                            break;
                        }

                    case ActiveObjectType.Popup:
                        {
                            ActiveContentPopup content = (ActiveContentPopup)_activeObject.Content;
                            content.Width = 0.3;
                            content.Height = 0.3;
                            _activeObject.Name = LocalizedStrings.ObjectNamePopup;
                            CanvyBrushes brushes = Model.MarkupControlViewModel.Canvy.Brushes;
                            content.Background = brushes.Fill2.Color;
                            break;
                        }

                    case ActiveObjectType.Sidebar:
                        {
                            ActiveContentSidebar content = (ActiveContentSidebar)_activeObject.Content;
                            content.Size = 0.3;
                            _activeObject.Name = LocalizedStrings.ObjectNameSidebar;
                            CanvyBrushes brushes = Model.MarkupControlViewModel.Canvy.Brushes;
                            content.Background = brushes.Fill2.Color;
                            break;
                        }
                }

                // Finds names beginning with the base name and takes the largest number that
                // directly follows it. Names whose remainder does not parse as an integer are
                // skipped. With base name N and existing N2 and N5, num is 5, so 6 is formatted
                // and appended.
                List<string> existingNames = Model.Project.ActiveObjects.Where(a => a.Name.StartsWith(_activeObject.Name)).Select(a => a.Name).ToList();
                int startLength = _activeObject.Name.Length;
                int num = 0;
                if (existingNames.Count > 0)
                {
                    foreach (string existName in existingNames)
                    {
                        int tempNum;
                        if (int.TryParse(existName.Substring(startLength), out tempNum))
                        {
                            num = Math.Max(num, tempNum);
                        }
                    }
                }
                _activeObject.Name += String.Format(ReservedStatics.blo("D\u000FB"), num + 1);
                // Set before the dialog opens, so any later run of this action takes the redo
                // branch.
                IsInitialized = true;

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
                    // Types without a property dialog stop here without subscribing or showing
                    // anything.
                    default:
                        return;
                }

                // Subscribes to dialog visibility changes before showing the dialog, so the close
                // can be caught. The dialog edits a working copy, while OriginalObject points at
                // the object built here.
                _eventController.AddHandler(typeof(VideoEditor.UI.PropertyDialogs.PropertyDialogVisibilityChangedHandler), new Action<object, System.EventArgs>(OnPropertyDialogVisibilityChanged));
                Model.PropertyDialogModel.OriginalObject = _activeObject;
                Model.PropertyDialogModel.ShowDialog();
            }
            else
            {
                if (_activeObject == null)
                {
                    return;
                }

                // Only an object that was accepted in the dialog has a section. A cancelled one is
                // already null by this point.
                if (_activeObject.Markup.Timeline.Sections.Count > 0)
                {
                    // Reinserts at the index saved after the first successful add.
                    Model.Project.ActiveObjects.Insert(InsertIndex, _activeObject);
                    _eventController.RaiseEvent(typeof(VideoEditor.Model.ActiveObjectModel.ActiveObjectsCollectionChangedHandler), this, new ActiveObjectChangedEventArgs { ActiveObject = _activeObject, Action = NotifyCollectionChangedAction.Add });
                    _eventController.RaiseEvent(typeof(VideoEditor.Model.ActiveObjectModel.SelectedActiveObjectChangedHandler), this, new SelectedActiveObjectChangedArgs { Source = this, ActiveObject = _activeObject });
                }
            }
        }

        /// <summary>
        /// Completes the add once the property dialog is hidden.
        /// </summary>
        private void OnPropertyDialogVisibilityChanged(object sender, EventArgs args)
        {
            PropertyDialogVisibilityChangedArgs visibilityArgs = (PropertyDialogVisibilityChangedArgs)args;
            // Only a hide matters, since the show that this action triggered raises the same
            // event.
            if (visibilityArgs.IsVisible)
            {
                return;
            }

            // Unsubscribes so that later dialog hides do not reach this action again.
            _eventController.RemoveHandler(typeof(VideoEditor.UI.PropertyDialogs.PropertyDialogVisibilityChangedHandler), new Action<object, System.EventArgs>(OnPropertyDialogVisibilityChanged));

            // A negative result drops the object, which turns undo and redo into no-ops.
            if (!Model.PropertyDialogModel.Result)
            {
                _activeObject = null;
                return;
            }

            // Copies the edited values back onto the object that this action holds.
            Model.PropertyDialogModel.ActiveObject.CopyTo(Model.PropertyDialogModel.OriginalObject);

            TimelineContainer container = new TimelineContainer()
            {
                ActiveObject = _activeObject,
                ID = _activeObject.ID,
                IsLocked = _activeObject.IsLocked,
                Timeline = new MarkupTimeline() { ID = _activeObject.ID }
            };
            // The timeline needs a link back to its container, so the section can reach the owning
            // object.
            container.Timeline.TimelineContainer = container;

            _activeObject.Markup = container;

            // The section starts at the selected video's current frame and lasts 1 frame.
            MarkupSectionOnTime section = new MarkupSectionOnTime()
            {
                ID = _activeObject.ID,
                StartingFrame = Model.Project.Videos.SelectedItem.CurrentVideoFrame,
                Duration = 1,
                OnTimeElement = new OnTimeElement() { ActiveObject = _activeObject },
                MarkupTimeline = container.Timeline
            };

            switch (_activeObject.ContentType)
            {
                case ActiveObjectType.Popup:
                    {
                        ActiveContentPopup content = (ActiveContentPopup)_activeObject.Content;
                        // The popup rectangle uses the position and size set in the dialog.
                        section.OnTimeElement.Rectangle = new Rect(content.Position, content.Size);
                        section.OnTimeElement.Background = content.Background;
                        break;
                    }

                case ActiveObjectType.Sidebar:
                    {
                        ActiveContentSidebar content = (ActiveContentSidebar)_activeObject.Content;
                        // Sidebar rectangles span the full other dimension in a 0-to-1 range. With
                        // Size 0.3, Right gives x 0.7, width 0.3 and height 1, while Bottom gives
                        // y 0.7, width 1 and height 0.3.
                        switch (content.Location)
                        {
                            case ActiveContentSidebarLocation.Left:
                                section.OnTimeElement.Rectangle = new Rect(0.0, 0.0, content.Size, 1);
                                break;
                            case ActiveContentSidebarLocation.Top:
                                section.OnTimeElement.Rectangle = new Rect(0.0, 0.0, 1, content.Size);
                                break;
                            case ActiveContentSidebarLocation.Right:
                                section.OnTimeElement.Rectangle = new Rect(1 - content.Size, 0.0, content.Size, 1);
                                break;
                            case ActiveContentSidebarLocation.Bottom:
                                section.OnTimeElement.Rectangle = new Rect(0.0, 1 - content.Size, 1, content.Size);
                                break;
                        }
                        
                        section.OnTimeElement.Background = content.Background;
                        break;
                    }
                case ActiveObjectType.Image:
                    {
                        ActiveContentImage content = (ActiveContentImage)_activeObject.Content;

                        section.OnTimeElement.Rectangle = new Rect(content.Position, content.Size);
                        section.OnTimeElement.Content = new Image();

                        setParams(section.OnTimeElement, content);
                        break;
                    }
            }

            _activeObject.Markup.Timeline.Sections.Add(section);
            // New objects go to the front of the list, and the resulting index is stored for redo.
            Model.Project.ActiveObjects.Insert(0, _activeObject);

            _eventController.RaiseEvent(typeof(VideoEditor.Model.ActiveObjectModel.ActiveObjectsCollectionChangedHandler), this, new ActiveObjectChangedEventArgs { ActiveObject = _activeObject, Action = NotifyCollectionChangedAction.Add });
            _eventController.RaiseEvent(typeof(VideoEditor.Model.ActiveObjectModel.SelectedActiveObjectChangedHandler), this, new SelectedActiveObjectChangedArgs { Source = this, ActiveObject = _activeObject });

            InsertIndex = Model.Project.ActiveObjects.IndexOf(_activeObject);
            Model.ShowRegServComment = false;

            // Applies the new element's background to every on-time section of the timeline.
            SetBackground(section.MarkupTimeline, section.OnTimeElement);
        }

        private void SetBackground(MarkupTimeline timeline, OnTimeElement parent)
        {
            MarkupSection[] markupSectionArray = timeline.Sections.ToArray();

            foreach (MarkupSection markupSection in markupSectionArray)
            {
                MarkupSectionOnTime onTimeSection = markupSection as MarkupSectionOnTime;
                if (onTimeSection != null)
                {
                    onTimeSection.OnTimeElement.Background = parent.Background;
                }
            }
        }

        /// <summary>
        /// Loads the picture for an image element and shares the same Image control with the
        /// content and the element.
        /// </summary>
        private void setParams(OnTimeElement element, ActiveContentImage imageContent)
        {
            // Reuses the content's existing Image control when there is one, so both places show
            // the same control.
            Image image = imageContent.UIContent as Image ?? new Image();
            string source = string.Empty;

            // A URL wins. Otherwise the source is read through XML: the content names a file, and
            // that file holds the source in an attribute.
            if (!string.IsNullOrEmpty(imageContent.Url))
            {
                source = imageContent.Url;
            }
            else if (!string.IsNullOrEmpty(imageContent.Content))
            {
                // DTDs are ignored and no resolver is set, so only the given string or file is
                // read.
                XmlReaderSettings readerSettings = new XmlReaderSettings { IgnoreWhitespace = true, DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                XDocument xDocument;
                using (XmlReader contentReader = XmlReader.Create(new StringReader(imageContent.Content), readerSettings))
                {
                    xDocument = XDocument.Load(contentReader);
                }
                // Only the first matching element counts. If it is missing or empty, the source
                // stays empty and the image gets no picture.
                var el = xDocument.Descendants(ReservedStatics.blo("HV[XZK")).FirstOrDefault();
                if (el != null)
                {
                    string savepath = el.Value;

                    if (!string.IsNullOrEmpty(savepath))
                    {
                        using (XmlReader fileReader = XmlReader.Create(savepath, readerSettings))
                        {
                            xDocument = XDocument.Load(fileReader);
                        }

                        var el2 = xDocument.Descendants(ReservedStatics.blo("VRX")).FirstOrDefault();
                        if (el2 != null)
                        {
                            source = (string)el2.Attribute(ReservedStatics.blo("LM\\"));
                        }
                    }
                }
            }

            // Stretch true fills the element's box. Otherwise the image scales uniformly.
            image.Stretch = imageContent.Stretch ? Stretch.Fill : Stretch.Uniform;
            if (!string.IsNullOrEmpty(source))
            {
                try
                {
                    // A bad URI or an unreadable bitmap is logged, and the image keeps its
                    // previous source.
                    image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(source));
                }
                catch (Exception exc)
                {
                    VideoEditor.Log.VideoEditorLog.WriteException(exc);
                }
            }

            imageContent.UIContent = image;
            element.Content = image;
        }

        /// <summary>
        /// Undo removes the object and announces the removal. It does nothing if the dialog was
        /// cancelled.
        /// </summary>
        protected override void UnExecuteCore()
        {
            if (_activeObject == null)
            {
                return;
            }

            Model.Project.ActiveObjects.Remove(_activeObject);
            _eventController.RaiseEvent(typeof(VideoEditor.Model.ActiveObjectModel.ActiveObjectsCollectionChangedHandler), this, new ActiveObjectChangedEventArgs { ActiveObject = _activeObject, Action = NotifyCollectionChangedAction.Remove });
        }
    }

    /// <summary>
    /// Event data for a change of selected object, carrying the sender and the object now selected.
    /// </summary>
    public sealed class SelectedActiveObjectChangedArgs : System.EventArgs
    {
        private object source;

        public object Source
        {
            get { return source; }
            set { source = value; }
        }

        public VideoEditor.Model.ActiveObjectModel.ActiveObject ActiveObject { get; set; }
    }

    /// <summary>
    /// Event data for the property dialog being shown or hidden.
    /// </summary>
    public sealed class PropertyDialogVisibilityChangedArgs : System.EventArgs
    {
        private bool isVisible;

        public PropertyDialogVisibilityChangedArgs()
        {
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; }
        }
    }
}
