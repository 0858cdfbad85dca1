namespace Cyrinia.SettingsDB.Attributes;

/// <summary>
/// Атрибут минимального значения параметра.
/// </summary>
public class MinValueAttribute : ValueAttributeObject
{
  /// <summary>
  /// Атрибут минимального значения параметра.
  /// </summary>
  /// <param name="value">Значение</param>
  public MinValueAttribute(object value) : base(value)
  {
  }
}
