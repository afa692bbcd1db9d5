/*
 * Two behaviors: Click is 0 and therefore the default, Hover is 1.
 */
namespace VideoEditor.Model.ActiveObjectModel
{
    public enum ActiveContentEnableBehavior
    {
        Click,
        Hover
    }
}
