namespace Cyrinia.SettingsDB.Attributes;

/// <summary>
/// Атрибут для значения параметра, которое будет заполняться по умолчанию если не удалось привести его к нужному типу.
/// </summary>
public class DefaultAttribute : ValueAttributeObject
{
  /// <summary>
  /// Атрибут для значения параметра, которое будет заполняться по умолчанию если не удалось привести его к нужному типу.
  /// </summary>
  /// <param name="value">Значение</param>
  public DefaultAttribute(object value) : base(value)
  {
  }
}
