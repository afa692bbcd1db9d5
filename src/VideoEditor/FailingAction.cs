/*
 * Undo-framework action that says it can always run and always be undone, yet throws
 * AccessViolationException with a fixed message from both execute and undo.
 */
using System;

using GuiLabs.Undo;

namespace VideoEditor
{
    public sealed class FailingAction : AbstractAction
    {
        public override bool CanExecute()
        {
            return true;
        }

        public override bool CanUnExecute()
        {
            return true;
        }

        protected override void ExecuteCore()
        {
            throw new AccessViolationException(ReservedStatics.blo("fPJ\u001FLWPJS[Q\u0018K\u001F]Z\u001FWZMZ\u001E"));
        }

        protected override void UnExecuteCore()
        {
            throw new AccessViolationException(ReservedStatics.blo("fPJ\u001FLWPJS[Q\u0018K\u001F]Z\u001FWZMZ\u001E"));
        }
    }
}
