using System.Configuration;

namespace VideoEditor.Properties
{
  /// <summary>The application's user settings.</summary>
  public sealed class Settings : ApplicationSettingsBase
  {
    private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

    public static Settings Default
    {
      get { return defaultInstance; }
    }

    /// <summary>Section of the program's XML settings that holds the editor's options (the root when empty).</summary>
    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string EditProjectFilePath
    {
      get { return (string)this["EditProjectFilePath"]; }
      set { this["EditProjectFilePath"] = value; }
    }
  }
}
