using System;
using GuiLabs.Undo;
using VideoEditor.Model;

namespace VideoEditor.Commands
{
    /// <summary>
    /// Action for handling actions inside the ActiveObjectOnTimeCommand
    /// </summary>
    public class ActionCommand : AbstractAction
    {
        /// <summary>
        /// Always returns true
        /// </summary>
        /// <returns>True</returns>
        public override bool CanExecute()
        {
            return true;
        }

        /// <summary>
        /// Always returns true
        /// </summary>
        /// <returns>True</returns>
        public override bool CanUnExecute()
        {
            return true;
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        /// <exception cref="AccessViolationException"><c>AccessViolationException</c> - Thrown every time.</exception>
        protected override void ExecuteCore()
        {
            // This action is only used to group other actions, so running it on its own is treated
            // as an error.
            throw new AccessViolationException("You shouldn't be here!");
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        /// <exception cref="AccessViolationException"><c>AccessViolationException</c> - Thrown every time.</exception>
        protected override void UnExecuteCore()
        {
            throw new AccessViolationException("You shouldn't be here!");
        }
    }
}
