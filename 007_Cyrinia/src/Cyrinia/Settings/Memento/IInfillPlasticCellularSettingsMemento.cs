/*
 * Cellular infill overrides for EWCoeff, extrusion multiplier, speed, pattern type, starting angle
 * and angle step, each as a nullable settable value with a non-nullable True getter, plus
 * SetDefault.
 */
using System.ComponentModel;
using Cyrinia.Settings.Entities.Infill;

namespace Cyrinia.Settings.Memento;

public interface IInfillPlasticCellularSettingsMemento : INotifyPropertyChanged
{
    double? EWCoeff { get; set; }
    double TrueEWCoeff { get;}
        
    double? ExtrusionMultiplierP { get; set; }
    double TrueExtrusionMultiplierP { get;}
        
    int? Speed { get; set; }
    int TrueSpeed { get;}
        
    /// <summary>
    /// InfillCType uses the InfillType enum, which is why Cyrinia.Settings.Entities.Infill is
    /// imported; IInfillPlasticCellularSettings exposes a value of the same enum as CellularType.
    /// </summary>
    InfillType? InfillCType { get; set; }
    InfillType TrueInfillCType { get; }
        
    double? StartingAngle { get; set; }
    double TrueStartingAngle { get;}
        
    double? AngleStep { get; set; }
    double TrueAngleStep { get;}
        
    void SetDefault();
}
