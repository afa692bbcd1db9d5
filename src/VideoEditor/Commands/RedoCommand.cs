/*
 * Redo command: pauses playback if there is a model, then redoes the last undone action on the
 * main window's ActionManager. It is enabled only while that manager can redo.
 */
namespace VideoEditor.Commands
{
    public sealed class RedoCommand : EditorCommand<MainWindowModel>
    {
        #region ctor
        public RedoCommand(MainWindowModel model) : base(model)
        {
        }
        #endregion ctor
    
        public override void Execute(object parameter)
        {
            if (Model != null)
            {
                Model.PauseVideo();
            }
            
            // CanRedo is checked again because Execute can be called without a prior CanExecute.
            if (Model.ActionManager.CanRedo)
            {
                Model.ActionManager.Redo();                
            }
        }

        public override bool CanExecute(object parameter)
        {
            if (Model == null || Model.ActionManager == null)
            {
                return false;
            }
            return Model.ActionManager.CanRedo;
        }
    }
}
