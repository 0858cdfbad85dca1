using global::Cyrinia.LM.Enums;
using System;

namespace Cyrinia.SettingsDB.Attributes;

/// <summary>
/// Атрибут для обозначения свойства Editionв конкретном режиме работы
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class EditionAttribute : Attribute
{
  /// <summary>
  /// Значении режима
  /// </summary>
  public Edition ValueEdition { get; set; }

  /// <summary>
  /// Конструктор по умолчанию
  /// </summary>
  /// <param name="valueEdition">Значении режима</param>
  public EditionAttribute(Edition valueEdition)
  {
    // The edition is stored as given. The attribute may be placed only on properties, once per
    // property.
    ValueEdition = valueEdition;
  }
}
