namespace VideoEditor.Properties
{
  /// <summary>
  /// The licence validator RegistrationManager holds; no code calls a member of it.
  /// </summary>
  internal sealed class LicenseValidator
  {
  }
}
