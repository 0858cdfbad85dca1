using System;
using System.Collections.Generic;
using System.ComponentModel;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Settings.Memento;

/// <summary> A printer of the legacy settings with its plastic and composite extruders. </summary>
public interface IPrinterMemento : ISettingsMemento, INotifyPropertyChanged
{
    Guid? GUID { get; set; }
    string Description { get; set; }
    string StartGCode { get; set; }
    string EndGCode { get; set; }
    List<IExtruderPMemento> ExtrudersP { get; set; }
    List<IExtruderPFMemento> ExtrudersPF { get; set; }

    int? TravelSpeedXY { get; set; }
    int TrueTravelSpeedXY { get; }

    int? TravelSpeedZ { get; set; }
    int TrueTravelSpeedZ { get; }

    double? Width { get; set; }
    double TrueWidth { get; }

    double? Length { get; set; }
    double TrueLength { get; }

    double? Height { get; set; }
    double TrueHeight { get; }

    double? HomeXPosition { get; set; }
    double TrueHomeXPosition { get; }

    double? HomeYPosition { get; set; }
    double TrueHomeYPosition { get; }

    double? HomeZPosition { get; set; }
    double TrueHomeZPosition { get; }

    bool? HasHeatedTable { get; set; }
    bool TrueHasHeatedTable { get; }

    double? TableHeatupSpeed { get; set; }
    double TrueTableHeatupSpeed { get; }

    double? AdditionalRetractMM { get; set; }
    double TrueAdditionalRetractMM { get; }

    bool? DoUnretractBeforeToolChange { get; set; }
    bool TrueDoUnretractBeforeToolChange { get; }

    double? OnChangeExtruderUpMM { get; set; }
    double TrueOnChangeExtruderUpMM { get; }

    bool? UseAccelerations { get; set; }
    bool TrueUseAccelerations { get; }

    int? Inset0Acceleration { get; set; }
    int TrueInset0Acceleration { get; }

    int? OthersAcceleration { get; set; }
    int TrueOthersAcceleration { get; }

    bool? UseJerks { get; set; }
    bool TrueUseJerks { get; }

    int? Inset0Jerk { get; set; }
    int TrueInset0Jerk { get; }

    int? OthersJerk { get; set; }
    int TrueOthersJerk { get; }

    KinematicsType? KinematicsType { get; set; }
    KinematicsType TrueKinematicsType { get; }

    int? BlocksBufferSize { get; set; }
    int TrueBlocksBufferSize { get; }

    double? DefaultAccelerationRetract { get; set; }
    double TrueDefaultAccelerationRetract { get; }

    double? DefaultAccelerationX { get; set; }
    double TrueDefaultAccelerationX { get; }

    double? DefaultAccelerationY { get; set; }
    double TrueDefaultAccelerationY { get; }

    double? DefaultAccelerationZ { get; set; }
    double TrueDefaultAccelerationZ { get; }

    double? DefaultAccelerationE { get; set; }
    double TrueDefaultAccelerationE { get; }

    double? DefaultJerkX { get; set; }
    double TrueDefaultJerkX { get; }

    double? DefaultJerkY { get; set; }
    double TrueDefaultJerkY { get; }

    double? DefaultJerkZ { get; set; }
    double TrueDefaultJerkZ { get; }

    double? DefaultJerkE { get; set; }
    double TrueDefaultJerkE { get; }

    int? Version { get; set; }
    int TrueVersion { get; }

    bool? IsBelmetoApproved { get; set; }
    bool TrueIsBelmetoApproved { get; }
}
