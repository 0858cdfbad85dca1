using System.ComponentModel;
using System.Collections.Generic;
using Cyrinia.Settings.Entities.Infill;

namespace Cyrinia.Settings.Memento;

public interface ILayupRule : INotifyPropertyChanged
{
    bool TrueUseLayupRules { get; }
    bool? UseLayupRules { get; set; }
    bool TrueGenerateFiberPerimeters { get; }
    bool? GenerateFiberPerimeters { get; set; }
    bool TrueGenerateFiberInfill { get; }
    bool? GenerateFiberInfill { get; set; }
    int TrueInset0Count { get; }
    int? Inset0Count { get; set; }
    int TrueInsetXPOnlyCount { get; }
    int? InsetXPOnlyCount { get; set; }
    int TrueOuterPlasticWhenFiberCount { get; }
    int? OuterPlasticWhenFiberCount { get; set; }
    int TrueInnerPlasticWhenFiberCount { get; }
    int? InnerPlasticWhenFiberCount { get; set; }
    int TrueInsetFOuterCount { get; }
    int? InsetFOuterCount { get; set; }
    int TrueInsetFInnerCount { get; }
    int? InsetFInnerCount { get; set; }
    int TrueInfillCPercent { get; }
    int? InfillCPercent { get; set; }
    FiberInfillType TrueFiberInfillType { get; }
    FiberInfillType? FiberInfillType { get; set; }
    string AngleList { get; set; }
    int TrueRombicGridFirstRibAngle { get; }
    int? RombicGridFirstRibAngle { get; set; }
    int TrueRombicGridSecondRibAngle { get; }
    int? RombicGridSecondRibAngle { get; set; }
    int TrueRombicGridDensity { get; }
    int? RombicGridDensity { get; set; }
    int TrueIsogridOrientation { get; }
    int? IsogridOrientation { get; set; }
    int TrueIsogridDensity { get; }
    int? IsogridDensity { get; set; }
    int TrueAnisogridOrientation { get; }
    int? AnisogridOrientation { get; set; }
    int TrueAnisogridAngleBetweenMainRibs { get; }
    int? AnisogridAngleBetweenMainRibs { get; set; }
    int TrueAnisogridDensity { get; }
    int? AnisogridDensity { get; set; }
    void SetDefault();
    bool CheckAngleList();
    List<int> GetTrueAngles();
}
