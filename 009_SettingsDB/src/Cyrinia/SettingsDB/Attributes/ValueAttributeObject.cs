using System;

namespace Cyrinia.SettingsDB.Attributes;

/// <summary>
/// Атрибут, который может быть использован для значения параметра.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public abstract class ValueAttributeObject : Attribute
{
  /// <summary>
  /// Значение атрибута для поля.
  /// </summary>
  public object Value { get; set; }

  /// <summary>
  /// Атрибут, который может быть использован для значения параметра.
  /// </summary>
  /// <param name="value">Значение</param>
  public ValueAttributeObject(object value)
  {
    // Min, max and default attributes inherit the property-only usage. The value, null included,
    // is kept as given.
    Value = value;
  }
}
