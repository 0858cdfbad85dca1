/*
 * Brim overrides for EWCoeff, extrusion multiplier and loop count, each a nullable settable value
 * paired with a non-nullable True getter, plus SetDefault; implementations report changes through
 * PropertyChanged.
 */
using System.ComponentModel;

namespace Cyrinia.Settings.Memento;

public interface IBrimSettingsMemento : INotifyPropertyChanged
{
    double? EWCoeff { get; set; }
    double TrueEWCoeff { get;}
        
    double? ExtrusionMultiplierP { get; set; }
    double TrueExtrusionMultiplierP { get;}
        
    int? Loops { get; set; }
    int TrueLoops { get;}
        
    /// <summary>
    /// SetDefault takes no arguments, and its effect on each nullable property is left to the
    /// implementation.
    /// </summary>
    void SetDefault();
}
