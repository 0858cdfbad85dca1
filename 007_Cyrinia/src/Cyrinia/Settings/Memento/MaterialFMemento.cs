using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Cyrinia.Settings.ValidValues;
using Newtonsoft.Json;

namespace Cyrinia.Settings.Memento;

/// <summary>
/// A fibre material of the legacy settings. Each setting is kept as its valid value (True*); the nullable
/// property is what the settings file holds, checked against the ranges of <see cref="SMaterialF"/>.
/// </summary>
public class MaterialFMemento : IMaterialFMemento
{
    private string _name;

    [JsonProperty]
    public string Name
    {
        get => _name;
        set
        {
            if (Equals(_name, value)) return;

            _name = value;
            NotifyPropertyChanged();
        }
    }

    private Guid? _guid;

    [JsonProperty]
    public Guid? GUID
    {
        get => _guid;
        set
        {
            if (Equals(_guid, value)) return;

            _guid = value;
            NotifyPropertyChanged();
        }
    }

    private string _fiberType;

    [JsonProperty]
    public string FiberType
    {
        get => _fiberType;
        set
        {
            if (Equals(_fiberType, value)) return;

            _fiberType = value;
            NotifyPropertyChanged();
        }
    }

    private string _description;

    [JsonProperty]
    public string Description
    {
        get => _description;
        set
        {
            if (Equals(_description, value)) return;

            _description = value;
            NotifyPropertyChanged();
        }
    }

    private double _fiberDiameter;

    [JsonIgnore]
    public double TrueFiberDiameter => _fiberDiameter;

