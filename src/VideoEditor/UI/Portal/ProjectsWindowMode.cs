/*
 * Two projects-window modes. Delete is zero and therefore the default value.
 */
namespace VideoEditor.UI.Portal
{
    public enum ProjectsWindowMode
    {
        Delete,
        Download
    }
}
