using VideoEditor.Commands;

namespace VideoEditor
{
    /// <summary>
    /// The preview command, which reads the licence state (VideoEditorData); this file joins the
    /// build with it.
    /// </summary>
    public sealed partial class MainWindowModel
    {
        partial void InitializePreview()
        {
            PreviewCommand = new PreviewCommand(this);
        }
    }
}
