/*
 * Declares a two-valued choice, Vertical (0) or Horizontal (1), numbered implicitly.
 */
namespace VideoEditor.Common
{
    public enum CodingType
    {
        Vertical,
        Horizontal,
    }
}
