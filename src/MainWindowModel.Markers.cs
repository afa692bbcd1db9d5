using System.Windows.Input;

namespace VideoEditor
{
    /// <summary>
    /// The selection of the project's hotspot marker.
    /// </summary>
    public sealed partial class MainWindowModel
    {
        private void InitializeMarkerCommands()
        {
            ShowSelectMarkerCommand = new ShowSelectMarkerCommand(this);
        }

        public ICommand ShowSelectMarkerCommand { get; private set; }
    }
}
