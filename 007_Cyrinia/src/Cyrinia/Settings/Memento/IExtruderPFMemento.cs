/*
 * Settings for an extruder typed as both IExtruderMemento and INotifyPropertyChanged: index, XYZ
 * offsets, cut distance, extra fiber length, heatup speed, fan index and presence, and two nozzle
 * contact radii, mostly as a nullable settable value paired with a non-nullable True getter, plus
 * SetDefault.
 */
using System.ComponentModel;
using Cyrinia.Settings.Entities;

namespace Cyrinia.Settings.Memento;

public interface IExtruderPFMemento: INotifyPropertyChanged, IExtruderMemento{
    int? ExtruderIndex { get; set; }
    int TrueExtruderIndex { get; }
        
    double? OffsetX { get; set; }
    double TrueOffsetX { get; }
    double? OffsetY { get; set; }
    double TrueOffsetY { get; }
    double? OffsetZ { get; set; }
    double TrueOffsetZ { get; }
    /// <summary>
    /// NozzleCDiameter breaks the pair pattern: it is a plain settable double with no nullable form
    /// and no True getter.
    /// </summary>
    double NozzleCDiameter { get; set; }
        
    double? CutDistance { get; set; }
    double  TrueCutDistance { get; }
    double? ExtraLengthF { get; set; }
    double TrueExtraLengthF { get; }
    double? HeatupSpeed { get; set; }
    double TrueHeatupSpeed { get; }
    /// <summary>
    /// FiberDelay is get-only and has no nullable form, so it cannot be set through this interface.
    /// </summary>
    double FiberDelay { get; }
        
    int? FanIndex { get; set; }
    int TrueFanIndex { get; }
    bool? HasFan { get; set; }
    bool TrueHasFan { get; }
    /// <summary>
    /// CutCode is a plain settable string with no True counterpart, unlike the numeric and boolean
    /// members around it.
    /// </summary>
    string CutCode { get; set; }
        
    double? NozzleContactRadius { get; set; }
    double TrueNozzleContactRadius { get; }
    /// <summary>
    /// The extended contact radius is a separate pair from NozzleContactRadius, so the two can be
    /// set independently.
    /// </summary>
    double? NozzleContactRadiusExtended { get; set; }
    double TrueNozzleContactRadiusExtended { get; } 
    void SetDefault();
}
