// ReSharper disable InconsistentNaming

using VideoEditor;
using VideoEditor.Commands;
using VideoEditor.Commands.Timeline;
using VideoEditor.Components.MarkupTimeline;
using VideoEditor.UI.Service;
// Both command namespaces declare it; the timeline keeps the newer one (the main window the older).
using AddLastActionScenarioFromCursorCommand = VideoEditor.Commands.Timeline.AddLastActionScenarioFromCursorCommand;

/// <summary>
/// Holds every command the markup timeline view binds to, all built over one MarkupTimelineModel,
/// so each command acts on the same selection and project state.
/// </summary>
public sealed class MarkupTimelineCommands : ViewModelBase
{
    #region Fields (16)

    /// <summary>
    /// Backing fields for the command properties below; the RelayCommand fields have no property
    /// setter, while the others can be replaced through theirs.
    /// </summary>
    private AddJumpFromCursorScenarioCommand _addJumpFromCursorScenarioCommand;
    private AddJumpScenarioCommand _addJumpScenarioCommand;
    private AddLastActionScenarioCommand _addLastActionScenarioCommand;
    private AddLastActionScenarioFromCursorCommand _addLastActionScenarioFromCursorCommand;
    private AddPauseScenarioCommand _addPauseScenarioCommand;
    private AddPauseScenarioFromCursorCommand _addPauseScenarioFromCursorCommand;
    private AddStopScenarioCommand _addStopScenarioCommand;
    private AddStopScenarioFromCursorCommand _addStopScenarioFromCursorCommand;
    private MoveActiveObjectCommand _moveActiveObjectCommand;
    private CopyActiveObjectCommand _copyActiveObjectCommand;
    private DeleteScenarioCommand _deleteScenarioCommand;
    private EditObjectCommand _editObjectCommand;
    private RelayCommand _moveUpCommand;
    private PasteActiveObjectCommand _pasteActiveObjectCommand;
    private RenameActiveObjectAction _renameActiveObjectAction;
    private RelayCommand _moveDownCommand;

    #endregion Fields

    #region Constructors (1)

    public MarkupTimelineCommands(MarkupTimelineModel model)
    {
        // Model is kept for the three computed properties at the end; the commands built here take
        // the constructor argument directly rather than reading Model.
        Model = model;

        // Each add, copy, delete, edit, paste and rename command is created once here, and the
        // same instance is returned on every read until a setter replaces it.
        _addJumpFromCursorScenarioCommand = new AddJumpFromCursorScenarioCommand(model);
        _addJumpScenarioCommand = new AddJumpScenarioCommand(model);
        _addLastActionScenarioCommand = new AddLastActionScenarioCommand(model);
        _addLastActionScenarioFromCursorCommand = new AddLastActionScenarioFromCursorCommand(model);
        _addPauseScenarioCommand = new AddPauseScenarioCommand(model);
        _addPauseScenarioFromCursorCommand = new AddPauseScenarioFromCursorCommand(model);
        _addStopScenarioCommand = new AddStopScenarioCommand(model);
        _addStopScenarioFromCursorCommand = new AddStopScenarioFromCursorCommand(model);
        _copyActiveObjectCommand = new CopyActiveObjectCommand(model);
        _deleteScenarioCommand = new DeleteScenarioCommand(model);
        _editObjectCommand = new EditObjectCommand(model);
        _pasteActiveObjectCommand = new PasteActiveObjectCommand(model);
        _renameActiveObjectAction = new RenameActiveObjectAction(model);
        // Move the selected object one place up or down the list, over the object there.
        _moveUpCommand = new RelayCommand(p => model.ChangeZindex(-1), p => model.CanChangeZindex(-1));
        // The two move commands differ only in the sign of the step, and each passes the same step
        // to ChangeZindex and CanChangeZindex, so what runs always matches what was checked.
        _moveDownCommand = new RelayCommand(p => model.ChangeZindex(1), p => model.CanChangeZindex(1));
    }

    #endregion Constructors

    #region Properties (19)

    /// <summary>
    /// Every command setter in this region raises PropertyChanged so bound controls pick up a
    /// replacement; there is no equality check, so assigning the same instance again still
    /// notifies.
    /// </summary>
    public AddJumpFromCursorScenarioCommand AddJumpFromCursorScenarioCommand
    {
        get { return _addJumpFromCursorScenarioCommand; }
        set
        {
            _addJumpFromCursorScenarioCommand = value;
            RaisePropertyChanged(() => AddJumpFromCursorScenarioCommand);
        }
    }

    public AddJumpScenarioCommand AddJumpScenarioCommand
    {
        get { return _addJumpScenarioCommand; }
        set
        {
            _addJumpScenarioCommand = value;
            RaisePropertyChanged(() => AddJumpScenarioCommand);
        }
    }

