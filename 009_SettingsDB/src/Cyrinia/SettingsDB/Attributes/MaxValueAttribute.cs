namespace Cyrinia.SettingsDB.Attributes;

/// <summary>
/// Атрибут максимального значения параметра.
/// </summary>
public class MaxValueAttribute : ValueAttributeObject
{
  /// <summary>
  /// Атрибут максимального значения параметра.
  /// </summary>
  /// <param name="value">Значение</param>
  public MaxValueAttribute(object value) : base(value)
  {
  }
}
