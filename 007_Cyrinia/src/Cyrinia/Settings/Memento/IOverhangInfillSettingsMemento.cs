using System.ComponentModel;

namespace Cyrinia.Settings.Memento;

public interface IOverhangInfillSettingsMemento : INotifyPropertyChanged
{
    bool TrueGenerateOverhangInfill { get; }
    bool? GenerateOverhangInfill { get; set; }
    bool TrueNeedOverrideFanSpeed { get; }
    bool? NeedOverrideFanSpeed { get; set; }
    double TrueInfillFlowMultiplier { get; }
    double? InfillFlowMultiplier { get; set; }
    int TrueInfillPrintSpeed { get; }
    int? InfillPrintSpeed { get; set; }
    int TrueInfillFanSpeed { get; }
    int? InfillFanSpeed { get; set; }
    void SetDefault();
}
