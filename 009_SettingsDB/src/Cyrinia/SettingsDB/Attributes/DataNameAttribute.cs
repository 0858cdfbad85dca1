namespace Cyrinia.SettingsDB.Attributes;

/// <summary>
/// Атрибут имени поля в таблице
/// </summary>
public class DataNameAttribute : ValueAttributeString
{
  /// <summary>
  /// Атрибут имени поля в таблице
  /// </summary>
  /// <param name="value">Значение</param>
  public DataNameAttribute(string value) : base(value)
  {
  }
}
