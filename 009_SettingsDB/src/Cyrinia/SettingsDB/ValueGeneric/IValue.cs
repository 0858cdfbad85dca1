/*
 * A value wrapper with an enabled flag, reset to base in plain or silent form, change fixing, and
 * override state.
 */
using System.ComponentModel;

namespace Cyrinia.SettingsDB.ValueGeneric;

public interface IValue : ICloneable, INotifyPropertyChanged
{
    bool IsEnabled { get; set; }

    void ResetToBase();
    
    void SilentResetToBase();
    
    void FixChanges();

    /// <summary>
    /// Declared with new, so it hides object.Equals, and calls made through IValue bind to this
    /// member.
    /// </summary>
    new bool Equals(object obj);

    bool HasOverride { get; }
    
    bool IsOverrideValue { get; }
}
