/*
 * Three change outcomes. Pending is zero and therefore the default value.
 */
namespace VideoEditor
{
    public enum ProjectChange
    {
        Pending,
        Updated,
        Cancelled
    }
}
