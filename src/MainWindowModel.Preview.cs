using VideoEditor.Commands;

namespace VideoEditor
{
    /// <summary>
    /// The preview command, which reads the licence state (VideoEditorData).
    /// </summary>
    public sealed partial class MainWindowModel
    {
        private void InitializePreview()
        {
            PreviewCommand = new PreviewCommand(this);
        }
    }
}