    [JsonProperty]
    public double? FiberDiameter
    {
        get => _fiberDiameter;
        set
        {
            if (FiberDiameterWithinRange(value, out double validValue)) return;

            _fiberDiameter = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool FiberDiameterWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialF.Default.FiberDiameter;

        if (y < SMaterialF.Default.FiberDiameterMin) y = SMaterialF.Default.FiberDiameter;
        else if (y > SMaterialF.Default.FiberDiameterMax) y = SMaterialF.Default.FiberDiameter;

        return Math.Abs(_fiberDiameter - y) < 0.0001;
    }

    private int _extraSpeedF;

    [JsonIgnore]
    public int TrueExtraSpeedF => _extraSpeedF;

    [JsonProperty]
    public int? ExtraSpeedF
    {
        get => _extraSpeedF;
        set
        {
            if (ExtraSpeedFWithinRange(value, out int validValue)) return;

            _extraSpeedF = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool ExtraSpeedFWithinRange(int? x, out int y)
    {
        y = x ?? SMaterialF.Default.ExtraSpeedF;

        if (y < SMaterialF.Default.ExtraSpeedFMin) y = SMaterialF.Default.ExtraSpeedF;
        else if (y > SMaterialF.Default.ExtraSpeedFMax) y = SMaterialF.Default.ExtraSpeedF;

        return _extraSpeedF == y;
    }

    private double _zHopF;

    [JsonIgnore]
    public double TrueZHopF => _zHopF;

    [JsonProperty]
    public double? ZHopF
    {
        get => _zHopF;
        set
        {
            if (ZHopFWithinRange(value, out double validValue)) return;

            _zHopF = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool ZHopFWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialF.Default.ZHopF;

        if (y < SMaterialF.Default.ZHopFMin) y = SMaterialF.Default.ZHopF;
        else if (y > SMaterialF.Default.ZHopFMax) y = SMaterialF.Default.ZHopF;

        return Math.Abs(_zHopF - y) < 0.0001;
    }

    private double _zHopFPauseAdhesion;

    [JsonIgnore]
    public double TrueZHopFPauseAdhesion => _zHopFPauseAdhesion;

    [JsonProperty]
    public double? ZHopFPauseAdhesion
    {
        get => _zHopFPauseAdhesion;
        set
        {
            if (ZHopFPauseAdhesionWithinRange(value, out double validValue)) return;

            _zHopFPauseAdhesion = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool ZHopFPauseAdhesionWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialF.Default.ZHopFPauseAdhesion;

        if (y < SMaterialF.Default.ZHopFPauseAdhesionMin) y = SMaterialF.Default.ZHopFPauseAdhesion;
        else if (y > SMaterialF.Default.ZHopFPauseAdhesionMax) y = SMaterialF.Default.ZHopFPauseAdhesion;

        return Math.Abs(_zHopFPauseAdhesion - y) < 0.0001;
    }

    private double _endPolygonEmptyDistanceMM;

    [JsonIgnore]
    public double TrueEndPolygonEmptyDistanceMM => _endPolygonEmptyDistanceMM;

    [JsonProperty]
    public double? EndPolygonEmptyDistanceMM
    {
        get => _endPolygonEmptyDistanceMM;
        set
        {
            if (EndPolygonEmptyDistanceMMWithinRange(value, out double validValue)) return;

            _endPolygonEmptyDistanceMM = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool EndPolygonEmptyDistanceMMWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialF.Default.EndPolygonEmptyDistanceMM;

        if (y < SMaterialF.Default.EndPolygonEmptyDistanceMMMin) y = SMaterialF.Default.EndPolygonEmptyDistanceMM;
        else if (y > SMaterialF.Default.EndPolygonEmptyDistanceMMMax) y = SMaterialF.Default.EndPolygonEmptyDistanceMM;

        return Math.Abs(_endPolygonEmptyDistanceMM - y) < 0.0001;
    }

    private bool _doPlasticRetract;

    [JsonIgnore]
    public bool TrueDoPlasticRetract => _doPlasticRetract;

    [JsonProperty]
    public bool? DoPlasticRetract
    {
        get => _doPlasticRetract;
        set
        {
            if (_doPlasticRetract == value) return;

            _doPlasticRetract = value ?? SMaterialF.Default.DoPlasticRetract;
            NotifyPropertyChanged();
        }
    }

    private int _fanSpeed;

    [JsonIgnore]
    public int TrueFanSpeed => _fanSpeed;

    [JsonProperty]
    public int? FanSpeed
    {
        get => _fanSpeed;
        set
        {
            if (FanSpeedWithinRange(value, out int validValue)) return;

            _fanSpeed = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool FanSpeedWithinRange(int? x, out int y)
    {
        y = x ?? SMaterialF.Default.FanSpeed;

        if (y < SMaterialF.Default.FanSpeedMin) y = SMaterialF.Default.FanSpeed;
        else if (y > SMaterialF.Default.FanSpeedMax) y = SMaterialF.Default.FanSpeed;

        return _fanSpeed == y;
    }

    private double _linearDensity;

    [JsonIgnore]
    public double TrueLinearDensity => _linearDensity;

    [JsonProperty]
    public double? LinearDensity
    {
        get => _linearDensity;
        set
        {
            if (LinearDensityWithinRange(value, out double validValue)) return;

            _linearDensity = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool LinearDensityWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialF.Default.LinearDensity;

        if (y < SMaterialF.Default.LinearDensityMin) y = SMaterialF.Default.LinearDensity;
        else if (y > SMaterialF.Default.LinearDensityMax) y = SMaterialF.Default.LinearDensity;

        return Math.Abs(_linearDensity - y) < 0.0001;
    }

    private double _costPerSpool;

    [JsonIgnore]
    public double TrueCostPerSpool => _costPerSpool;

    [JsonProperty]
    public double? CostPerSpool
    {
        get => _costPerSpool;
        set
        {
            if (CostPerSpoolWithinRange(value, out double validValue)) return;

            _costPerSpool = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool CostPerSpoolWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialF.Default.CostPerSpool;

        if (y < SMaterialF.Default.CostPerSpoolMin) y = SMaterialF.Default.CostPerSpool;
        else if (y > SMaterialF.Default.CostPerSpoolMax) y = SMaterialF.Default.CostPerSpool;

        return Math.Abs(_costPerSpool - y) < 0.0001;
    }

    private double _lengthPerSpool;

    [JsonIgnore]
    public double TrueLengthPerSpool => _lengthPerSpool;

    [JsonProperty]
    public double? LengthPerSpool
    {
        get => _lengthPerSpool;
        set
        {
            if (LengthPerSpoolWithinRange(value, out double validValue)) return;

            _lengthPerSpool = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool LengthPerSpoolWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialF.Default.LengthPerSpool;

        if (y < SMaterialF.Default.LengthPerSpoolMin) y = SMaterialF.Default.LengthPerSpool;
        else if (y > SMaterialF.Default.LengthPerSpoolMax) y = SMaterialF.Default.LengthPerSpool;

        return Math.Abs(_lengthPerSpool - y) < 0.0001;
    }

    private int _version;

    [JsonIgnore]
    public int TrueVersion => _version;

    [JsonProperty]
    public int? Version
    {
        get => _version;
        set
        {
            if (VersionWithinRange(value, out int validValue)) return;

            _version = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool VersionWithinRange(int? x, out int y)
    {
        y = x ?? SMaterialF.Default.Version;

        if (y < SMaterialF.Default.VersionMin) y = SMaterialF.Default.Version;
        else if (y > SMaterialF.Default.VersionMax) y = SMaterialF.Default.Version;

        return _version == y;
    }

    private bool _isBelmetoApproved;

    [JsonIgnore]
    public bool TrueIsBelmetoApproved => _isBelmetoApproved;

    [JsonProperty]
    public bool? IsBelmetoApproved
    {
        get => _isBelmetoApproved;
        set
        {
            if (_isBelmetoApproved == value) return;

            _isBelmetoApproved = value ?? SMaterialF.Default.IsBelmetoApproved;
            NotifyPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    public MaterialFMemento()
    {
    }

    [ExcludeFromCodeCoverage]
    public MaterialFMemento(IMaterialFMemento memento)
    {
        Name = memento.Name;
        GUID = memento.GUID;
        FiberType = memento.FiberType;
        Description = memento.Description;
        FiberDiameter = memento.FiberDiameter;
        ExtraSpeedF = memento.ExtraSpeedF;
        ZHopF = memento.ZHopF;
        ZHopFPauseAdhesion = memento.ZHopFPauseAdhesion;
        EndPolygonEmptyDistanceMM = memento.EndPolygonEmptyDistanceMM;
        DoPlasticRetract = memento.DoPlasticRetract;
        FanSpeed = memento.FanSpeed;
        LinearDensity = memento.LinearDensity;
        CostPerSpool = memento.CostPerSpool;
        LengthPerSpool = memento.LengthPerSpool;
        Version = memento.Version;
        IsBelmetoApproved = memento.IsBelmetoApproved;
    }

    /// <summary>Set all settings with memory from default-memory.</summary>
    public void SetDefault()
    {
        Name ??= SMaterialF.Default.Name;
        FiberType ??= SMaterialF.Default.FiberType;
        Description ??= SMaterialF.Default.Description;
        FiberDiameter = SMaterialF.Default.FiberDiameter;
        ExtraSpeedF = SMaterialF.Default.ExtraSpeedF;
        ZHopF = SMaterialF.Default.ZHopF;
        ZHopFPauseAdhesion = SMaterialF.Default.ZHopFPauseAdhesion;
        EndPolygonEmptyDistanceMM = SMaterialF.Default.EndPolygonEmptyDistanceMM;
        DoPlasticRetract = SMaterialF.Default.DoPlasticRetract;
        FanSpeed = SMaterialF.Default.FanSpeed;
        LinearDensity = SMaterialF.Default.LinearDensity;
        CostPerSpool = SMaterialF.Default.CostPerSpool;
        LengthPerSpool = SMaterialF.Default.LengthPerSpool;
        Version = SMaterialF.Default.Version;
        IsBelmetoApproved = SMaterialF.Default.IsBelmetoApproved;
    }

    /// <summary>Compares two mementos by name, identity and every setting.</summary>
    public static IEqualityComparer<IMaterialFMemento> MaterialFMementoComparer { get; } = new SettingsComparer();

    private sealed class SettingsComparer : IEqualityComparer<IMaterialFMemento>
    {
        public bool Equals(IMaterialFMemento x, IMaterialFMemento y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;

            return object.Equals(x.Name, y.Name)
                   && object.Equals(x.GUID, y.GUID)
                   && object.Equals(x.FiberType, y.FiberType)
                   && object.Equals(x.Description, y.Description)
                   && x.TrueFiberDiameter == y.TrueFiberDiameter
                   && x.TrueExtraSpeedF == y.TrueExtraSpeedF
                   && x.TrueZHopF == y.TrueZHopF
                   && x.TrueZHopFPauseAdhesion == y.TrueZHopFPauseAdhesion
                   && x.TrueEndPolygonEmptyDistanceMM == y.TrueEndPolygonEmptyDistanceMM
                   && x.TrueDoPlasticRetract == y.TrueDoPlasticRetract
                   && x.TrueFanSpeed == y.TrueFanSpeed
                   && x.TrueLinearDensity == y.TrueLinearDensity
                   && x.TrueCostPerSpool == y.TrueCostPerSpool
                   && x.TrueLengthPerSpool == y.TrueLengthPerSpool
                   && x.TrueVersion == y.TrueVersion
                   && x.TrueIsBelmetoApproved == y.TrueIsBelmetoApproved;
        }

        public int GetHashCode(IMaterialFMemento obj)
        {
            return HashCode.Combine(obj.Name, obj.GUID, obj.TrueVersion);
        }
    }
}
