/*
 * Three link target options; None is 0 and therefore the default value.
 */
namespace VideoEditor.Model.ActiveObjectModel
{
    public enum ActiveContentLinkTarget
    {
        None,
        Blank,
        Self
    }
}
