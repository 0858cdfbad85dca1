using System.ComponentModel;

namespace Cyrinia.Settings.Memento;

public interface ISkirtSettingsMemento : INotifyPropertyChanged
{
    double TrueExtrusionMultiplierP { get; }
    double? ExtrusionMultiplierP { get; set; }
    double TrueDistance { get; }
    double? Distance { get; set; }
    int TrueLoops { get; }
    int? Loops { get; set; }
    void SetDefault();
}
