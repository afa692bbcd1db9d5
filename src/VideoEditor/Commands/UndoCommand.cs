/*
 * Pauses playback and undoes the last recorded action. It is enabled only while the action manager
 * reports something to undo.
 */
using VideoEditor.Model;

namespace VideoEditor.Commands
{
    public sealed class UndoCommand : EditorCommand<MainWindowModel>
    {
        public UndoCommand(MainWindowModel model)
            : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            if (Model != null)
            {
                Model.PauseVideo();
            }
            // CanUndo is checked again because Execute can be called without a prior CanExecute
            // check.
            if (Model.ActionManager.CanUndo)
                Model.ActionManager.Undo();
        }

        public override bool CanExecute(object parameter)
        {
            // Before the model or its action manager exists, the command is disabled.
            if (Model == null || Model.ActionManager == null)
                return false;

            return Model.ActionManager.CanUndo;
        }
    }
}
