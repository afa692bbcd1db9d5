/*
 * Closes the undo manager's transaction that is currently recording. The constructor takes that
 * transaction, disposes it, and keeps it for CurrentTransaction. If the manager has no recording
 * transaction, the Dispose call throws.
 */
using GuiLabs.Undo;

namespace VideoEditor.Actions
{
    /// <summary>
    /// Closes current transaction.
    /// </summary>
    public sealed class CloseTransactionAction : EditorAction
    {
        private readonly Transaction _currentTransaction;

        public CloseTransactionAction(ActionManager actionManager)
            : base(actionManager)
        {
            _currentTransaction = actionManager.RecordingTransaction;
            _currentTransaction.Dispose();
        }

        public Transaction CurrentTransaction
        {
            get
            {
                return _currentTransaction;
            }
        }
    }
}
