/*
 * Holds one printer-bound extruder's settings, each as a committed value paired with a pending
 * value in the matching Over property, where null means no pending edit. FixChanges copies every
 * non-null pending value onto its committed property and then calls ResetChanges to clear all
 * pending slots, so calling ResetChanges alone discards edits without touching committed values.
 * Create builds a new instance with a fresh id and committed values taken from ExtruderCLimits
 * defaults, with every pending slot left null. The record at the end carries only a printer id.
 */
using System.Diagnostics.CodeAnalysis;
using Cyrinia.Aura.Models.Limits;
using System.Text.Json.Serialization;

namespace Cyrinia.Aura.Models.Entities;

public class ExtruderC : ISetting
{
    /// <summary>
    /// Twelve names, each a committed property that has a matching Over property; Id and PrinterId
    /// have none, and the order differs from the constructor's, with the nozzle radii placed before
    /// FanIndex.
    /// </summary>
    public static readonly List<string> OverPropertyNames = [
        nameof(Name),
        nameof(OffsetX),
        nameof(OffsetY),
        nameof(OffsetZ),
        nameof(CutDistance),
        nameof(FiberRestartLength),
        nameof(HeatupSpeed),
        nameof(NozzleContactRadius),
        nameof(NozzleContactRadiusExtended),
        nameof(FanIndex),
        nameof(HasFan),
        nameof(CutCode)
    ];

    /// <summary>
    /// Leaves Id as Guid.Empty and every property at its type default, strings included as null;
    /// only derived types can call it directly.
    /// </summary>
    protected ExtruderC()
    {

    }

    /// <summary>
    /// Create needs this because Id has no setter and can only be assigned in a constructor.
    /// </summary>
    private ExtruderC(Guid id)
    {
        Id = id;
    }

    /// <summary>
    /// Assigns every committed and pending value exactly as passed, so an instance can be rebuilt
    /// with its pending edits intact; no value is checked against ExtruderCLimits here.
    /// </summary>
    public ExtruderC(
            Guid id,
            Guid printerId,

        string name,
        string nameOver,

        double offsetX,
        double? offsetXOver,
        double offsetY,
        double? offsetYOver,
        double offsetZ,
        double? offsetZOver,
        double cutDistance,
        double? cutDistanceOver,
        double fiberRestartLength,
        double? fiberRestartLengthOver,
        double heatupSpeed,
        double? heatupSpeedOver,
        int fanIndex,
        int? fanIndexOver,
        bool hasFan,
        bool? hasFanOver,
        string cutCode,
        string? cutCodeOver,

        double nozzleContactRadius,
        double? nozzleContactRadiusOver,
        double nozzleContactRadiusExtended,
        double? nozzleContactRadiusExtendedOver
        )
    {
        Id = id;
        PrinterId = printerId;

        Name = name;
        NameOver = nameOver;

        OffsetX = offsetX;
        OffsetXOver = offsetXOver;
        OffsetY = offsetY;
        OffsetYOver = offsetYOver;
        OffsetZ = offsetZ;
        OffsetZOver = offsetZOver;
        CutDistance = cutDistance;
        CutDistanceOver = cutDistanceOver;
        FiberRestartLength = fiberRestartLength;
        FiberRestartLengthOver = fiberRestartLengthOver;
        HeatupSpeed = heatupSpeed;
        HeatupSpeedOver = heatupSpeedOver;
        FanIndex = fanIndex;
        FanIndexOver = fanIndexOver;
        HasFan = hasFan;
        HasFanOver = hasFanOver;
        CutCode = cutCode;
        CutCodeOver = cutCodeOver;

        NozzleContactRadius = nozzleContactRadius;
        NozzleContactRadiusOver = nozzleContactRadiusOver;
        NozzleContactRadiusExtended = nozzleContactRadiusExtended;
        NozzleContactRadiusExtendedOver = nozzleContactRadiusExtendedOver;
    }

    public virtual Guid Id { get; }

    /// <summary>
    /// Init-only, so the printer link is fixed once construction and any object initializer finish,
    /// as in Create.
    /// </summary>
    public Guid PrinterId { get; init; }

    public virtual string Name
    {
        get;
        set;
    }
    /// <summary>
    /// Null means no pending name change; ResetChanges assigns null here and FixChanges tests for
    /// it.
    /// </summary>
    public virtual string NameOver
    {
        get;
        set;
    }

    public virtual double OffsetX
    {
        get;
        set;
    }
    /// <summary>
    /// A non-null value replaces OffsetX when FixChanges runs; the same rule holds for every other
    /// nullable Over property below.
    /// </summary>
    public virtual double? OffsetXOver
    {
        get;
        set;
    }

    public virtual double OffsetY
    {
        get;
        set;
    }
    public virtual double? OffsetYOver
    {
        get;
        set;
    }

    public virtual double OffsetZ
    {
        get;
        set;
    }
    public virtual double? OffsetZOver
    {
        get;
        set;
    }

