/*
 * Builds a fixed view of an ExtruderC by taking each ...Over value when it is non-null and the
 * base value otherwise. A protected empty constructor serves derived types, which can override the
 * virtual members CutDistance, CutCode, NozzleContantRadius and NozzleContactRadiusExtended.
 */
namespace Cyrinia.Aura.Models.Entities.Total;

public class ExtruderCTotal
{
    public string Name { get; }

    public double OffsetX { get; }

    public double OffsetY { get; }

    public double OffsetZ { get; }

    public virtual double CutDistance { get; }

    public double FiberRestartLength { get; }

    public double HeatupSpeed { get; }

    public int FanIndex { get; }

    public bool HasFan { get; }

    public virtual string CutCode { get; }

    public virtual double NozzleContantRadius { get; }

    public virtual double NozzleContactRadiusExtended { get; }

    protected ExtruderCTotal()
    {
    }
    public ExtruderCTotal(ExtruderC extruder)
    {
        this.Name = extruder.NameOver ?? extruder.Name;
        this.OffsetX = extruder.OffsetXOver ?? extruder.OffsetX;
        this.OffsetY = extruder.OffsetYOver ?? extruder.OffsetY;
        this.OffsetZ = extruder.OffsetZOver ?? extruder.OffsetZ;
        this.CutDistance = extruder.CutDistanceOver ?? extruder.CutDistance;
        this.FiberRestartLength = extruder.FiberRestartLengthOver ?? extruder.FiberRestartLength;
        this.HeatupSpeed = extruder.HeatupSpeedOver ?? extruder.HeatupSpeed;
        this.FanIndex = extruder.FanIndexOver ?? extruder.FanIndex;
        this.HasFan = extruder.HasFanOver ?? extruder.HasFan;
        // If both CutCodeOver and CutCode are null, CutCode is null.
        this.CutCode = extruder.CutCodeOver ?? extruder.CutCode;
        // The property NozzleContantRadius is filled from the NozzleContactRadiusOver and
        // NozzleContactRadius pair, so code reading this radius must use that property name.
        this.NozzleContantRadius = extruder.NozzleContactRadiusOver ?? extruder.NozzleContactRadius;
        this.NozzleContactRadiusExtended = extruder.NozzleContactRadiusExtendedOver ?? extruder.NozzleContactRadiusExtended;
    }
}
