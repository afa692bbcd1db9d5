/*
 * Values are explicit and skip 3, so a cast integer 3 maps to no named member.
 */
namespace VideoEditor.Model.ActiveObjectModel
{
    public enum ActiveContentLinkType
    {
        Avs = 0,
        Url = 1,
        Scenario = 2,
        Frame = 4,
        Object = 5
    }
}
