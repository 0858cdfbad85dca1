using System.ComponentModel;

namespace Cyrinia.Settings.Memento;

public interface IInset0PlasticSettingsMemento : INotifyPropertyChanged
{
    int TrueInset0PrintOrder { get; }
    int Inset0PrintOrder { get; set; }
    double TrueEWCoeff { get; }
    double? EWCoeff { get; set; }
    double TrueExtrusionMultiplierP { get; }
    double? ExtrusionMultiplierP { get; set; }
    int TrueSpeed { get; }
    int? Speed { get; set; }
    double TrueOuterContourExpansion { get; }
    double? OuterContourExpansion { get; set; }
    double TrueHolesExpansion { get; }
    double? HolesExpansion { get; set; }
    void SetDefault();
}
