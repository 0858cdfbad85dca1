using System.ComponentModel;

namespace Cyrinia.Settings.Memento;

public interface IInfillPlasticSolidSettingsMemento : INotifyPropertyChanged
{
    double TrueEWCoeff { get; }
    double? EWCoeff { get; set; }
    double TrueExtrusionMultiplierP { get; }
    double? ExtrusionMultiplierP { get; set; }
    int TrueSpeed { get; }
    int? Speed { get; set; }
    double TrueExtendIntoPerimeter { get; }
    double? ExtendIntoPerimeter { get; set; }
    double TrueStartingAngle { get; }
    double? StartingAngle { get; set; }
    double TrueAngleStep { get; }
    double? AngleStep { get; set; }
    bool TrueDoThinSolidOnEdges { get; }
    bool? DoThinSolidOnEdges { get; set; }
    void SetDefault();
}
