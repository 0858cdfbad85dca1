using System;

namespace Cyrinia.SettingsDB.Attributes;

/// <summary>
/// Атрибут, который может быть использован для строкового значения параметра.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public abstract class ValueAttributeString : Attribute
{
  /// <summary>
  /// Значение атрибута для поля.
  /// </summary>
  public string Value { get; set; }

  /// <summary>
  /// Атрибут, который может быть использован для строкового значения параметра.
  /// </summary>
  /// <param name="value">Значение</param>
  public ValueAttributeString(string value)
  {
    // Data name attributes inherit the property-only usage. The string is kept as given, including
    // null or empty.
    Value = value;
  }
}
