using System;
using System.Windows.Input;
using GuiLabs.Undo;
using VideoEditor.Commands;
using VideoEditor.Components.Markup.Components.Interop;
using VideoEditor.Components.Markup.Components.ViewModel;
using VideoEditor.Components.MarkupTimeline;
using VideoEditor.Events;
using VideoEditor.Model;
using VideoEditor.UI.Service;

namespace VideoEditor
{
    /// <summary>
    /// The markup part of the main window's model: the markup control over the video, the markup
    /// timeline and the markup tools. The markup control reaches the object commands through
    /// IExternalCommands.
    /// </summary>
    public sealed partial class MainWindowModel : IExternalCommands
    {
        private ICommand _addSingleActiveObjectCommand;

        /// <summary>
        /// Runs before the first project is set, so that the markup follows every project.
        /// </summary>
        private void InitializeMarkup()
        {
            MarkupControlViewModel = new MarkupControlViewModel();
            MarkupControlViewModel.Initialize(new InitializationParameters { ActionManager = ActionManager, ExternalCommands = this });
            MarkupControlViewModel.MediaElement = VideoViewerModel.MediaPlayerModel.MediaElement;
            MarkupTimelineModel = new MarkupTimelineModel(this);

            SelectRectangleToolCommand = new SelectRectangleToolCommand(this);
            SelectPolygonToolCommand = new SelectPolygonToolCommand(this);
            AddSingleActiveObjectCommand = new AddSingleActiveObjectCommand(this);
            StartAutoTrackingCommand = new RelayCommand(p => MarkupControlViewModel.StartAutoTracking(),
                p => MarkupControlViewModel.SelectedMarkupItem != null && MarkupControlViewModel.SelectedMarkupItem.ObjectDetection != null
                    && !MarkupControlViewModel.IsAutoTracking);
            StopAutoTrackingCommand = new RelayCommand(p => MarkupControlViewModel.StopAutoTracking(), p => MarkupControlViewModel.IsAutoTracking);

            var eventController = EventControllerFactory.GetController(this);
            eventController.AddHandler(typeof(ProjectChangedHandler), HandleMarkupProjectChanged);
        }

        #region Properties

        public MarkupControlViewModel MarkupControlViewModel { get; private set; }

        public MarkupTimelineModel MarkupTimelineModel { get; private set; }

        #endregion

        #region Commands

        public ICommand SelectRectangleToolCommand { get; private set; }

        public ICommand SelectPolygonToolCommand { get; private set; }

        /// <summary>Tracks the selected markup's object while the video plays.</summary>
        public ICommand StartAutoTrackingCommand { get; private set; }

        public ICommand StopAutoTrackingCommand { get; private set; }

        /// <summary>
        /// Replaced by the command after each run, which stays in the undo history.
        /// </summary>
        public ICommand AddSingleActiveObjectCommand
        {
            get { return _addSingleActiveObjectCommand; }
            set
            {
                _addSingleActiveObjectCommand = value;
                OnPropertyChanged("AddSingleActiveObjectCommand");
            }
        }

        ShowObjectInteractionCommand IExternalCommands.ShowObjectInteractionCommand { get; set; }

        AbstractAction IExternalCommands.DeleteActiveObjectCommand
        {
            get { return (AbstractAction)DeleteActiveObjectCommand; }
            set { DeleteActiveObjectCommand = (ICommand)value; }
        }

        #endregion

        private void HandleMarkupProjectChanged(object sender, EventArgs e)
        {
            MarkupControlViewModel.Load(Project);
            MarkupTimelineModel.Update();
        }
    }
}
