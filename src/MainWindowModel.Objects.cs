using System;
using System.Windows.Input;
using VideoEditor.Commands;
using VideoEditor.Components.Markup.Components.ViewModel;
using VideoEditor.Model.ActiveObjectModel;
using VideoEditor.UI.PropertyDialogs;
using VideoEditor.UI.Service;

namespace VideoEditor
{
    /// <summary>
    /// The active objects and the scenario: the commands that add, edit, delete and order objects
    /// and add or remove scenario commands. The scenario commands live on the markup timeline
    /// (MarkupTimelineModel.Commands); the older commands reach them here.
    /// </summary>
    public sealed partial class MainWindowModel
    {
        /// <summary>
        /// The text the name box of the on-time object view starts with.
        /// </summary>
        private const string DefaultOnTimeObjectName = "New object";

        private ICommand _addActiveObjectCommand;
        private ICommand _addInteractionCommand;
        private ICommand _editInteractionCommand;
        private ICommand _editStaticObjectCommand;
        private ICommand _deleteActiveObjectCommand;
        private ICommand _addLastActionScenarioFromCursorCommand;
        private ActiveObjectType _addActiveObjectType = ActiveObjectType.Popup;
        private ActiveObjectType _addInteractionType = ActiveObjectType.Popup;
        private string _onTimeObjectName = DefaultOnTimeObjectName;
        private bool _interactionEnabled = true;

        private void InitializeObjects()
        {
            Commands = new MainWindowCommands();
            Commands.DeleteActiveObjectCommand = new DeleteActiveObjectCommand2(this);
            // Its type window takes the main window as owner, which it can only once that is shown.
            MainWindow.Loaded += MainWindowLoaded;

            AddActiveObjectCommand = new AddActiveObjectCommand(this);
            AddInteractionCommand = new AddInteractionCommand(this);
            EditInteractionCommand = new EditInteractionCommand(this);
            EditStaticObjectCommand = new EditStaticObjectCommand(this);
            DeleteActiveObjectCommand = new DeleteActiveObjectCommand(this);
            AddLastActionScenarioFromCursorCommand = new AddLastActionScenarioFromCursorCommand(MarkupTimelineModel);
            ShowAddOnTimeObjectCommand = new RelayCommand(p => ShowAddOnTimeObject(), p => Project != null && Project.Videos.SelectedItem != null);
            ShowAddInteractionObject = new RelayCommand(p => ShowAddInteraction((MarkupItem)p));
        }

        private void MainWindowLoaded(object sender, EventArgs e)
        {
            MainWindow.Loaded -= MainWindowLoaded;
            Commands.AddOnTimeObjectCommand = new AddObjectOnTimeAction(this);
        }

        /// <summary>
        /// Opens the view that adds a popup, sidebar or image at the current frame.
        /// </summary>
        private void ShowAddOnTimeObject()
        {
            PauseVideo();
            OnTimeObjectName = DefaultObjectName;
            AddOnTimeObject = new AddOnTimeObjectView { Owner = MainWindow, DataContext = this };
            AddOnTimeObject.Show();
        }

        /// <summary>
        /// Opens the window that adds an interaction to the hotspot of the markup item.
        /// </summary>
        private void ShowAddInteraction(MarkupItem markupItem)
        {
            PauseVideo();
            AddInteractionWindow = new AddInteractionWindow { Owner = MainWindow, DataContext = this, MarkupItem = markupItem };
            AddInteractionWindow.Show();
        }

        #region Properties

        /// <summary>
        /// The newer object commands.
        /// </summary>
        public MainWindowCommands Commands { get; private set; }

        public ActiveObjectType AddActiveObjectType
        {
            get { return _addActiveObjectType; }
            set
            {
                _addActiveObjectType = value;
                OnPropertyChanged("AddActiveObjectType");
            }
        }

        public string DefaultObjectName
        {
            get { return DefaultOnTimeObjectName; }
        }

        /// <summary>
        /// The name given in the on-time object view; the default name leaves the generated one.
        /// </summary>
        public string OnTimeObjectName
        {
            get { return _onTimeObjectName; }
            set
            {
                _onTimeObjectName = value;
                OnPropertyChanged("OnTimeObjectName");
            }
        }

        /// <summary>
        /// The open on-time object view, closed by the command it starts.
        /// </summary>
        public AddOnTimeObjectView AddOnTimeObject { get; private set; }

        public ActiveObjectType AddInteractionType
        {
            get { return _addInteractionType; }
            set
            {
                _addInteractionType = value;
                OnPropertyChanged("AddInteractionType");
            }
        }

        /// <summary>
        /// The open add-interaction window, closed by the command it starts.
        /// </summary>
        public AddInteractionWindow AddInteractionWindow { get; private set; }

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

        public ICommand ShowAddOnTimeObjectCommand { get; private set; }

        /// <summary>
        /// Opens the add-interaction window for the markup item given (the markup control's button).
        /// </summary>
        public ICommand ShowAddInteractionObject { get; set; }

        /// <summary>
        /// Adds the on-time object chosen in the on-time object view; replaced after each run.
        /// </summary>
        public ICommand AddActiveObjectCommand
        {
            get { return _addActiveObjectCommand; }
            set
            {
                _addActiveObjectCommand = value;
                OnPropertyChanged("AddActiveObjectCommand");
            }
        }

        /// <summary>
        /// Adds the interaction chosen in the add-interaction window; replaced after each run.
        /// </summary>
        public ICommand AddInteractionCommand
        {
            get { return _addInteractionCommand; }
            set
            {
                _addInteractionCommand = value;
                OnPropertyChanged("AddInteractionCommand");
            }
        }

        /// <summary>
        /// Edits the interaction of the markup item given; replaced after each run.
        /// </summary>
        public ICommand EditInteractionCommand
        {
            get { return _editInteractionCommand; }
            set
            {
                _editInteractionCommand = value;
                OnPropertyChanged("EditInteractionCommand");
            }
        }

        /// <summary>
        /// Edits the selected on-time object; replaced after each run.
        /// </summary>
        public ICommand EditStaticObjectCommand
        {
            get { return _editStaticObjectCommand; }
            set
            {
                _editStaticObjectCommand = value;
                OnPropertyChanged("EditStaticObjectCommand");
            }
        }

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