    public virtual double CutDistance
    {
        get;
        set;
    }
    public virtual double? CutDistanceOver
    {
        get;
        set;
    }

    public virtual double FiberRestartLength
    {
        get;
        set;
    }
    public virtual double? FiberRestartLengthOver
    {
        get;
        set;
    }

    public virtual double HeatupSpeed
    {
        get;
        set;
    }
    public virtual double? HeatupSpeedOver
    {
        get;
        set;
    }

    public virtual int FanIndex
    {
        get;
        set;
    }
    public virtual int? FanIndexOver
    {
        get;
        set;
    }
    
    public virtual bool HasFan
    {
        get;
        set;
    }
    public virtual bool? HasFanOver
    {
        get;
        set;
    }

    public virtual string CutCode
    {
        get;
        set;
    }
    /// <summary>
    /// Declared without a nullable marker, yet ResetChanges sets it to null and FixChanges skips it
    /// when null, like the other pending values.
    /// </summary>
    public virtual string CutCodeOver
    {
        get;
        set;
    }

    public virtual double NozzleContactRadius
    {
        get;
        set;
    }
    public virtual double? NozzleContactRadiusOver
    {
        get;
        set;
    }

    public virtual double NozzleContactRadiusExtended
    {
        get;
        set;
    }
    public virtual double? NozzleContactRadiusExtendedOver
    {
        get;
        set;
    }

    /// <summary>
    /// Only null is skipped, so a pending empty string still overwrites Name or CutCode, and a
    /// pending value equal to the committed one is copied anyway. Example: OffsetX 1.5, OffsetXOver
    /// 2.0, OffsetYOver null gives OffsetX 2.0 and OffsetY unchanged, then both pending slots null.
    /// </summary>
    public virtual void FixChanges()
    {
        if (NameOver != null)
        {
            Name = NameOver;
        }
        if (OffsetXOver != null)
        {
            OffsetX = OffsetXOver.Value;
        }
        if (OffsetYOver != null)
        {
            OffsetY = OffsetYOver.Value;
        }
        if (OffsetZOver != null)
        {
            OffsetZ = OffsetZOver.Value;
        }
        if (CutDistanceOver != null)
        {
            CutDistance = CutDistanceOver.Value;
        }
        if (FiberRestartLengthOver != null)
        {
            FiberRestartLength = FiberRestartLengthOver.Value;
        }
        if (HeatupSpeedOver != null)
        {
            HeatupSpeed = HeatupSpeedOver.Value;
        }
        if (FanIndexOver != null)
        {
            FanIndex = FanIndexOver.Value;
        }
        if (HasFanOver != null)
        {
            HasFan = HasFanOver.Value;
        }
        if (CutCodeOver != null)
        {
            CutCode = CutCodeOver;
        }
        if (NozzleContactRadiusOver != null)
        {
            NozzleContactRadius = NozzleContactRadiusOver.Value;
        }
        if (NozzleContactRadiusExtendedOver != null)
        {
            NozzleContactRadiusExtended = NozzleContactRadiusExtendedOver.Value;
        }
        // Must run after the copies; clearing first would leave nothing to apply.
        ResetChanges();
    }

    public virtual void ResetChanges()
    {
        NameOver = null;
        OffsetXOver = null;
        OffsetYOver = null;
        OffsetZOver = null;
        CutDistanceOver = null;
        FiberRestartLengthOver = null;
        HeatupSpeedOver = null;
        FanIndexOver = null;
        HasFanOver = null;
        CutCodeOver = null;
        NozzleContactRadiusOver = null;
        NozzleContactRadiusExtendedOver = null;
    }

    /// <summary>
    /// Marks the method to be left out of code coverage reports.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static ExtruderC Create(Guid printerId)
    {
        // A new limits object per call supplies the DefaultValue used for each committed property.
        var limits = new ExtruderCLimits();

        // The object initializer runs after the private constructor sets Id, and it assigns no
        // Over property, so the instance starts with nothing pending.
        return new ExtruderC(Guid.NewGuid())
        {
            PrinterId = printerId,
            Name = limits.Name.DefaultValue,
            OffsetX = limits.OffsetX.DefaultValue,
            OffsetY = limits.OffsetY.DefaultValue,
            OffsetZ = limits.OffsetZ.DefaultValue,
            CutDistance = limits.CutDistance.DefaultValue,
            FiberRestartLength = limits.FiberRestartLength.DefaultValue,
            HeatupSpeed = limits.HeatupSpeed.DefaultValue,
            FanIndex = limits.FanIndex.DefaultValue,
            HasFan = limits.HasFan.DefaultValue,
            CutCode = limits.CutCode.DefaultValue,
            NozzleContactRadius = limits.NozzleContactRadius.DefaultValue,
            NozzleContactRadiusExtended = limits.NozzleContactRadiusExtended.DefaultValue
        };
    }
}

/// <summary>
/// Holds the same printer id that Create takes as its only argument.
/// </summary>
public record ExtruderCCreateData(Guid PrinterId);
