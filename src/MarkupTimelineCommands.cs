// ReSharper disable InconsistentNaming

using VideoEditor.Commands.Timeline;
using VideoEditor.Components.MarkupTimeline;
using VideoEditor.UI.Service;

public sealed class MarkupTimelineCommands : ViewModelBase
{
    #region Fields (16)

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
    private RelayCommand _relayCommandA;
    private PasteActiveObjectCommand _pasteActiveObjectCommand;
    private RenameActiveObjectAction _renameActiveObjectAction;
    private RelayCommand _relayCommandB;

    #endregion Fields

    #region Constructors (1)

    public MarkupTimelineCommands(MarkupTimelineModel model)
    {
        Model = model;
    }

    #endregion Constructors

    #region Properties (2)

    public DeleteCommand DeleteCommand
    {
        get { return new DeleteCommand(Model); }
    }

    public MarkupTimelineModel Model { get; set; }

    #endregion Properties
}
