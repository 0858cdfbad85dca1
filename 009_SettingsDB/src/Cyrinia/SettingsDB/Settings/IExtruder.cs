/*
 * Extruder settings under a parent: a name, X, Y and Z offsets, a fan index with a separate
 * has-fan flag, and a heat-up speed, each held in a value wrapper.
 */
using Cyrinia.SettingsDB.ValueGeneric;

namespace Cyrinia.SettingsDB.Settings;

public interface IExtruder : IBaseSettingsWithParent
{
    ValueSimple<string> Name { get; }
    
    ValueMaxMin<double> OffsetX { get; }

    ValueMaxMin<double> OffsetY { get; }

    ValueMaxMin<double> OffsetZ { get; }

    ValueMaxMin<int> FanIndex { get; }
    
    ValueSimple<bool> HasFan { get; }

    ValueMaxMin<double> HeatupSpeed { get; }
}
