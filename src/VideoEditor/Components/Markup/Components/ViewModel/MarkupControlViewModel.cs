/*
 * Keeps the markup shown over the video in step with one project. Load clears the previous state,
 * gathers the markup containers of the project's active objects into the data model, and
 * subscribes to the project's object list, its selection and its selected video. Frame changes of
 * that video reach the map view model as FrameNumber, and the chosen tool is mirrored to the data
 * model and the Canvy. The map view model holds the items and draws them, but UpdateMarkup draws
 * nothing until the view has set Canvy. Other components ask for frame checks and the markup area
 * through the event hub, and tracking status goes out the same way.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using GuiLabs.Undo;
using VideoEditor.Components.Markup.Components.Commands;
using VideoEditor.Components.Markup.Components.Interop;
using VideoEditor.Components.Markup.Components.Model;
using VideoEditor.Components.Markup.Drawing;
using VideoEditor.Components.Markup.Types;
using VideoEditor.Components.MediaPlayer.VideoControl;
using VideoEditor.Components.VideoViewer;
using VideoEditor.Log;
using VideoEditor.Model;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Components.Markup.Components.ViewModel
{
    /// <summary>
    /// The markup control over the video: the markup of the project's active objects at the
    /// current frame of its video, drawn and edited on the Canvy with the markup tools.
    /// </summary>
    public sealed class MarkupControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Hub on which this view model answers the frame-check and markup-area requests and
        /// reports its tracking status.
        /// </summary>
        private readonly EventHub _eventController;
        /// <summary>
        /// One timeline container per active object with markup; its ID indexer gives null for an
        /// ID without one.
        /// </summary>
        private readonly MarkupDataModel _dataModel;
        private readonly MarkupMapViewModel _markupMapViewModel;
        private Canvy _canvy;
        /// <summary>
        /// Current video; its PropertyChanged handler must move with it, so assign it through
        /// FrameChanger, never through this field.
        /// </summary>
        private IFrameNumberChanger _frameChanger;
        private MarkupToolType _markupToolType;
        private DeleteMarkupCommand _deleteMarkupCommand;
        /// <summary>
        /// The project whose collections carry this view model's handlers; Load unhooks them before
        /// it switches to another project.
        /// </summary>
        private ProjectModel _project;

        public MarkupControlViewModel()
        {
            _dataModel = new MarkupDataModel();
            _markupMapViewModel = new MarkupMapViewModel { ViewModel = this, DataModel = _dataModel };
            DeleteMarkupCommand = new DeleteMarkupCommand(this);

            _eventController = EventControllerFactory.GetController(this);
            _eventController.AddHandler(typeof(CheckFrameForActiveObjectHandler), HandleCheckFrameForActiveObject);
            _eventController.AddHandler(typeof(RequestActiveObjectsAreaRectHandler), HandleRequestActiveObjectsAreaRect);
        }

        #region Properties

        public ActionManager ActionManager { get; private set; }

        public IExternalCommands ExternalCommands { get; private set; }

        public MarkupMapViewModel MarkupMapViewModel
        {
            get { return _markupMapViewModel; }
        }

        /// <summary>
        /// The surface of the markup control's view.
        /// </summary>
        public Canvy Canvy
        {
            get { return _canvy; }
            set
            {
                // Must not be null, because it is dereferenced at once.
                _canvy = value;
                // A Canvy that arrives after a tool was chosen starts with that tool.
                _canvy.ToolType = ToCanvyTool(_markupToolType);
                _markupMapViewModel.Canvy = _canvy;
            }
        }

        public MediaElementAbstract MediaElement
        {
            get { return _markupMapViewModel.MediaElement; }
            set { _markupMapViewModel.MediaElement = value; }
        }

        /// <summary>
        /// The video whose current frame the markup shows.
        /// </summary>
        public IFrameNumberChanger FrameChanger
        {
            get { return _frameChanger; }
            set
            {
                // Unhooked from the old video, so its frame changes stop moving the markup.
                if (_frameChanger != null)
                    _frameChanger.PropertyChanged -= FrameChangerPropertyChanged;
                _frameChanger = value;
                if (_frameChanger == null)
                    return;
                _frameChanger.PropertyChanged += FrameChangerPropertyChanged;
                // The new video's current frame is pushed at once instead of waiting for its next
                // change.
                _markupMapViewModel.FrameNumber = _frameChanger.CurrentVideoFrame;
            }
        }

        /// <summary>
        /// The tool the Canvy draws with; Normal, Selection and None draw nothing.
        /// </summary>
        public MarkupToolType MarkupToolType
        {
            get { return _markupToolType; }
            set
            {
                // For an unchanged value nothing is pushed and no change is raised, so AbortTool
                // does nothing when no tool is active.
                if (_markupToolType == value)
                    return;
                _markupToolType = value;
                _dataModel.MarkupToolType = value;
                // Before the view supplies a Canvy, only the data model learns the tool; the Canvy
                // setter applies it later.
                if (_canvy != null)
                    _canvy.ToolType = ToCanvyTool(value);
                RaisePropertyChanged(() => MarkupToolType);
            }
        }

        public MarkupItem SelectedMarkupItem
        {
            get { return _markupMapViewModel.SelectedMarkupItem; }
            set { _markupMapViewModel.SelectedMarkupItem = value; }
        }

        /// <summary>
        /// Replaced by the command after each run, which stays in the undo history.
        /// </summary>
        public DeleteMarkupCommand DeleteMarkupCommand
        {
            get { return _deleteMarkupCommand; }
            set
            {
                _deleteMarkupCommand = value;
                RaisePropertyChanged(() => DeleteMarkupCommand);
            }
        }

        public bool IsAutoTracking { get; private set; }

        public bool IsManualTracking { get; private set; }

        /// <summary>
        /// Set while a section is resized on the timeline.
        /// </summary>
        public bool TimelineSectionResizing { get; set; }

        /// <summary>
        /// Ten over the value the editor options keep (66.7 where none is stored).
        /// </summary>
        public double TrackingSensitivity
        {
            get
            {
                double value;
                // The stored text is parsed with its own decimal separator and any number style. A
                // missing or non-string setting makes the as-cast give null, so TryParse fails and
                // the default is used.
                var nfi = new NumberFormatInfo { NumberDecimalSeparator = ReservedStatics.blo("\u0011") };
                if (!double.TryParse(XmlSettingsProgram.GetValueParameter(ReservedStatics.blo("~JKPkM^\\TVQX"), ReservedStatics.blo("kM^\\TVQX")) as string, NumberStyles.Any, nfi, out value))
                    value = 66.7;
                // With the default, 10 / 66.7 is about 0.15, and a stored 50 gives 0.2, so a
                // larger stored value means a lower sensitivity.
                return 10.0 / value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Takes what the host hands the markup control at startup.
        /// </summary>
        public void Initialize(InitializationParameters parameters)
        {
            ActionManager = parameters.ActionManager;
            ExternalCommands = parameters.ExternalCommands;
            // Assigned through the property, so the initial video is hooked and its current frame
            // pushed.
            FrameChanger = parameters.FrameChanger;
        }

        /// <summary>
        /// Shows the markup of another project and follows its active objects and its video.
        /// </summary>
        public void Load(ProjectModel project)
        {
            // Handlers come off the previous project first; otherwise changes to its list,
            // selection and videos would keep reaching this view model.
            if (_project != null)
            {
                _project.ActiveObjects.CollectionChanged -= ActiveObjectsCollectionChanged;
                ((INotifyPropertyChanged)_project.ActiveObjects).PropertyChanged -= ActiveObjectsPropertyChanged;
                ((INotifyPropertyChanged)_project.Videos).PropertyChanged -= VideosPropertyChanged;
            }
            _project = project;

            // The tool is dropped and the maps, items and timelines are cleared before the new
            // project's markup is read.
            AbortTool();
            _markupMapViewModel.ClearHotspot();
            _markupMapViewModel.ClearOnTime();
            _markupMapViewModel.MarkupItemContainer.Clear();
            _dataModel.Timelines.Clear();
            // project must not be null. Only objects with markup enter the data model, and each
            // timeline is linked back to its container before that container is added.
            foreach (var activeObject in project.ActiveObjects)
            {
                if (activeObject.Markup != null)
                {
                    activeObject.Markup.Timeline.TimelineContainer = activeObject.Markup;
                    _dataModel.Timelines.Add(activeObject.Markup);
                }
            }

            project.ActiveObjects.CollectionChanged += ActiveObjectsCollectionChanged;
            ((INotifyPropertyChanged)project.ActiveObjects).PropertyChanged += ActiveObjectsPropertyChanged;
            ((INotifyPropertyChanged)project.Videos).PropertyChanged += VideosPropertyChanged;
            // Last, the selected video becomes the frame source and the markup is drawn;
            // UpdateMarkup returns early while no Canvy is set.
            FrameChanger = project.Videos.SelectedItem;
            UpdateMarkup();
        }

        /// <summary>
        /// Stops drawing: the shape being drawn is dropped and no tool stays selected.
        /// </summary>
        public void AbortTool()
        {
            MarkupToolType = MarkupToolType.None;
        }

        public void AddMarkupTimeline(Types.MarkupTimeline timeline)
        {
            _dataModel.AddMarkupTimeline(timeline);
        }

        public TimelineContainer GetTimelineContainer(int id)
        {
            return _dataModel[id];
        }

        public void DeleteActiveObject(int id)
        {
            _markupMapViewModel.DeleteActiveObject(id);
        }

        public void SetActiveObjectContentProperty(int id, bool hasActiveObject)
        {
            // An ID that has no item is ignored.
            var markupItem = _markupMapViewModel.MarkupItemContainer[id];
            if (markupItem != null)
                markupItem.HasActiveObject = hasActiveObject;
        }

        /// <summary>
        /// The object of the markup item selected on the Canvy becomes the project's selected one.
        /// </summary>
        public void RaiseSelectedItemChanged(MarkupItem markupItem)
        {
            // The project's selection follows the item's object, and the change is raised in every
            // case, even for a null item.
            if (_project != null && markupItem != null)
                _project.ActiveObjects.SelectedItem = markupItem.ActiveObject;
            RaisePropertyChanged(() => SelectedMarkupItem);
        }

        /// <summary>
        /// From now on each new frame moves the selected markup to where its object is found,
        /// once the tracking has taken the object at the current frame.
        /// </summary>
        public void StartAutoTracking()
        {
            // Throws if no item is selected. When the detection cannot take the object, tracking
            // stays off and no status is sent.
            if (!SelectedMarkupItem.ObjectDetection.Initialize())
                return;
            IsAutoTracking = true;
            // Listeners always get both tracking flags together.
            _eventController.RaiseEvent(typeof(MarkupControlStatusHandler), this,
                new TrackingModeEventArgs { IsAutoTracking = IsAutoTracking, IsManualTracking = IsManualTracking });
        }

        public void StopAutoTracking()
        {
            IsAutoTracking = false;
            _eventController.RaiseEvent(typeof(MarkupControlStatusHandler), this,
                new TrackingModeEventArgs { IsAutoTracking = IsAutoTracking, IsManualTracking = IsManualTracking });
        }

        public void UpdateMarkup()
        {
            if (_canvy == null)
                return;
            _markupMapViewModel.UpdateMarkup();
        }

        #endregion

        #region Event Handling

        private void FrameChangerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only frame changes matter; the video's other properties are ignored.
            if (e.PropertyName == "CurrentVideoFrame")
                _markupMapViewModel.FrameNumber = _frameChanger.CurrentVideoFrame;
        }

        private void VideosPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change of the project's selected video rebinds the frame source through the
            // FrameChanger setter.
            if (e.PropertyName == "SelectedItem")
                FrameChanger = _project.Videos.SelectedItem;
        }

        private void ActiveObjectsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Selection changes are not shown while no Canvy exists.
            if (e.PropertyName == "SelectedItem" && _canvy != null)
                _markupMapViewModel.SetSelectedActiveObject(_project.ActiveObjects.SelectedItem);
        }

        /// <summary>
        /// Objects added to the project bring their markup, removed ones take it away.
        /// </summary>
        private void ActiveObjectsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Old items are handled before new ones, so a replace removes the old markup first.
            // The item is dropped by the object's ID even when the object had no markup.
            if (e.OldItems != null)
            {
                foreach (ActiveObject activeObject in e.OldItems)
                {
                    if (activeObject.Markup != null)
                        _dataModel.RemoveMarkupTimeline(activeObject.Markup.Timeline);
                    _markupMapViewModel.MarkupItemContainer.Remove(activeObject.ID);
                }
            }
            if (e.NewItems != null)
            {
                foreach (ActiveObject activeObject in e.NewItems)
                {
                    // An object whose ID already has a container is not added a second time.
                    if (activeObject.Markup != null && _dataModel[activeObject.ID] == null)
                        _dataModel.Timelines.Add(activeObject.Markup);
                }
            }
            UpdateMarkup();
        }

        private void HandleCheckFrameForActiveObject(object sender, EventArgs e)
        {
            // The answer is written into the same args object the raiser passed in, and the cast
            // throws for args of any other type.
            var args = (CheckFrameEventArgs)e;
            args.CanRead = _markupMapViewModel.CheckFrameForActiveObject(args.ActiveObject.ID);
        }

        /// <summary>
        /// The viewer's "Show all" zoom: the bounds on the Canvy of the project's markup shapes
        /// at every frame, empty when there are none.
        /// </summary>
        private void HandleRequestActiveObjectsAreaRect(object sender, EventArgs e)
        {
            // The search starts from Rect.Empty because its union with a rectangle is that
            // rectangle; with no Canvy or no elements, Empty is what the handler returns.
            var area = Rect.Empty;
            if (_canvy != null)
            {
                var sections = _dataModel.Timelines.SelectMany(p => p.Timeline.Sections.OfType<MarkupSectionHotSpot>());
                foreach (var element in sections.Where(p => p.MarkupElements != null).SelectMany(p => p.MarkupElements))
                {
                    // Element bounds are relative to the Canvy, and Scale turns them into pixels:
                    // 0.25,0.5 with size 0.1 by 0.2 on an 800 by 600 Canvy gives 200,300 with size
                    // 80 by 120.
                    var rect = element.BoundingRectangle;
                    rect.Scale(_canvy.ActualWidth, _canvy.ActualHeight);
                    area.Union(rect);
                }
            }
            ((CropRectEventArgs)e).ActiveObjectsAreaRect = area;
        }

        #endregion

        private static CanvyToolType ToCanvyTool(MarkupToolType markupToolType)
        {
            // Rectangle and Polygon map to the two drawing tools, and every other value, None
            // included, maps to Selection.
            switch (markupToolType)
            {
                case MarkupToolType.Rectangle:
                    return CanvyToolType.Rect;
                case MarkupToolType.Polygon:
                    return CanvyToolType.Poly;
            }
            return CanvyToolType.Selection;
        }
    }
}
