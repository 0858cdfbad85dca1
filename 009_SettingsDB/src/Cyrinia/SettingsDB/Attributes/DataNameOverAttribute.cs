namespace Cyrinia.SettingsDB.Attributes;

/// <summary>
/// Атрибут имени поля в таблице для свойств, которые ссылаются на объекты
/// </summary>
public  class DataNameOverAttribute : ValueAttributeString
{
  /// <summary>
  /// Атрибут имени поля в таблице для свойств, которые ссылаются на объекты
  /// </summary>
  /// <param name="value">Значение</param>
    public DataNameOverAttribute(string value) : base(value)
  {
  }
}
