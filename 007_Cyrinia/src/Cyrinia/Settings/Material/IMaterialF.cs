/*
 * Read-only description of a fiber material: name and type, diameter as a double and an int UM
 * form, extra speed, z-hop values, an end-of-polygon empty distance, a plastic retract switch and
 * fan speed, linear density and spool cost data, a description and an int version.
 */
namespace Cyrinia.Settings.Material;

public interface IMaterialF
{
    string Name { get; }
    string FiberType { get; }
        
    double FiberDiameter { get; }
    int FiberDiameterUM { get; }
        
    int ExtraSpeedF { get; }
        
    /// <summary>
    /// ZHopF has an int UM counterpart, while ZHopFPauseAdhesion has none.
    /// </summary>
    double ZHopF { get; }
    int ZHopFUM { get; }
    double ZHopFPauseAdhesion { get; }
        
    double EndPolygonEmptyDistanceMM { get; }
    int EndPolygonEmptyDistanceUM { get; }
        
    bool DoPlasticRetract { get; }
    int FanSpeed { get; }
        
    double LinearDensity { get; }
    double CostPerSpool { get; }
    double LengthPerSpool { get; }
    string Description { get; }
        
    int Version { get; }
        
    bool IsBelmetoApproved { get;}
}
