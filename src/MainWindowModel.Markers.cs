using System.Windows.Input;

namespace VideoEditor
{
    /// <summary>
    /// The selection of the project's hotspot marker. SelectMarkerWindow is declared in
    /// CommandManagerFacade.cs, beside commands that need the markup and timeline models; this file
    /// joins the build with it.
    /// </summary>
    public sealed partial class MainWindowModel
    {
        partial void InitializeMarkerCommands()
        {
            ShowSelectMarkerCommand = new ShowSelectMarkerCommand(this);
        }

        public ICommand ShowSelectMarkerCommand { get; private set; }
    }
}
