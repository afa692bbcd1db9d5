/*
 * Deletes the selected markup item as one undoable step, together with deleting its active object.
 * Execute keeps the selected item. Inside one transaction it records this action and the model's
 * external DeleteActiveObjectCommand, so the two are grouped. A fresh instance then replaces this
 * one on the model. Undo adds the stored item back and raises a selection change for it.
 */
using System;
using System.Windows.Input;

using GuiLabs.Undo;
using VideoEditor.Components.Markup.Components.ViewModel;

using Editor.shared.Annotations;

namespace VideoEditor.Components.Markup.Components.Commands
{
    public sealed class DeleteMarkupCommand : AbstractAction, ICommand 
    {
        private readonly MarkupControlViewModel _model;
        /// <summary>
        /// True until the first successful ExecuteCore. Only that first run requires a current
        /// selection; later runs, such as a redo, remove the stored item without checking.
        /// </summary>
        private bool _runOnce = true;
        private MarkupItem _deletedItem;

        public DeleteMarkupCommand(MarkupControlViewModel model)
        {
            _model = model;
        }

        private ActionManager ActionManager
        {
            get
            {
                return _model.ActionManager;
            }
        }

        private MarkupMapViewModel MapViewModel
        {
            get
            {
                return _model.MarkupMapViewModel;
            }
        }

        public void Execute(object parameter)
        {
            if (MapViewModel.SelectedMarkupItem == null)
            {
                return;
            }
            // Kept in a field because undo and redo act on this item, not on whatever is selected
            // later.
            _deletedItem = MapViewModel.SelectedMarkupItem;
            
            // The using block closes the transaction, so both recorded actions are grouped into
            // one unit.
            using (Transaction.Create(ActionManager, false))
            {
                ActionManager.RecordAction(this);
                ActionManager.RecordAction(_model.ExternalCommands.DeleteActiveObjectCommand);
            }
            // This instance now sits in the undo history, so the model gets a new one for the next
            // delete.
            _model.DeleteMarkupCommand = new DeleteMarkupCommand(_model);
        }

       
        #region ICommand Members

        [CanBeNull]
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Always enabled; Execute itself returns when nothing is selected.
        /// </summary>
        bool ICommand.CanExecute(object parameter)
        {
            return true;
        }

        #endregion ICommand Members

        protected override void ExecuteCore()
        {
            if (_runOnce)
            {
                if (MapViewModel.SelectedMarkupItem == null)
                {
                    return;
                }
                MapViewModel.RemoveItem(_deletedItem);
                _runOnce = false;
            }
            else
            {
                MapViewModel.RemoveItem(_deletedItem);
            }
        }

        protected override void UnExecuteCore()
        {
            // Null when Execute returned early, in which case there is nothing to restore.
            if (_deletedItem == null)
            {
                return;
            }
            MapViewModel.AddItem(_deletedItem);
            // Selected again, as before the delete, so a redo deletes this object once more.
            _model.RaiseSelectedItemChanged(_deletedItem);
        }
    }
}
