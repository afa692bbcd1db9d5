using VideoEditor.Model.ActiveObjectModel;
using VideoEditor.UI.Service;

namespace VideoEditor
{
    /// <summary>
    /// The choice of the kind of object to add; the command that shows the view sets OkCommand and
    /// CancelCommand.
    /// </summary>
    public sealed class SelectObjectTypeViewModel : ViewModelBase
    {
        private RelayCommand _cancelCommand;
        private bool _isOnTimeObject;
        private RelayCommand _okCommand;
        private ActiveObjectType _selectedType = ActiveObjectType.Popup;

        /// <summary>
        /// An on-time object cannot be a link.
        /// </summary>
        public bool IsOnTimeObject
        {
            get { return _isOnTimeObject; }
            set
            {
                _isOnTimeObject = value;
                OnPropertyChanged(() => IsOnTimeObject);
            }
        }

        public ActiveObjectType SelectedType
        {
            get { return _selectedType; }
            set
            {
                _selectedType = value;
                OnPropertyChanged(() => SelectedType);
            }
        }

        public RelayCommand OkCommand
        {
            get { return _okCommand; }
            set
            {
                _okCommand = value;
                OnPropertyChanged(() => OkCommand);
            }
        }

        public RelayCommand CancelCommand
        {
            get { return _cancelCommand; }
            set
            {
                _cancelCommand = value;
                OnPropertyChanged(() => CancelCommand);
            }
        }
    }
}
