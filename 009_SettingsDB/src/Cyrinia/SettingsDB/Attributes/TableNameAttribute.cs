using System;

namespace Cyrinia.SettingsDB.Attributes;

/// <summary>
/// Атрибут для определения имени таблицы в базе данных для определенного датаресурса
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class TableNameAttribute : Attribute
{
  /// <summary>
  /// Имя таблицы
  /// </summary>
  public string ValueName { get; set; }

  /// <summary>
  /// Конструктор по умолчанию
  /// </summary>
  /// <param name="valueName">Имя таблицы</param>
  public TableNameAttribute(string valueName)
  {
    // The name is stored unchanged. This attribute may be placed only on classes, once per class.
    ValueName = valueName;
  }
}
