using System;

namespace Editor.shared.Annotations
{
  /// <summary>Marks a value that may be null.</summary>
  [AttributeUsage(AttributeTargets.All)]
  public sealed class CanBeNullAttribute : Attribute
  {
  }

  /// <summary>Marks a member that is used without being referenced in code (bindings, reflection).</summary>
  [AttributeUsage(AttributeTargets.All)]
  public sealed class UsedImplicitlyAttribute : Attribute
  {
  }
}
