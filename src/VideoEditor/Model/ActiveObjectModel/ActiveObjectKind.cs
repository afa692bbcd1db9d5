/*
 * OnTime is 0 and HotSpot is 1, matching MarkupType member for member.
 */
namespace VideoEditor.Model.ActiveObjectModel
{
    public enum ActiveObjectKind
    {
        OnTime,
        HotSpot
    }
}
