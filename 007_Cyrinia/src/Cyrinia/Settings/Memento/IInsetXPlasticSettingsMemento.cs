using System.ComponentModel;

namespace Cyrinia.Settings.Memento;

public interface IInsetXPlasticSettingsMemento : INotifyPropertyChanged
{
    double TrueEWCoeff { get; }
    double? EWCoeff { get; set; }
    double TrueExtrusionMultiplierP { get; }
    double? ExtrusionMultiplierP { get; set; }
    int TrueSpeed { get; }
    int? Speed { get; set; }
    void SetDefault();
}
