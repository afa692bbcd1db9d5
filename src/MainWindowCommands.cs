using System.Windows.Input;

namespace VideoEditor
{
    /// <summary>
    /// The newer object commands of the main window (MainWindowModel.Commands; the markup timeline
    /// reaches them as MainCommands). Each command puts a fresh instance in its place after its
    /// first run, as it stays in the undo history; the change is told to the bindings.
    /// </summary>
    public sealed class MainWindowCommands : ViewModelBase
    {
        private ICommand _addActiveObjectCommand;
        private ICommand _addOnTimeObjectCommand;
        private ICommand _deleteActiveObjectCommand;

        /// <summary>
        /// Adds a hotspot for the markup item given as the parameter.
        /// </summary>
        public ICommand AddActiveObjectCommand
        {
            get { return _addActiveObjectCommand; }
            set
            {
                _addActiveObjectCommand = value;
                RaisePropertyChanged(() => AddActiveObjectCommand);
            }
        }

        public ICommand AddOnTimeObjectCommand
        {
            get { return _addOnTimeObjectCommand; }
            set
            {
                _addOnTimeObjectCommand = value;
                RaisePropertyChanged(() => AddOnTimeObjectCommand);
            }
        }

        /// <summary>
        /// Deletes the active object given as the parameter, or else the selected one.
        /// </summary>
        public ICommand DeleteActiveObjectCommand
        {
            get { return _deleteActiveObjectCommand; }
            set
            {
                _deleteActiveObjectCommand = value;
                RaisePropertyChanged(() => DeleteActiveObjectCommand);
            }
        }
    }
}
