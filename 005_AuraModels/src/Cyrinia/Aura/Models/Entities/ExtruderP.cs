/*
 * Holds one printer extruder's settings, each paired with a nullable override field that marks a
 * pending change (null means nothing pending). FixChanges copies every override that is set onto
 * its base value and then calls ResetChanges to clear all overrides. ResetChanges alone drops
 * pending changes and leaves the base values as they are. Create builds a new extruder with a
 * fresh id, defaults taken from ExtruderPLimits, and no overrides.
 */
using System;
using System.Collections.Generic;

namespace Cyrinia.Aura.Models.Entities;

public class ExtruderP : ISetting
{
    /// <summary>
    /// Lists the names of all eight override properties declared below as plain strings, so
    /// renaming one of those properties does not update this list.
    /// </summary>
    public static readonly List<string> OverPropertyNames = new List<string>
    {
        "NameOver", 
        "OffsetXOver", 
        "OffsetYOver", 
        "OffsetZOver", 
        "NozzleDiameterOver", 
        "HeatupSpeedOver", 
        "HasFanOver", 
        "FanIndexOver"
    };

    /// <summary>
    /// Set only by the id-taking constructors; the protected parameterless constructor leaves it as
    /// Guid.Empty.
    /// </summary>
    private readonly Guid _id;
    private readonly Guid _printerId;
    private string? _name;
    /// <summary>
    /// Null means no pending name change; the other nullable override fields below follow the same
    /// rule for their base values.
    /// </summary>
    private string? _nameOver;
    private double _offsetX;
    private double? _offsetXOver;
    private double _offsetY;
    private double? _offsetYOver;
    private double _offsetZ;
    private double? _offsetZOver;
    private double _nozzleDiameter;
    private double? _nozzleDiameterOver;
    private double _heatupSpeed;
    private double? _heatupSpeedOver;
    private bool _hasFan;
    private bool? _hasFanOver;
    private int _fanIndex;
    private int? _fanIndexOver;

    public virtual Guid Id => _id;

    public Guid PrinterId
    {
        get => _printerId;
        // The init accessor lets PrinterId be set only during construction or in an object
        // initializer, as Create does.
        init => _printerId = value;
    }

    public virtual string Name
    {
        get => _name;
        set => _name = value;
    }

    public virtual string? NameOver
    {
        get => _nameOver;
        set => _nameOver = value;
    }

    public virtual double OffsetX
    {
        get => _offsetX;
        set => _offsetX = value;
    }

    public virtual double? OffsetXOver
    {
        get => _offsetXOver;
        set => _offsetXOver = value;
    }

    public virtual double OffsetY
    {
        get => _offsetY;
        set => _offsetY = value;
    }

    public virtual double? OffsetYOver
    {
        get => _offsetYOver;
        set => _offsetYOver = value;
    }

    public virtual double OffsetZ
    {
        get => _offsetZ;
        set => _offsetZ = value;
    }

    public virtual double? OffsetZOver
    {
        get => _offsetZOver;
        set => _offsetZOver = value;
    }

    public virtual double NozzleDiameter
    {
        get => _nozzleDiameter;
        set => _nozzleDiameter = value;
    }

    public virtual double? NozzleDiameterOver
    {
        get => _nozzleDiameterOver;
        set => _nozzleDiameterOver = value;
    }

    public virtual double HeatupSpeed
    {
        get => _heatupSpeed;
        set => _heatupSpeed = value;
    }

    public virtual double? HeatupSpeedOver
    {
        get => _heatupSpeedOver;
        set => _heatupSpeedOver = value;
    }

    public virtual bool HasFan
    {
        get => _hasFan;
        set => _hasFan = value;
    }

    public virtual bool? HasFanOver
    {
        get => _hasFanOver;
        set => _hasFanOver = value;
    }

    public virtual int FanIndex
    {
        get => _fanIndex;
        set => _fanIndex = value;
    }

    public virtual int? FanIndexOver
    {
        get => _fanIndexOver;
        set => _fanIndexOver = value;
    }

    /// <summary>
    /// Leaves every field at its default: empty id, zero numbers, false flag and null overrides.
    /// </summary>
    protected ExtruderP()
    {
    }

