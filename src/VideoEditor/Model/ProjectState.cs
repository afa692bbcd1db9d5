/*
 * Four project load states. NewProject is zero, so it is the default value.
 */
namespace VideoEditor.Model
{
    public enum ProjectState
    {
        NewProject,
        PartiallyLoaded,
        FullLoaded,
        LoadFailed
    }
}
