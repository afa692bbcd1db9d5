using VideoEditor.Log;

namespace VideoEditor
{
    /// <summary>
    /// The project folder kept in the program's settings.
    /// </summary>
    public sealed partial class MainWindowModel
    {
        /// <summary>
        /// The folder a project was last saved to.
        /// </summary>
        public string LastProjectFolder
        {
            get { return SettingsProject.Instance.LastSavePath; }
        }
    }
}
