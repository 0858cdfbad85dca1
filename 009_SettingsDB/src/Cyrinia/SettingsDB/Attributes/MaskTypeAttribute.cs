namespace Cyrinia.SettingsDB.Attributes;

using global::Cyrinia.SettingsDB.Enums;
using System;

/// <summary>
/// Атрибут для обозначения типа маски у свойства
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class MaskTypeAttribute : Attribute
{
  /// <summary>
  /// Тип маски
  /// </summary>
  public MaskType ValueMaskType { get; set; }

  /// <summary>
  /// Конструктор по умолчанию
  /// </summary>
  /// <param name="valueType">Тип маски</param>
  public MaskTypeAttribute(MaskType valueType)
  {
    ValueMaskType = valueType;
  }
}
