/*
 * Settings for an extruder typed as both IExtruderMemento and INotifyPropertyChanged: index, XYZ
 * offsets, nozzle diameter, heatup speed and fan, each as a nullable settable value with a
 * non-nullable True getter, plus SetDefault.
 */
using System.ComponentModel;
using Cyrinia.Settings.Entities;

namespace Cyrinia.Settings.Memento;

public interface IExtruderPMemento : INotifyPropertyChanged, IExtruderMemento
{
    int? ExtruderIndex { get; set; }
    int TrueExtruderIndex { get; }
        
    double? OffsetX { get; set; }
    double TrueOffsetX { get; }
    double? OffsetY { get; set; }
    double TrueOffsetY { get; }
    double? OffsetZ { get; set; }
    double TrueOffsetZ { get; }
        
    /// <summary>
    /// Unlike IExtruderPFMemento, where NozzleCDiameter is a plain double, the nozzle diameter here
    /// follows the nullable/True pair pattern.
    /// </summary>
    double? NozzleDiameter { get; set; }
    double TrueNozzleDiameter { get; }
        
    double? HeatupSpeed { get; set; }
    double TrueHeatupSpeed { get; }

    /// <summary>
    /// HasFan and FanIndex are separate pairs, so a fan index can be set while HasFan is false.
    /// </summary>
    bool? HasFan { get; set; }
    bool TrueHasFan { get; }
    int? FanIndex { get; set; }
    int TrueFanIndex { get; }
        
    void SetDefault();
}
