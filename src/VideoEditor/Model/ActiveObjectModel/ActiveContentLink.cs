/*
 * Holds a link's type, value and target as plain properties; unlike the sidebar's settings,
 * changing them raises no property-change notification.
 */
namespace VideoEditor.Model.ActiveObjectModel
{
    /// <summary>
    /// A hotspot's link: where a click leads.
    /// </summary>
    public sealed class ActiveContentLink : ActiveContent
    {
        private string _linkValue = string.Empty;

        public ActiveContentLinkType LinkType { get; set; }

        public string LinkValue
        {
            get { return _linkValue; }
            set { _linkValue = value; }
        }

        public ActiveContentLinkTarget LinkTarget { get; set; }
    }
}
