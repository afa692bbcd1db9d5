namespace VideoEditor.Properties
{
  /// <summary>
  /// Hidden-string helper of the registration code. The texts it hides stay hidden: it returns the
  /// text it is given and decodes nothing.
  /// </summary>
  internal static class StaticHelpers
  {
    public static string avo(string text)
    {
      return text;
    }
  }
}
