using System.ComponentModel;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Settings.Memento;

public interface ISSMemento : INotifyPropertyChanged
{
    bool TrueGenerateTopInterface { get; }
    bool? GenerateTopInterface { get; set; }
    bool TrueGenerateBottomInterface { get; }
    bool? GenerateBottomInterface { get; set; }
    int TrueTopInterfaceLayerCount { get; }
    int? TopInterfaceLayerCount { get; set; }
    int TrueBottomInterfaceLayerCount { get; }
    int? BottomInterfaceLayerCount { get; set; }
    double TrueInterfaceExtrusionMultiplierP { get; }
    double? InterfaceExtrusionMultiplierP { get; set; }
    double TrueExtrusionMultiplierP { get; }
    double? ExtrusionMultiplierP { get; set; }
    bool TrueGenerateInternalSupport { get; }
    bool? GenerateInternalSupport { get; set; }
    int TrueShellLoopsCount { get; }
    int? ShellLoopsCount { get; set; }
    int TrueInterfaceShellLoopsCount { get; }
    int? InterfaceShellLoopsCount { get; set; }
    bool TrueDoAirGap { get; }
    bool? DoAirGap { get; set; }
    int TrueAirGapToUp { get; }
    int? AirGapToUp { get; set; }
    int TrueAirGapToBottom { get; }
    int? AirGapToBottom { get; set; }
    double TrueSelfSupportDistanceCoeff { get; }
    double? SelfSupportDistanceCoeff { get; set; }
    double TrueEWCoeff { get; }
    double? EWCoeff { get; set; }
    double TrueInterfaceEWCoeff { get; }
    double? InterfaceEWCoeff { get; set; }
    int TrueInfillPercent { get; }
    int? InfillPercent { get; set; }
    int TrueInterfaceInfillPercent { get; }
    int? InterfaceInfillPercent { get; set; }
    int TrueInfillStartingAngle { get; }
    int? InfillStartingAngle { get; set; }
    double TrueXYDistanceFromObject { get; }
    double? XYDistanceFromObject { get; set; }
    int TrueSpeed { get; }
    int? Speed { get; set; }
    int TrueInterfaceSpeed { get; }
    int? InterfaceSpeed { get; set; }
    SupportInfillType TrueCellularType { get; }
    SupportInfillType? CellularType { get; set; }
    InterfaceSupportInfillType TrueInterfaceCellularType { get; }
    InterfaceSupportInfillType? InterfaceCellularType { get; set; }
    void SetDefault();
}
