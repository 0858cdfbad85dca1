/*
 * Resolves an ExtruderP into fixed effective values, preferring each non-null ...Over member to
 * its base value. Only NozzleDiameter and HeatupSpeed are virtual, so a derived type using the
 * protected constructor can supply just those two.
 */
using Cyrinia.Aura.Models.DTO.Settings;
using Cyrinia.Aura.Models.Limits;

namespace Cyrinia.Aura.Models.Entities.Total;

public class ExtruderPTotal
{
    public string Name { get; }

    public double OffsetX { get; }

    public double OffsetY { get; }

    public double OffsetZ { get; }

    public virtual double NozzleDiameter { get; }

    public virtual double HeatupSpeed { get; }

    public bool HasFan { get; }

    public int FanIndex { get; }

    protected ExtruderPTotal()
    {
    }
    public ExtruderPTotal(ExtruderP extruder)
    {
        this.Name = extruder.NameOver ?? extruder.Name;
        this.OffsetX = extruder.OffsetXOver ?? extruder.OffsetX;
        this.OffsetY = extruder.OffsetYOver ?? extruder.OffsetY;
        this.OffsetZ = extruder.OffsetZOver ?? extruder.OffsetZ;
        this.NozzleDiameter = extruder.NozzleDiameterOver ?? extruder.NozzleDiameter;
        this.HeatupSpeed = extruder.HeatupSpeedOver ?? extruder.HeatupSpeed;
        this.HasFan = extruder.HasFanOver ?? extruder.HasFan;
        // A FanIndexOver of 0 is non-null and replaces the base index.
        this.FanIndex = extruder.FanIndexOver ?? extruder.FanIndex;
    }
}
