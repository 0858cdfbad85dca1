using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Cyrinia.Settings.ValidValues;
using Newtonsoft.Json;
using System.Linq;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Settings.Memento;

/// <summary>
/// A printer of the legacy settings with its plastic and composite extruders. Each setting is kept as its valid value (True*); the nullable
/// property is what the settings file holds, checked against the ranges of <see cref="SPrinter"/>.
/// </summary>
public class PrinterMemento : IPrinterMemento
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

    private string _startGCode;

    [JsonProperty]
    public string StartGCode
    {
        get => _startGCode;
        set
        {
            if (Equals(_startGCode, value)) return;

            _startGCode = value;
            NotifyPropertyChanged();
        }
    }

    private string _endGCode;

    [JsonProperty]
    public string EndGCode
    {
        get => _endGCode;
        set
        {
            if (Equals(_endGCode, value)) return;

            _endGCode = value;
            NotifyPropertyChanged();
        }
    }

    [JsonProperty(ItemConverterType = typeof(MementoConverter<ExtruderPMemento>))]
    public List<IExtruderPMemento> ExtrudersP { get; set; }

    [JsonProperty(ItemConverterType = typeof(MementoConverter<ExtruderPFMemento>))]
    public List<IExtruderPFMemento> ExtrudersPF { get; set; }

    private int _travelSpeedXY;

    [JsonIgnore]
    public int TrueTravelSpeedXY => _travelSpeedXY;

    [JsonProperty]
    public int? TravelSpeedXY
    {
        get => _travelSpeedXY;
        set
        {
            if (TravelSpeedXYWithinRange(value, out int validValue)) return;

            _travelSpeedXY = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool TravelSpeedXYWithinRange(int? x, out int y)
    {
        y = x ?? SPrinter.Default.TravelSpeedXY;

        if (y < SPrinter.Default.TravelSpeedXYMin) y = SPrinter.Default.TravelSpeedXY;
        else if (y > SPrinter.Default.TravelSpeedXYMax) y = SPrinter.Default.TravelSpeedXY;

        return _travelSpeedXY == y;
    }

    private int _travelSpeedZ;

    [JsonIgnore]
    public int TrueTravelSpeedZ => _travelSpeedZ;

    [JsonProperty]
    public int? TravelSpeedZ
    {
        get => _travelSpeedZ;
        set
        {
            if (TravelSpeedZWithinRange(value, out int validValue)) return;

            _travelSpeedZ = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool TravelSpeedZWithinRange(int? x, out int y)
    {
        y = x ?? SPrinter.Default.TravelSpeedZ;

        if (y < SPrinter.Default.TravelSpeedZMin) y = SPrinter.Default.TravelSpeedZ;
        else if (y > SPrinter.Default.TravelSpeedZMax) y = SPrinter.Default.TravelSpeedZ;

        return _travelSpeedZ == y;
    }

    private double _width;

    [JsonIgnore]
    public double TrueWidth => _width;

    [JsonProperty]
    public double? Width
    {
        get => _width;
        set
        {
            if (WidthWithinRange(value, out double validValue)) return;

            _width = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool WidthWithinRange(double? x, out double y)
    {
        y = x ?? SPrinter.Default.Width;

        if (y < SPrinter.Default.WidthMin) y = SPrinter.Default.Width;
        else if (y > SPrinter.Default.WidthMax) y = SPrinter.Default.Width;

        return Math.Abs(_width - y) < 0.0001;
    }

    private double _length;

    [JsonIgnore]
    public double TrueLength => _length;

    [JsonProperty]
    public double? Length
    {
        get => _length;
        set
        {
            if (LengthWithinRange(value, out double validValue)) return;

            _length = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool LengthWithinRange(double? x, out double y)
    {
        y = x ?? SPrinter.Default.Length;

        if (y < SPrinter.Default.LengthMin) y = SPrinter.Default.Length;
        else if (y > SPrinter.Default.LengthMax) y = SPrinter.Default.Length;

        return Math.Abs(_length - y) < 0.0001;
    }

    private double _height;

    [JsonIgnore]
    public double TrueHeight => _height;

    [JsonProperty]
    public double? Height
    {
        get => _height;
        set
        {
            if (HeightWithinRange(value, out double validValue)) return;

            _height = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool HeightWithinRange(double? x, out double y)
    {
        y = x ?? SPrinter.Default.Height;

        if (y < SPrinter.Default.HeightMin) y = SPrinter.Default.Height;
        else if (y > SPrinter.Default.HeightMax) y = SPrinter.Default.Height;

        return Math.Abs(_height - y) < 0.0001;
    }

    private double _homeXPosition;

    [JsonIgnore]
    public double TrueHomeXPosition => _homeXPosition;

    [JsonProperty]
    public double? HomeXPosition
    {
        get => _homeXPosition;
        set
        {
            if (HomeXPositionWithinRange(value, out double validValue)) return;

            _homeXPosition = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool HomeXPositionWithinRange(double? x, out double y)
    {
        y = x ?? SPrinter.Default.HomeXPosition;

        if (y < SPrinter.Default.HomeXPositionMin) y = SPrinter.Default.HomeXPosition;
        else if (y > SPrinter.Default.HomeXPositionMax) y = SPrinter.Default.HomeXPosition;

        return Math.Abs(_homeXPosition - y) < 0.0001;
    }

    private double _homeYPosition;

    [JsonIgnore]
    public double TrueHomeYPosition => _homeYPosition;

    [JsonProperty]
    public double? HomeYPosition
    {
        get => _homeYPosition;
        set
        {
            if (HomeYPositionWithinRange(value, out double validValue)) return;

            _homeYPosition = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool HomeYPositionWithinRange(double? x, out double y)
    {
        y = x ?? SPrinter.Default.HomeYPosition;

        if (y < SPrinter.Default.HomeYPositionMin) y = SPrinter.Default.HomeYPosition;
        else if (y > SPrinter.Default.HomeYPositionMax) y = SPrinter.Default.HomeYPosition;

        return Math.Abs(_homeYPosition - y) < 0.0001;
    }

    private double _homeZPosition;

    [JsonIgnore]
    public double TrueHomeZPosition => _homeZPosition;

    [JsonProperty]
    public double? HomeZPosition
    {
        get => _homeZPosition;
        set
        {
            if (HomeZPositionWithinRange(value, out double validValue)) return;

            _homeZPosition = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool HomeZPositionWithinRange(double? x, out double y)
    {
        y = x ?? SPrinter.Default.HomeZPosition;

        if (y < SPrinter.Default.HomeZPositionMin) y = SPrinter.Default.HomeZPosition;
        else if (y > SPrinter.Default.HomeZPositionMax) y = SPrinter.Default.HomeZPosition;

        return Math.Abs(_homeZPosition - y) < 0.0001;
    }

    private bool _hasHeatedTable;

    [JsonIgnore]
    public bool TrueHasHeatedTable => _hasHeatedTable;

    [JsonProperty]
    public bool? HasHeatedTable
    {
        get => _hasHeatedTable;
        set
        {
            if (_hasHeatedTable == value) return;

            _hasHeatedTable = value ?? SPrinter.Default.HasHeatedTable;
            NotifyPropertyChanged();
        }
    }

    private double _tableHeatupSpeed;

    [JsonIgnore]
    public double TrueTableHeatupSpeed => _tableHeatupSpeed;

    [JsonProperty]
    public double? TableHeatupSpeed
    {
        get => _tableHeatupSpeed;
        set
        {
            if (TableHeatupSpeedWithinRange(value, out double validValue)) return;

            _tableHeatupSpeed = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool TableHeatupSpeedWithinRange(double? x, out double y)
    {
        y = x ?? SPrinter.Default.TableHeatupSpeed;

        if (y < SPrinter.Default.TableHeatupSpeedMin) y = SPrinter.Default.TableHeatupSpeed;
        else if (y > SPrinter.Default.TableHeatupSpeedMax) y = SPrinter.Default.TableHeatupSpeed;

        return Math.Abs(_tableHeatupSpeed - y) < 0.0001;
    }

    private double _additionalRetractMM;

    [JsonIgnore]
    public double TrueAdditionalRetractMM => _additionalRetractMM;

    [JsonProperty]
    public double? AdditionalRetractMM
    {
        get => _additionalRetractMM;
        set
        {
            if (AdditionalRetractMMWithinRange(value, out double validValue)) return;

            _additionalRetractMM = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool AdditionalRetractMMWithinRange(double? x, out double y)
    {
        y = x ?? SPrinter.Default.AdditionalRetractMM;

        if (y < SPrinter.Default.AdditionalRetractMMMin) y = SPrinter.Default.AdditionalRetractMM;
        else if (y > SPrinter.Default.AdditionalRetractMMMax) y = SPrinter.Default.AdditionalRetractMM;

        return Math.Abs(_additionalRetractMM - y) < 0.0001;
    }

    private bool _doUnretractBeforeToolChange;

    [JsonIgnore]
    public bool TrueDoUnretractBeforeToolChange => _doUnretractBeforeToolChange;

    [JsonProperty]
    public bool? DoUnretractBeforeToolChange
    {
        get => _doUnretractBeforeToolChange;
        set
        {
            if (_doUnretractBeforeToolChange == value) return;

            _doUnretractBeforeToolChange = value ?? SPrinter.Default.DoUnretractBeforeToolChange;
            NotifyPropertyChanged();
        }
    }

    private double _onChangeExtruderUpMM;

    [JsonIgnore]
    public double TrueOnChangeExtruderUpMM => _onChangeExtruderUpMM;

    [JsonProperty]
    public double? OnChangeExtruderUpMM
    {
        get => _onChangeExtruderUpMM;
        set
        {
            if (OnChangeExtruderUpMMWithinRange(value, out double validValue)) return;

            _onChangeExtruderUpMM = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool OnChangeExtruderUpMMWithinRange(double? x, out double y)
    {
        y = x ?? SPrinter.Default.OnChangeExtruderUpMM;

        if (y < SPrinter.Default.OnChangeExtruderUpMMMin) y = SPrinter.Default.OnChangeExtruderUpMM;
        else if (y > SPrinter.Default.OnChangeExtruderUpMMMax) y = SPrinter.Default.OnChangeExtruderUpMM;

        return Math.Abs(_onChangeExtruderUpMM - y) < 0.0001;
    }

    private bool _useAccelerations;

    [JsonIgnore]
    public bool TrueUseAccelerations => _useAccelerations;

    [JsonProperty]
    public bool? UseAccelerations
    {
        get => _useAccelerations;
        set
        {
            if (_useAccelerations == value) return;

            _useAccelerations = value ?? SPrinter.Default.UseAccelerations;
            NotifyPropertyChanged();
        }
    }

    private int _inset0Acceleration;

    [JsonIgnore]
    public int TrueInset0Acceleration => _inset0Acceleration;

    [JsonProperty]
    public int? Inset0Acceleration
    {
        get => _inset0Acceleration;
        set
        {
            if (Inset0AccelerationWithinRange(value, out int validValue)) return;

            _inset0Acceleration = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool Inset0AccelerationWithinRange(int? x, out int y)
    {
        y = x ?? SPrinter.Default.Inset0Acceleration;

        if (y < SPrinter.Default.Inset0AccelerationMin) y = SPrinter.Default.Inset0Acceleration;
        else if (y > SPrinter.Default.Inset0AccelerationMax) y = SPrinter.Default.Inset0Acceleration;

        return _inset0Acceleration == y;
    }

    private int _othersAcceleration;

    [JsonIgnore]
    public int TrueOthersAcceleration => _othersAcceleration;

    [JsonProperty]
    public int? OthersAcceleration
    {
        get => _othersAcceleration;
        set
        {
            if (OthersAccelerationWithinRange(value, out int validValue)) return;

            _othersAcceleration = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool OthersAccelerationWithinRange(int? x, out int y)
    {
        y = x ?? SPrinter.Default.OthersAcceleration;

        if (y < SPrinter.Default.OthersAccelerationMin) y = SPrinter.Default.OthersAcceleration;
        else if (y > SPrinter.Default.OthersAccelerationMax) y = SPrinter.Default.OthersAcceleration;

        return _othersAcceleration == y;
    }

    private bool _useJerks;

    [JsonIgnore]
    public bool TrueUseJerks => _useJerks;

    [JsonProperty]
    public bool? UseJerks
    {
        get => _useJerks;
        set
        {
            if (_useJerks == value) return;

            _useJerks = value ?? SPrinter.Default.UseJerks;
            NotifyPropertyChanged();
        }
    }

    private int _inset0Jerk;

    [JsonIgnore]
    public int TrueInset0Jerk => _inset0Jerk;

    [JsonProperty]
    public int? Inset0Jerk
    {
        get => _inset0Jerk;
        set
        {
            if (Inset0JerkWithinRange(value, out int validValue)) return;

            _inset0Jerk = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool Inset0JerkWithinRange(int? x, out int y)
    {
        y = x ?? SPrinter.Default.Inset0Jerk;

        if (y < SPrinter.Default.Inset0JerkMin) y = SPrinter.Default.Inset0Jerk;
        else if (y > SPrinter.Default.Inset0JerkMax) y = SPrinter.Default.Inset0Jerk;

        return _inset0Jerk == y;
    }

    private int _othersJerk;

    [JsonIgnore]
    public int TrueOthersJerk => _othersJerk;

    [JsonProperty]
    public int? OthersJerk
    {
        get => _othersJerk;
        set
        {
            if (OthersJerkWithinRange(value, out int validValue)) return;

            _othersJerk = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool OthersJerkWithinRange(int? x, out int y)
    {
        y = x ?? SPrinter.Default.OthersJerk;

        if (y < SPrinter.Default.OthersJerkMin) y = SPrinter.Default.OthersJerk;
        else if (y > SPrinter.Default.OthersJerkMax) y = SPrinter.Default.OthersJerk;

        return _othersJerk == y;
    }

    private KinematicsType _kinematicsType;

    [JsonIgnore]
    public KinematicsType TrueKinematicsType => _kinematicsType;

    [JsonProperty]
    public KinematicsType? KinematicsType
    {
        get => _kinematicsType;
        set
        {
            if (_kinematicsType == value) return;

            _kinematicsType = value ?? SPrinter.Default.KinematicsType;
            NotifyPropertyChanged();
        }
    }

    private int _blocksBufferSize;

    [JsonIgnore]
    public int TrueBlocksBufferSize => _blocksBufferSize;

    [JsonProperty]
    public int? BlocksBufferSize
    {
        get => _blocksBufferSize;
        set
        {
            if (BlocksBufferSizeWithinRange(value, out int validValue)) return;

            _blocksBufferSize = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool BlocksBufferSizeWithinRange(int? x, out int y)
    {
        y = x ?? SPrinter.Default.BlocksBufferSize;

        if (y < SPrinter.Default.BlocksBufferSizeMin) y = SPrinter.Default.BlocksBufferSize;
        else if (y > SPrinter.Default.BlocksBufferSizeMax) y = SPrinter.Default.BlocksBufferSize;

        return _blocksBufferSize == y;
    }

    private double _defaultAccelerationRetract;

    [JsonIgnore]
    public double TrueDefaultAccelerationRetract => _defaultAccelerationRetract;

    [JsonProperty]
    public double? DefaultAccelerationRetract
    {
        get => _defaultAccelerationRetract;
        set
        {
            if (DefaultAccelerationRetractWithinRange(value, out double validValue)) return;

            _defaultAccelerationRetract = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool DefaultAccelerationRetractWithinRange(double? x, out double y)
    {
        y = x ?? SPrinter.Default.DefaultAccelerationRetract;

        if (y < SPrinter.Default.DefaultAccelerationRetractMin) y = SPrinter.Default.DefaultAccelerationRetract;
        else if (y > SPrinter.Default.DefaultAccelerationRetractMax) y = SPrinter.Default.DefaultAccelerationRetract;

        return Math.Abs(_defaultAccelerationRetract - y) < 0.0001;
    }

    private double _defaultAccelerationX;

    [JsonIgnore]
    public double TrueDefaultAccelerationX => _defaultAccelerationX;

    [JsonProperty]
    public double? DefaultAccelerationX
    {
        get => _defaultAccelerationX;
        set
        {
            if (DefaultAccelerationXWithinRange(value, out double validValue)) return;

            _defaultAccelerationX = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool DefaultAccelerationXWithinRange(double? x, out double y)
    {
        y = x ?? SPrinter.Default.DefaultAccelerationX;

        if (y < SPrinter.Default.DefaultAccelerationXMin) y = SPrinter.Default.DefaultAccelerationX;
        else if (y > SPrinter.Default.DefaultAccelerationXMax) y = SPrinter.Default.DefaultAccelerationX;

        return Math.Abs(_defaultAccelerationX - y) < 0.0001;
    }

    private double _defaultAccelerationY;

    [JsonIgnore]
    public double TrueDefaultAccelerationY => _defaultAccelerationY;

    [JsonProperty]
    public double? DefaultAccelerationY
    {
        get => _defaultAccelerationY;
        set
        {
            if (DefaultAccelerationYWithinRange(value, out double validValue)) return;

            _defaultAccelerationY = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool DefaultAccelerationYWithinRange(double? x, out double y)
    {
        y = x ?? SPrinter.Default.DefaultAccelerationY;

        if (y < SPrinter.Default.DefaultAccelerationYMin) y = SPrinter.Default.DefaultAccelerationY;
        else if (y > SPrinter.Default.DefaultAccelerationYMax) y = SPrinter.Default.DefaultAccelerationY;

        return Math.Abs(_defaultAccelerationY - y) < 0.0001;
    }

    private double _defaultAccelerationZ;

    [JsonIgnore]
    public double TrueDefaultAccelerationZ => _defaultAccelerationZ;

    [JsonProperty]
    public double? DefaultAccelerationZ
    {
        get => _defaultAccelerationZ;
        set
        {
            if (DefaultAccelerationZWithinRange(value, out double validValue)) return;

            _defaultAccelerationZ = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool DefaultAccelerationZWithinRange(double? x, out double y)
    {
        y = x ?? SPrinter.Default.DefaultAccelerationZ;

        if (y < SPrinter.Default.DefaultAccelerationZMin) y = SPrinter.Default.DefaultAccelerationZ;
        else if (y > SPrinter.Default.DefaultAccelerationZMax) y = SPrinter.Default.DefaultAccelerationZ;

        return Math.Abs(_defaultAccelerationZ - y) < 0.0001;
    }

    private double _defaultAccelerationE;

    [JsonIgnore]
    public double TrueDefaultAccelerationE => _defaultAccelerationE;

    [JsonProperty]
    public double? DefaultAccelerationE
    {
        get => _defaultAccelerationE;
        set
        {
            if (DefaultAccelerationEWithinRange(value, out double validValue)) return;

            _defaultAccelerationE = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool DefaultAccelerationEWithinRange(double? x, out double y)
    {
        y = x ?? SPrinter.Default.DefaultAccelerationE;

        if (y < SPrinter.Default.DefaultAccelerationEMin) y = SPrinter.Default.DefaultAccelerationE;
        else if (y > SPrinter.Default.DefaultAccelerationEMax) y = SPrinter.Default.DefaultAccelerationE;

        return Math.Abs(_defaultAccelerationE - y) < 0.0001;
    }

    private double _defaultJerkX;

    [JsonIgnore]
    public double TrueDefaultJerkX => _defaultJerkX;

    [JsonProperty]
    public double? DefaultJerkX
    {
        get => _defaultJerkX;
        set
        {
            if (DefaultJerkXWithinRange(value, out double validValue)) return;

            _defaultJerkX = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool DefaultJerkXWithinRange(double? x, out double y)
    {
        y = x ?? SPrinter.Default.DefaultJerkX;

        if (y < SPrinter.Default.DefaultJerkXMin) y = SPrinter.Default.DefaultJerkX;
        else if (y > SPrinter.Default.DefaultJerkXMax) y = SPrinter.Default.DefaultJerkX;

        return Math.Abs(_defaultJerkX - y) < 0.0001;
    }

    private double _defaultJerkY;

    [JsonIgnore]
    public double TrueDefaultJerkY => _defaultJerkY;

    [JsonProperty]
    public double? DefaultJerkY
    {
        get => _defaultJerkY;
        set
        {
            if (DefaultJerkYWithinRange(value, out double validValue)) return;

            _defaultJerkY = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool DefaultJerkYWithinRange(double? x, out double y)
    {
        y = x ?? SPrinter.Default.DefaultJerkY;

        if (y < SPrinter.Default.DefaultJerkYMin) y = SPrinter.Default.DefaultJerkY;
        else if (y > SPrinter.Default.DefaultJerkYMax) y = SPrinter.Default.DefaultJerkY;

        return Math.Abs(_defaultJerkY - y) < 0.0001;
    }

    private double _defaultJerkZ;

    [JsonIgnore]
    public double TrueDefaultJerkZ => _defaultJerkZ;

    [JsonProperty]
    public double? DefaultJerkZ
    {
        get => _defaultJerkZ;
        set
        {
            if (DefaultJerkZWithinRange(value, out double validValue)) return;

            _defaultJerkZ = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool DefaultJerkZWithinRange(double? x, out double y)
    {
        y = x ?? SPrinter.Default.DefaultJerkZ;

        if (y < SPrinter.Default.DefaultJerkZMin) y = SPrinter.Default.DefaultJerkZ;
        else if (y > SPrinter.Default.DefaultJerkZMax) y = SPrinter.Default.DefaultJerkZ;

        return Math.Abs(_defaultJerkZ - y) < 0.0001;
    }

    private double _defaultJerkE;

    [JsonIgnore]
    public double TrueDefaultJerkE => _defaultJerkE;

    [JsonProperty]
    public double? DefaultJerkE
    {
        get => _defaultJerkE;
        set
        {
            if (DefaultJerkEWithinRange(value, out double validValue)) return;

            _defaultJerkE = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool DefaultJerkEWithinRange(double? x, out double y)
    {
        y = x ?? SPrinter.Default.DefaultJerkE;

        if (y < SPrinter.Default.DefaultJerkEMin) y = SPrinter.Default.DefaultJerkE;
        else if (y > SPrinter.Default.DefaultJerkEMax) y = SPrinter.Default.DefaultJerkE;

        return Math.Abs(_defaultJerkE - y) < 0.0001;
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
        y = x ?? SPrinter.Default.Version;

        if (y < SPrinter.Default.VersionMin) y = SPrinter.Default.Version;
        else if (y > SPrinter.Default.VersionMax) y = SPrinter.Default.Version;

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

            _isBelmetoApproved = value ?? SPrinter.Default.IsBelmetoApproved;
            NotifyPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    public PrinterMemento()
    {
        ExtrudersP = new List<IExtruderPMemento>();
        ExtrudersPF = new List<IExtruderPFMemento>();
    }

    [ExcludeFromCodeCoverage]
    public PrinterMemento(IPrinterMemento memento)
    {
        Name = memento.Name;
        GUID = memento.GUID;
        Description = memento.Description;
        StartGCode = memento.StartGCode;
        EndGCode = memento.EndGCode;
        ExtrudersP = memento.ExtrudersP.Select(e => (IExtruderPMemento)new ExtruderPMemento(e)).ToList();
        ExtrudersPF = memento.ExtrudersPF.Select(e => (IExtruderPFMemento)new ExtruderPFMemento(e)).ToList();
        TravelSpeedXY = memento.TravelSpeedXY;
        TravelSpeedZ = memento.TravelSpeedZ;
        Width = memento.Width;
        Length = memento.Length;
        Height = memento.Height;
        HomeXPosition = memento.HomeXPosition;
        HomeYPosition = memento.HomeYPosition;
        HomeZPosition = memento.HomeZPosition;
        HasHeatedTable = memento.HasHeatedTable;
        TableHeatupSpeed = memento.TableHeatupSpeed;
        AdditionalRetractMM = memento.AdditionalRetractMM;
        DoUnretractBeforeToolChange = memento.DoUnretractBeforeToolChange;
        OnChangeExtruderUpMM = memento.OnChangeExtruderUpMM;
        UseAccelerations = memento.UseAccelerations;
        Inset0Acceleration = memento.Inset0Acceleration;
        OthersAcceleration = memento.OthersAcceleration;
        UseJerks = memento.UseJerks;
        Inset0Jerk = memento.Inset0Jerk;
        OthersJerk = memento.OthersJerk;
        KinematicsType = memento.KinematicsType;
        BlocksBufferSize = memento.BlocksBufferSize;
        DefaultAccelerationRetract = memento.DefaultAccelerationRetract;
        DefaultAccelerationX = memento.DefaultAccelerationX;
        DefaultAccelerationY = memento.DefaultAccelerationY;
        DefaultAccelerationZ = memento.DefaultAccelerationZ;
        DefaultAccelerationE = memento.DefaultAccelerationE;
        DefaultJerkX = memento.DefaultJerkX;
        DefaultJerkY = memento.DefaultJerkY;
        DefaultJerkZ = memento.DefaultJerkZ;
        DefaultJerkE = memento.DefaultJerkE;
        Version = memento.Version;
        IsBelmetoApproved = memento.IsBelmetoApproved;
    }

    /// <summary>Set all settings with memory from default-memory.</summary>
    public void SetDefault()
    {
        Name ??= SPrinter.Default.Name;
        Description ??= SPrinter.Default.Description;
        StartGCode ??= SPrinter.Default.StartGCode;
        EndGCode ??= SPrinter.Default.EndGCode;
        var extruderP = new ExtruderPMemento();
        extruderP.SetDefault();
        ExtrudersP = new List<IExtruderPMemento> { extruderP };
        var extruderPF = new ExtruderPFMemento();
        extruderPF.SetDefault();
        ExtrudersPF = new List<IExtruderPFMemento> { extruderPF };
        TravelSpeedXY = SPrinter.Default.TravelSpeedXY;
        TravelSpeedZ = SPrinter.Default.TravelSpeedZ;
        Width = SPrinter.Default.Width;
        Length = SPrinter.Default.Length;
        Height = SPrinter.Default.Height;
        HomeXPosition = SPrinter.Default.HomeXPosition;
        HomeYPosition = SPrinter.Default.HomeYPosition;
        HomeZPosition = SPrinter.Default.HomeZPosition;
        HasHeatedTable = SPrinter.Default.HasHeatedTable;
        TableHeatupSpeed = SPrinter.Default.TableHeatupSpeed;
        AdditionalRetractMM = SPrinter.Default.AdditionalRetractMM;
        DoUnretractBeforeToolChange = SPrinter.Default.DoUnretractBeforeToolChange;
        OnChangeExtruderUpMM = SPrinter.Default.OnChangeExtruderUpMM;
        UseAccelerations = SPrinter.Default.UseAccelerations;
        Inset0Acceleration = SPrinter.Default.Inset0Acceleration;
        OthersAcceleration = SPrinter.Default.OthersAcceleration;
        UseJerks = SPrinter.Default.UseJerks;
        Inset0Jerk = SPrinter.Default.Inset0Jerk;
        OthersJerk = SPrinter.Default.OthersJerk;
        KinematicsType = SPrinter.Default.KinematicsType;
        BlocksBufferSize = SPrinter.Default.BlocksBufferSize;
        DefaultAccelerationRetract = SPrinter.Default.DefaultAccelerationRetract;
        DefaultAccelerationX = SPrinter.Default.DefaultAccelerationX;
        DefaultAccelerationY = SPrinter.Default.DefaultAccelerationY;
        DefaultAccelerationZ = SPrinter.Default.DefaultAccelerationZ;
        DefaultAccelerationE = SPrinter.Default.DefaultAccelerationE;
        DefaultJerkX = SPrinter.Default.DefaultJerkX;
        DefaultJerkY = SPrinter.Default.DefaultJerkY;
        DefaultJerkZ = SPrinter.Default.DefaultJerkZ;
        DefaultJerkE = SPrinter.Default.DefaultJerkE;
        Version = SPrinter.Default.Version;
        IsBelmetoApproved = SPrinter.Default.IsBelmetoApproved;
    }

    /// <summary>Compares two mementos by name, identity and every setting.</summary>
    public static IEqualityComparer<IPrinterMemento> PrinterMementoComparer { get; } = new SettingsComparer();

    private sealed class SettingsComparer : IEqualityComparer<IPrinterMemento>
    {
        public bool Equals(IPrinterMemento x, IPrinterMemento y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;

            return object.Equals(x.Name, y.Name)
                   && object.Equals(x.GUID, y.GUID)
                   && object.Equals(x.Description, y.Description)
                   && object.Equals(x.StartGCode, y.StartGCode)
                   && object.Equals(x.EndGCode, y.EndGCode)
                   && x.TrueTravelSpeedXY == y.TrueTravelSpeedXY
                   && x.TrueTravelSpeedZ == y.TrueTravelSpeedZ
                   && x.TrueWidth == y.TrueWidth
                   && x.TrueLength == y.TrueLength
                   && x.TrueHeight == y.TrueHeight
                   && x.TrueHomeXPosition == y.TrueHomeXPosition
                   && x.TrueHomeYPosition == y.TrueHomeYPosition
                   && x.TrueHomeZPosition == y.TrueHomeZPosition
                   && x.TrueHasHeatedTable == y.TrueHasHeatedTable
                   && x.TrueTableHeatupSpeed == y.TrueTableHeatupSpeed
                   && x.TrueAdditionalRetractMM == y.TrueAdditionalRetractMM
                   && x.TrueDoUnretractBeforeToolChange == y.TrueDoUnretractBeforeToolChange
                   && x.TrueOnChangeExtruderUpMM == y.TrueOnChangeExtruderUpMM
                   && x.TrueUseAccelerations == y.TrueUseAccelerations
                   && x.TrueInset0Acceleration == y.TrueInset0Acceleration
                   && x.TrueOthersAcceleration == y.TrueOthersAcceleration
                   && x.TrueUseJerks == y.TrueUseJerks
                   && x.TrueInset0Jerk == y.TrueInset0Jerk
                   && x.TrueOthersJerk == y.TrueOthersJerk
                   && x.TrueKinematicsType == y.TrueKinematicsType
                   && x.TrueBlocksBufferSize == y.TrueBlocksBufferSize
                   && x.TrueDefaultAccelerationRetract == y.TrueDefaultAccelerationRetract
                   && x.TrueDefaultAccelerationX == y.TrueDefaultAccelerationX
                   && x.TrueDefaultAccelerationY == y.TrueDefaultAccelerationY
                   && x.TrueDefaultAccelerationZ == y.TrueDefaultAccelerationZ
                   && x.TrueDefaultAccelerationE == y.TrueDefaultAccelerationE
                   && x.TrueDefaultJerkX == y.TrueDefaultJerkX
                   && x.TrueDefaultJerkY == y.TrueDefaultJerkY
                   && x.TrueDefaultJerkZ == y.TrueDefaultJerkZ
                   && x.TrueDefaultJerkE == y.TrueDefaultJerkE
                   && x.TrueVersion == y.TrueVersion
                   && x.TrueIsBelmetoApproved == y.TrueIsBelmetoApproved;
        }

        public int GetHashCode(IPrinterMemento obj)
        {
            return HashCode.Combine(obj.Name, obj.GUID, obj.TrueVersion);
        }
    }
}
