/*
 * Holds one flag saying whether infill is generated, and tells bound listeners whenever it is set.
 * Setting Generate stores the value, then raises PropertyChanged with the caller's name. Two
 * instances are equal only when their runtime types match exactly and their flags agree.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Cyrinia.Settings.Memento;

[ExcludeFromCodeCoverage]
public class InfillSettingsMemento: IInfillSettingsMemento, INotifyPropertyChanged
{
    private bool _generate;

    public bool Generate
    {
        get => _generate;
        // The event fires on every assignment, even when the value is unchanged; the caller-name
        // attribute fills in "Generate".
        set { _generate = value; EventRaiser(); }
    }

    /// <summary>
    /// Copy memento
    /// </summary>
    /// <param name="memento">Memento to copy</param>
    public InfillSettingsMemento(IInfillSettingsMemento memento)
    {
    }

    /// <inheritdoc />
    public InfillSettingsMemento()
    {
    }
    
    #region Property Changed

    /// <inheritdoc />
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Raise changed event.
    /// </summary>
    /// <param name="propertyName">Automatically passes name of caller.</param>
    private void EventRaiser([CallerMemberName] string? propertyName = null)
    {
        // When nobody has subscribed, the null-conditional call raises nothing.
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion

    /// <summary>
    /// Sets the class settings to default
    /// </summary>
    public void SetDefault()
    {
    }


    protected bool Equals(InfillSettingsMemento other)
    {
        return _generate == other._generate;
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        // An exact type match is required, so a subclass instance with the same flag is not equal.
        if (obj.GetType() != GetType()) return false;
        return Equals((InfillSettingsMemento) obj);
    }
}
