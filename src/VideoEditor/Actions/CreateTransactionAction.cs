/*
 * Wraps an undo transaction: the constructor opens a Transaction on the inherited ActionManager,
 * and the private CurrentTransaction property only reads it back.
 */
using GuiLabs.Undo;

namespace VideoEditor.Actions
{
    public sealed class CreateTransactionAction : EditorAction
    {
        private readonly Transaction _currentTransaction;

        public CreateTransactionAction(ActionManager actionManager, bool delayed = false) : base(actionManager)
        {
             // ActionManager here is the inherited member, not the constructor parameter. The base
             // constructor runs before this line, so it is already set.
             _currentTransaction = Transaction.Create(ActionManager, delayed);            
        }

        private Transaction CurrentTransaction
        {
            get
            {
                return _currentTransaction;
            }
        }

    }
}
