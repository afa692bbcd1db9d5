/*
 * Base for undoable editor actions on the undo library's AbstractAction. It keeps the
 * ActionManager given at construction so that subclasses can reach it.
 */
using GuiLabs.Undo;

namespace VideoEditor.Actions
{
    public abstract class EditorAction : AbstractAction
    {
        private readonly ActionManager _actionManager;

        public EditorAction(ActionManager actionManager)
        {
            _actionManager = actionManager;
        }

        public ActionManager ActionManager
        {
            get { return _actionManager; }
        }
    }
}
