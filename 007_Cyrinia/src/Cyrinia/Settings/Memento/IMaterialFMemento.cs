using System;
using System.ComponentModel;

namespace Cyrinia.Settings.Memento;

/// <summary> A fibre material of the legacy settings. </summary>
public interface IMaterialFMemento : ISettingsMemento, INotifyPropertyChanged
{
    Guid? GUID { get; set; }
    string FiberType { get; set; }
    string Description { get; set; }

    double? FiberDiameter { get; set; }
    double TrueFiberDiameter { get; }

    int? ExtraSpeedF { get; set; }
    int TrueExtraSpeedF { get; }

    double? ZHopF { get; set; }
    double TrueZHopF { get; }

    double? ZHopFPauseAdhesion { get; set; }
    double TrueZHopFPauseAdhesion { get; }

    double? EndPolygonEmptyDistanceMM { get; set; }
    double TrueEndPolygonEmptyDistanceMM { get; }

    bool? DoPlasticRetract { get; set; }
    bool TrueDoPlasticRetract { get; }

    int? FanSpeed { get; set; }
    int TrueFanSpeed { get; }

    double? LinearDensity { get; set; }
    double TrueLinearDensity { get; }

    double? CostPerSpool { get; set; }
    double TrueCostPerSpool { get; }

    double? LengthPerSpool { get; set; }
    double TrueLengthPerSpool { get; }

    int? Version { get; set; }
    int TrueVersion { get; }

    bool? IsBelmetoApproved { get; set; }
    bool TrueIsBelmetoApproved { get; }
}