    public AddLastActionScenarioCommand AddLastActionScenarioCommand
    {
        get { return _addLastActionScenarioCommand; }
        set
        {
            _addLastActionScenarioCommand = value;
            RaisePropertyChanged(() => AddLastActionScenarioCommand);
        }
    }

    public AddLastActionScenarioFromCursorCommand AddLastActionScenarioFromCursorCommand
    {
        get { return _addLastActionScenarioFromCursorCommand; }
        set
        {
            _addLastActionScenarioFromCursorCommand = value;
            RaisePropertyChanged(() => AddLastActionScenarioFromCursorCommand);
        }
    }

    public AddPauseScenarioCommand AddPauseScenarioCommand
    {
        get { return _addPauseScenarioCommand; }
        set
        {
            _addPauseScenarioCommand = value;
            RaisePropertyChanged(() => AddPauseScenarioCommand);
        }
    }

    public AddPauseScenarioFromCursorCommand AddPauseScenarioFromCursorCommand
    {
        get { return _addPauseScenarioFromCursorCommand; }
        set
        {
            _addPauseScenarioFromCursorCommand = value;
            RaisePropertyChanged(() => AddPauseScenarioFromCursorCommand);
        }
    }

    public AddStopScenarioCommand AddStopScenarioCommand
    {
        get { return _addStopScenarioCommand; }
        set
        {
            _addStopScenarioCommand = value;
            RaisePropertyChanged(() => AddStopScenarioCommand);
        }
    }

    public AddStopScenarioFromCursorCommand AddStopScenarioFromCursorCommand
    {
        get { return _addStopScenarioFromCursorCommand; }
        set
        {
            _addStopScenarioFromCursorCommand = value;
            RaisePropertyChanged(() => AddStopScenarioFromCursorCommand);
        }
    }

    public CopyActiveObjectCommand CopyActiveObjectCommand
    {
        get { return _copyActiveObjectCommand; }
        set
        {
            _copyActiveObjectCommand = value;
            RaisePropertyChanged(() => CopyActiveObjectCommand);
        }
    }

    public DeleteScenarioCommand DeleteScenarioCommand
    {
        get { return _deleteScenarioCommand; }
        set
        {
            _deleteScenarioCommand = value;
            RaisePropertyChanged(() => DeleteScenarioCommand);
        }
    }

    public EditObjectCommand EditObjectCommand
    {
        get { return _editObjectCommand; }
        set
        {
            _editObjectCommand = value;
            RaisePropertyChanged(() => EditObjectCommand);
        }
    }

    public PasteActiveObjectCommand PasteActiveObjectCommand
    {
        get { return _pasteActiveObjectCommand; }
        set
        {
            _pasteActiveObjectCommand = value;
            RaisePropertyChanged(() => PasteActiveObjectCommand);
        }
    }

    /// <summary>
    /// Renames an object as the timeline's name editor asks; replaced after each run.
    /// </summary>
    public RenameActiveObjectAction RenameActiveObjectAction
    {
        get { return _renameActiveObjectAction; }
        set
        {
            _renameActiveObjectAction = value;
            RaisePropertyChanged(() => RenameActiveObjectAction);
        }
    }

    /// <summary>
    /// MoveUpCommand and MoveDownCommand are read-only, so the instances created in the constructor
    /// last for the life of this object.
    /// </summary>
    public RelayCommand MoveUpCommand
    {
        get { return _moveUpCommand; }
    }

    public RelayCommand MoveDownCommand
    {
        get { return _moveDownCommand; }
    }

    /// <summary>
    /// Unlike the stored commands, this getter builds a new RenameActiveObjectCommand from the
    /// current Model on each read, so two reads never return the same instance and a reassigned
    /// Model is picked up.
    /// </summary>
    public RenameActiveObjectCommand RenameActiveObjectCommand
    {
        get { return new RenameActiveObjectCommand(Model); }
    }

    /// <summary>
    /// Also built fresh from the current Model on every read, like RenameActiveObjectCommand.
    /// </summary>
    public SwitchActiveObjectLockCommand SwitchActiveObjectLockCommand
    {
        get { return new SwitchActiveObjectLockCommand(Model); }
    }

    /// <summary>
    /// Also built fresh from the current Model on every read.
    /// </summary>
    public DeleteCommand DeleteCommand
    {
        get { return new DeleteCommand(Model); }
    }

    /// <summary>
    /// Setting Model raises no change notification and does not rebuild the commands held in
    /// fields, which stay bound to the constructor's model; only the three computed command
    /// properties follow a new value.
    /// </summary>
    public MarkupTimelineModel Model { get; set; }

    #endregion Properties
}
