using System.ComponentModel;

namespace Cyrinia.Settings.Memento;

public interface IInsetXFiberSettingsMemento : INotifyPropertyChanged
{
    double TrueEW { get; }
    double? EW { get; set; }
    double TrueExtrusionFiberRegularPercent { get; }
    double? ExtrusionFiberRegularPercent { get; set; }
    double TrueSpeedCoefficient { get; }
    double? SpeedCoefficient { get; set; }
    void SetDefault();
}
