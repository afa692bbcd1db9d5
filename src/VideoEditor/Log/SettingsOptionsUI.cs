/*
 * Declares two languages, Russian (0) and English (1), numbered implicitly.
 */
namespace VideoEditor.Log
{
	public enum Language
	{
		Russian,
		English
	}
}
