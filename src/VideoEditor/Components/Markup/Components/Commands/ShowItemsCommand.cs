/*
 * Executing the command calls ShowItem on each markup item in the view model's item container, and
 * CanExecute always returns true, so the command is enabled for any parameter.
 */
using System;
using System.Windows.Input;
using VideoEditor.Components.Markup.Components.ViewModel;


namespace VideoEditor.Components.Markup.Components.Commands
{
    public sealed class ShowItemsCommand : ICommand
    {
        private readonly MarkupMapViewModel _model;

        public ShowItemsCommand(MarkupMapViewModel model)
        {
            _model = model;
        }

        public void Execute(object parameter)
        {
            // The parameter is ignored, and an empty container does nothing.
            foreach (MarkupItem item in _model.MarkupItemContainer.Items)
                item.ShowItem();
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
