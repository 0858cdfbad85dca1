using System.ComponentModel;

namespace Cyrinia.Settings.Memento;

public interface IOverhangInsetSettingsMemento : INotifyPropertyChanged
{
    bool TrueGenerateOverhangPerimeters { get; }
    bool? GenerateOverhangPerimeters { get; set; }
    double TruePerimetersFlowMultiplier { get; }
    double? PerimetersFlowMultiplier { get; set; }
    int TruePerimetersPrintSpeed { get; }
    int? PerimetersPrintSpeed { get; set; }
    void SetDefault();
}
