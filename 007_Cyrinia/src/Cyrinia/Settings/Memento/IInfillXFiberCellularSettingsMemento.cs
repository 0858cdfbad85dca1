using System.ComponentModel;
using Cyrinia.Settings.Entities.Infill;

namespace Cyrinia.Settings.Memento;

public interface IInfillXFiberCellularSettingsMemento : INotifyPropertyChanged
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
    AnisogridRibPlacement TrueAnisogridRibPlacement { get; }
    AnisogridRibPlacement? AnisogridRibPlacement { get; set; }
    void SetDefault();
}
