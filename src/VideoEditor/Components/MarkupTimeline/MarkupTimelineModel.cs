using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using GuiLabs.Undo;
using VideoEditor.Components.MarkupTimelineObject;
using VideoEditor.Commands;
using VideoEditor.Common;
using VideoEditor.Components.Markup.Components.Model;
using VideoEditor.Model;
using VideoEditor.Model.ActiveObjectModel;
using VideoEditor.Model.ScenarioModel;

namespace VideoEditor.Components.MarkupTimeline
{
    /// <summary>
    /// The markup timeline: one row per active object of the project, each with the object's
    /// sections as bars TimelineFrameWidth pixels per frame wide.
    /// </summary>
    public sealed class MarkupTimelineModel : ViewModelBase
    {
        private Dictionary<int, MarkupTimelineObjectModel> _objectModels = new Dictionary<int, MarkupTimelineObjectModel>();
        private ProjectModel _project;
        private ScenarioCommand _selectedScenarioCommand;
        private double _timelineFrameWidth = 2;

        public MarkupTimelineModel(MainWindowModel mainWindowModel)
        {
            MainWindowModel = mainWindowModel;
            IsEnabled = true;
            Commands = new MarkupTimelineCommands(this);
            EventControllerFactory.GetController(this).AddHandler(typeof(MarkupSectionsCollectionChangedHandler), HandleMarkupSectionsChanged);
            EventControllerFactory.GetController(this).AddHandler(typeof(SelectedActiveObjectChangedHandler), (sender, e) => SelectedActiveObject = ((SelectedActiveObjectChangedArgs)e).ActiveObject);
        }

        /// <summary>
        /// Asks the view to bring the row of that index into sight.
        /// </summary>
        public event EventHandler<EventArgs<int>> ScrollRequested;

        /// <summary>
        /// Asks the view to let the user edit the name of the selected object.
        /// </summary>
        public event EventHandler RenameRequested;

        public MainWindowModel MainWindowModel { get; private set; }

        /// <summary>
        /// The commands of the timeline's context actions.
        /// </summary>
        public MarkupTimelineCommands Commands { get; private set; }

        /// <summary>
        /// The main window's object commands.
        /// </summary>
        public MainWindowCommands MainCommands
        {
            get { return MainWindowModel.Commands; }
        }

        public ProjectModel Project
        {
            get { return MainWindowModel.Project; }
        }

        public ActionManager ActionManager
        {
            get { return MainWindowModel.ActionManager; }
        }

        /// <summary>
        /// The timeline model of each active object, by the object's ID.
        /// </summary>
        public Dictionary<int, MarkupTimelineObjectModel> ObjectModels
        {
            get { return _objectModels; }
        }

        /// <summary>
        /// The project's selected active object.
        /// </summary>
        public ActiveObject SelectedActiveObject
        {
            get { return Project.ActiveObjects.SelectedItem; }
            set { Project.ActiveObjects.SelectedItem = value; }
        }

        /// <summary>
        /// The scenario command selected on the timeline.
        /// </summary>
        public ScenarioCommand SelectedScenarioCommand
        {
            get { return _selectedScenarioCommand; }
            set
            {
                _selectedScenarioCommand = value;
                RaisePropertyChanged(() => SelectedScenarioCommand);
            }
        }

        /// <summary>
        /// The frame last clicked on the timeline.
        /// </summary>
        public int ClickFrame { get; set; }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// Objects added while set start locked.
        /// </summary>
        public bool LockAllObjects { get; set; }

        public double TimelineFrameWidth
        {
            get { return _timelineFrameWidth; }
            set
            {
                _timelineFrameWidth = value;
                RaisePropertyChanged(() => TimelineFrameWidth);
                RaisePropertyChanged(() => ScaleWidth);
            }
        }

        /// <summary>
        /// The width of the whole video on the timeline; 0 without a video.
        /// </summary>
        public double ScaleWidth
        {
            get
            {
                var video = Project == null ? null : Project.Videos.SelectedItem;
                return video == null ? 0 : video.DurationFrames * _timelineFrameWidth;
            }
        }

        /// <summary>
        /// Builds the rows again from the project's active objects, and again whenever they change.
        /// </summary>
        public void Update()
        {
            if (_project != Project)
            {
                if (_project != null)
                    _project.ActiveObjects.CollectionChanged -= ActiveObjectsCollectionChanged;
                _project = Project;
                if (_project != null)
                    _project.ActiveObjects.CollectionChanged += ActiveObjectsCollectionChanged;
            }

            var objectModels = new Dictionary<int, MarkupTimelineObjectModel>();
            if (_project != null)
            {
                foreach (var activeObject in _project.ActiveObjects)
                {
                    if (activeObject.Markup != null)
                        objectModels[activeObject.ID] = new MarkupTimelineObjectModel(this, activeObject);
                }
            }
            _objectModels = objectModels;
            RaisePropertyChanged(() => Project);
            RaisePropertyChanged(() => ObjectModels);
            RaisePropertyChanged(() => ScaleWidth);
        }

        private void ActiveObjectsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Update();
        }

        /// <summary>
        /// Markup edited on the video changes the sections of its object's row.
        /// </summary>
        private void HandleMarkupSectionsChanged(object sender, EventArgs e)
        {
            foreach (var section in ((MarkupSectionsEventArgs)e).Sections)
            {
                MarkupTimelineObjectModel objectModel;
                if (_objectModels.TryGetValue(section.ID, out objectModel))
                    objectModel.BuildSections();
            }
        }

        public void RaiseRenameEvent()
        {
            var handler = RenameRequested;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Whether the selected object can change places with the one offset rows away.
        /// </summary>
        public bool CanChangeZindex(int offset)
        {
            if (Project == null || Project.IsLocked || !IsEnabled || SelectedActiveObject == null || SelectedActiveObject.IsLocked)
                return false;
            int index = Project.ActiveObjects.IndexOf(SelectedActiveObject) + offset;
            return index >= 0 && index < Project.ActiveObjects.Count;
        }

        /// <summary>
        /// Moves the selected object to the place of the one offset rows away (undoable).
        /// </summary>
        public void ChangeZindex(int offset)
        {
            var target = Project.ActiveObjects[Project.ActiveObjects.IndexOf(SelectedActiveObject) + offset];
            new ChangeZindexCommand { TimelineModel = this }.ProcessMarkup(SelectedActiveObject, target);
        }

        public void ScrollToIndex(int index)
        {
            var handler = ScrollRequested;
            if (handler != null)
                handler(this, new EventArgs<int>(index));
        }
    }
}
