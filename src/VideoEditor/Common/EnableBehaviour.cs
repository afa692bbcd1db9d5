/*
 * Declares four implicitly numbered behaviours, from None (0) through Static (3).
 */
namespace VideoEditor.Common
{
	public enum EnableBehaviour
	{
		None,
		OnClick,
		OnHover,
		Static
	}
}
