/*
 * Three exit outcomes. No is zero and therefore the default value.
 */
namespace VideoEditor
{
    public enum ExitResult
    {
        No,
        Yes,
        Error
    }
}
