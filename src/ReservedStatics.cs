/// <summary>
/// Hidden-string helper. The texts the first commit hides stay hidden: each method returns the
/// text it is given and decodes nothing.
/// </summary>
public static class ReservedStatics
{
  public static string blo(string text)
  {
    return text;
  }

  public static string Decode(string text)
  {
    return text;
  }

  public static string DecryptString(string text)
  {
    return text;
  }
}
