using System;

namespace GUI.Annotations
{
  /// <summary>
  /// Marks a parameter, field or result that is never null (code annotation, as the other annotations here).
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
                  AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
  public sealed class NotNullAttribute : Attribute
  {
  }
}
