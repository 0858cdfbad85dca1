using System.ComponentModel;

namespace Cyrinia.Settings.Memento;

public interface IInfillXFiberSolidSettingsMemento : INotifyPropertyChanged
{
    double TrueEW { get; }
    double? EW { get; set; }
    double TrueExtrusionFiberRegularPercent { get; }
    double? ExtrusionFiberRegularPercent { get; set; }
    double TrueSpeedCoefficient { get; }
    double? SpeedCoefficient { get; set; }
    double TrueMinSegmentLength { get; }
    double? MinSegmentLength { get; set; }
    double TrueExtendIntoPerimeters { get; }
    double? ExtendIntoPerimeters { get; set; }
    void SetDefault();
}