    /// <summary>
    /// Used by Create, which sets the id here and fills the remaining values through its object
    /// initializer.
    /// </summary>
    private ExtruderP(Guid id)
    {
        _id = id;
    }

    /// <summary>
    /// Assigns base and override values through the property setters, so any overrides passed in
    /// stay pending until FixChanges or ResetChanges runs.
    /// </summary>
    public ExtruderP(Guid id, Guid printerId, string name, string? nameOver, double offsetX, double? offsetXOver,
        double offsetY,
        double? offsetYOver, double offsetZ, double? offsetZOver, double nozzleDiameter, double? nozzleDiameterOver,
        double heatupSpeed, double? heatupSpeedOver, bool hasFan, bool? hasFanOver, int fanIndex, int? fanIndexOver)
    {
        _id = id;
        PrinterId = printerId;
        Name = name;
        NameOver = nameOver;
        OffsetX = offsetX;
        OffsetXOver = offsetXOver;
        OffsetY = offsetY;
        OffsetYOver = offsetYOver;
        OffsetZ = offsetZ;
        OffsetZOver = offsetZOver;
        NozzleDiameter = nozzleDiameter;
        NozzleDiameterOver = nozzleDiameterOver;
        HeatupSpeed = heatupSpeed;
        HeatupSpeedOver = heatupSpeedOver;
        HasFan = hasFan;
        HasFanOver = hasFanOver;
        FanIndex = fanIndex;
        FanIndexOver = fanIndexOver;
    }

    /// <summary>
    /// Example: with OffsetX 0 and OffsetXOver 0.4, afterwards OffsetX is 0.4 and OffsetXOver is
    /// null, while a value whose override is null keeps its base value.
    /// </summary>
    public virtual void FixChanges()
    {
        // NameOver is a reference type, so it is tested against null instead of HasValue; an
        // empty-string override is still applied.
        if (NameOver != null)
        {
            Name = NameOver;
        }

        if (OffsetXOver.HasValue)
        {
            OffsetX = OffsetXOver.Value;
        }
    
        if (OffsetYOver.HasValue)
        {
            OffsetY = OffsetYOver.Value;
        }

        if (OffsetZOver.HasValue)
        {
            OffsetZ = OffsetZOver.Value;
        }

        if (NozzleDiameterOver.HasValue)
        {
            NozzleDiameter = NozzleDiameterOver.Value;
        }
        
        if (HeatupSpeedOver.HasValue)
        {
            HeatupSpeed = HeatupSpeedOver.Value;
        }
        
        if (HasFanOver.HasValue)
        {
            HasFan = HasFanOver.Value;
        }
        
        if (FanIndexOver.HasValue)
        {
            FanIndex = FanIndexOver.Value;
        }

        // Clearing must come after the copies, because running it first would null every override
        // and nothing would be applied.
        ResetChanges();
    }

    /// <summary>
    /// Drops all pending overrides without touching any base value.
    /// </summary>
    public virtual void ResetChanges()
    {
        NameOver = null;
        OffsetXOver = null;
        OffsetYOver = null;
        OffsetZOver = null;
        NozzleDiameterOver = null;
        HeatupSpeedOver = null;
        HasFanOver = null;
        FanIndexOver = null;
    }

    /// <summary>
    /// The new extruder gets a fresh Guid and each base value from the matching limit's
    /// DefaultValue; its override fields are left null, so nothing is pending.
    /// </summary>
    public static ExtruderP Create(Guid printerId)
    {
        var limits = new Limits.ExtruderPLimits();
        return new ExtruderP(Guid.NewGuid())
        {
            PrinterId = printerId,
            Name = limits.Name.DefaultValue,
            OffsetX = limits.OffsetX.DefaultValue,
            OffsetY = limits.OffsetY.DefaultValue,
            OffsetZ = limits.OffsetZ.DefaultValue,
            NozzleDiameter = limits.NozzleDiameter.DefaultValue,
            HeatupSpeed = limits.HeatupSpeed.DefaultValue,
            HasFan = limits.HasFan.DefaultValue,
            FanIndex = limits.FanIndex.DefaultValue,
        };
    }
}
