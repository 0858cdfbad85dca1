/*
 * Database-facing view of a value: the base and override values as objects, plus setters that take
 * another IValueDB.
 */
namespace Cyrinia.SettingsDB.ValueGeneric;

public interface IValueDB
{
    object BaseValueObject { get; }
    
    object OverrideValue { get; }
    
    void SetBaseValue(IValueDB newValue);

    void SetTotalValue(IValueDB newValue);
}
