/*
 * Declares three implicitly numbered kinds: Content (0), Link (1) and Service (2).
 */
namespace VideoEditor.Common
{
	public enum ContentLinkType
	{
		Content,
		Link,
		Service
	}
}
