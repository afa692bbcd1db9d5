/*
 * Declares three outcomes, No (0), Yes (1) and Error (2), numbered implicitly.
 */
namespace VideoEditor.Update
{
	public enum UpdatesStatus
	{
		No,
		Yes,
		Error
	}
}
