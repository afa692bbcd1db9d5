using System.Windows.Input;
using VideoEditor.Commands;
using VideoEditor.UI.PropertyDialogs;

namespace VideoEditor
{
    /// <summary>
    /// The property windows of the active objects and the project's properties and marker.
    /// </summary>
    public sealed partial class MainWindowModel
    {
        private void InitializeDialogs()
        {
            PropertyDialogModel = new PropertyDialogModel(this);
            ChangeProjectSettingsCommand = new ChangeProjectSettingsCommand(this);
            InitializeMarkerCommands();
        }

        public PropertyDialogModel PropertyDialogModel { get; private set; }

        public ICommand ChangeProjectSettingsCommand { get; private set; }
    }
}
