using System.Windows.Input;
using ___zalroto;
using VideoEditor.Commands;

namespace VideoEditor
{
    /// <summary>
    /// The active objects and the scenario: the commands that add, edit, delete and order objects
    /// and add or remove scenario commands. The scenario commands live on the markup timeline
    /// (MarkupTimelineModel.Commands); the older commands reach them here.
    /// </summary>
    public sealed partial class MainWindowModel
    {
        private ICommand _deleteActiveObjectCommand;
        private ICommand _addLastActionScenarioFromCursorCommand;
        private bool _interactionEnabled = true;

        private void InitializeObjects()
        {
            Commands = new MainWindowCommands();
            Commands.DeleteActiveObjectCommand = new ___zalroto.DeleteActiveObjectCommand2(this);
            DeleteActiveObjectCommand = new DeleteActiveObjectCommand(this);
            AddLastActionScenarioFromCursorCommand = new AddLastActionScenarioFromCursorCommand(MarkupTimelineModel);
        }

        #region Properties

        /// <summary>
        /// The newer object commands.
        /// </summary>
        public MainWindowCommands Commands { get; private set; }

        /// <summary>
        /// Whether the video viewer takes input; set again once a hotspot is added.
        /// </summary>
        public bool InteractionEnabled
        {
            get { return _interactionEnabled; }
            set
            {
                _interactionEnabled = value;
                OnPropertyChanged("InteractionEnabled");
                EventControllerFactory.GetController(this).RaiseEvent(typeof(MainWindowInteractionHandler), this, new InteractionEventArgs { InteractionEnabled = value });
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Deletes the selected object; replaced by the command after each run.
        /// </summary>
        public ICommand DeleteActiveObjectCommand
        {
            get { return _deleteActiveObjectCommand; }
            set
            {
                _deleteActiveObjectCommand = value;
                OnPropertyChanged("DeleteActiveObjectCommand");
            }
        }

        /// <summary>
        /// The older command of this name; it takes the markup timeline as its parameter.
        /// </summary>
        public ICommand AddLastActionScenarioFromCursorCommand
        {
            get { return _addLastActionScenarioFromCursorCommand; }
            set
            {
                _addLastActionScenarioFromCursorCommand = value;
                OnPropertyChanged("AddLastActionScenarioFromCursorCommand");
            }
        }

        public AddJumpScenarioCommand AddJumpScenarioCommand
        {
            get { return MarkupTimelineModel.Commands.AddJumpScenarioCommand; }
            set { MarkupTimelineModel.Commands.AddJumpScenarioCommand = value; }
        }

        public AddJumpFromCursorScenarioCommand AddJumpFromCursorScenarioCommand
        {
            get { return MarkupTimelineModel.Commands.AddJumpFromCursorScenarioCommand; }
            set { MarkupTimelineModel.Commands.AddJumpFromCursorScenarioCommand = value; }
        }

        public AddLastActionScenarioCommand AddLastActionScenarioCommand
        {
            get { return MarkupTimelineModel.Commands.AddLastActionScenarioCommand; }
            set { MarkupTimelineModel.Commands.AddLastActionScenarioCommand = value; }
        }

        public AddPauseScenarioFromCursorCommand AddPauseScenarioFromCursorCommand
        {
            get { return MarkupTimelineModel.Commands.AddPauseScenarioFromCursorCommand; }
            set { MarkupTimelineModel.Commands.AddPauseScenarioFromCursorCommand = value; }
        }

        public DeleteScenarioCommand DeleteScenarioCommand
        {
            get { return MarkupTimelineModel.Commands.DeleteScenarioCommand; }
            set { MarkupTimelineModel.Commands.DeleteScenarioCommand = value; }
        }

        #endregion
    }
}
