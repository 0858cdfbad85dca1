using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Cyrinia.Settings.ValidValues;
using Newtonsoft.Json;
using System.Drawing;

namespace Cyrinia.Settings.Memento;

/// <summary>
/// A plastic material (filament) of the legacy settings. Each setting is kept as its valid value (True*); the nullable
/// property is what the settings file holds, checked against the ranges of <see cref="SMaterialP"/>.
/// </summary>
public class MaterialPMemento : IMaterialPMemento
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

    private string _plasticType;

    [JsonProperty]
    public string PlasticType
    {
        get => _plasticType;
        set
        {
            if (Equals(_plasticType, value)) return;

            _plasticType = value;
            NotifyPropertyChanged();
        }
    }

    private Color _color;

    [JsonProperty]
    public Color Color
    {
        get => _color;
        set
        {
            if (Equals(_color, value)) return;

            _color = value;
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

    private double _filamentDiameter;

    [JsonIgnore]
    public double TrueFilamentDiameter => _filamentDiameter;

    [JsonProperty]
    public double? FilamentDiameter
    {
        get => _filamentDiameter;
        set
        {
            if (FilamentDiameterWithinRange(value, out double validValue)) return;

            _filamentDiameter = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool FilamentDiameterWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialP.Default.FilamentDiameter;

        if (y < SMaterialP.Default.FilamentDiameterMin) y = SMaterialP.Default.FilamentDiameter;
        else if (y > SMaterialP.Default.FilamentDiameterMax) y = SMaterialP.Default.FilamentDiameter;

        return Math.Abs(_filamentDiameter - y) < 0.0001;
    }

    private double _extrusionMultiplierP;

    [JsonIgnore]
    public double TrueExtrusionMultiplierP => _extrusionMultiplierP;

    [JsonProperty]
    public double? ExtrusionMultiplierP
    {
        get => _extrusionMultiplierP;
        set
        {
            if (ExtrusionMultiplierPWithinRange(value, out double validValue)) return;

            _extrusionMultiplierP = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool ExtrusionMultiplierPWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialP.Default.ExtrusionMultiplierP;

        if (y < SMaterialP.Default.ExtrusionMultiplierPMin) y = SMaterialP.Default.ExtrusionMultiplierP;
        else if (y > SMaterialP.Default.ExtrusionMultiplierPMax) y = SMaterialP.Default.ExtrusionMultiplierP;

        return Math.Abs(_extrusionMultiplierP - y) < 0.0001;
    }

    private int _temperaturePrint;

    [JsonIgnore]
    public int TrueTemperaturePrint => _temperaturePrint;

    [JsonProperty]
    public int? TemperaturePrint
    {
        get => _temperaturePrint;
        set
        {
            if (TemperaturePrintWithinRange(value, out int validValue)) return;

            _temperaturePrint = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool TemperaturePrintWithinRange(int? x, out int y)
    {
        y = x ?? SMaterialP.Default.TemperaturePrint;

        if (y < SMaterialP.Default.TemperaturePrintMin) y = SMaterialP.Default.TemperaturePrint;
        else if (y > SMaterialP.Default.TemperaturePrintMax) y = SMaterialP.Default.TemperaturePrint;

        return _temperaturePrint == y;
    }

    private int _temperatureOnFLs;

    [JsonIgnore]
    public int TrueTemperatureOnFLs => _temperatureOnFLs;

    [JsonProperty]
    public int? TemperatureOnFLs
    {
        get => _temperatureOnFLs;
        set
        {
            if (TemperatureOnFLsWithinRange(value, out int validValue)) return;

            _temperatureOnFLs = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool TemperatureOnFLsWithinRange(int? x, out int y)
    {
        y = x ?? SMaterialP.Default.TemperatureOnFLs;

        if (y < SMaterialP.Default.TemperatureOnFLsMin) y = SMaterialP.Default.TemperatureOnFLs;
        else if (y > SMaterialP.Default.TemperatureOnFLsMax) y = SMaterialP.Default.TemperatureOnFLs;

        return _temperatureOnFLs == y;
    }

    private double _firstLayersHeightMM;

    [JsonIgnore]
    public double TrueFirstLayersHeightMM => _firstLayersHeightMM;

    [JsonProperty]
    public double? FirstLayersHeightMM
    {
        get => _firstLayersHeightMM;
        set
        {
            if (FirstLayersHeightMMWithinRange(value, out double validValue)) return;

            _firstLayersHeightMM = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool FirstLayersHeightMMWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialP.Default.FirstLayersHeightMM;

        if (y < SMaterialP.Default.FirstLayersHeightMMMin) y = SMaterialP.Default.FirstLayersHeightMM;
        else if (y > SMaterialP.Default.FirstLayersHeightMMMax) y = SMaterialP.Default.FirstLayersHeightMM;

        return Math.Abs(_firstLayersHeightMM - y) < 0.0001;
    }

    private bool _enablePreheat;

    [JsonIgnore]
    public bool TrueEnablePreheat => _enablePreheat;

    [JsonProperty]
    public bool? EnablePreheat
    {
        get => _enablePreheat;
        set
        {
            if (_enablePreheat == value) return;

            _enablePreheat = value ?? SMaterialP.Default.EnablePreheat;
            NotifyPropertyChanged();
        }
    }

    private int _temperaturePreheat;

    [JsonIgnore]
    public int TrueTemperaturePreheat => _temperaturePreheat;

    [JsonProperty]
    public int? TemperaturePreheat
    {
        get => _temperaturePreheat;
        set
        {
            if (TemperaturePreheatWithinRange(value, out int validValue)) return;

            _temperaturePreheat = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool TemperaturePreheatWithinRange(int? x, out int y)
    {
        y = x ?? SMaterialP.Default.TemperaturePreheat;

        if (y < SMaterialP.Default.TemperaturePreheatMin) y = SMaterialP.Default.TemperaturePreheat;
        else if (y > SMaterialP.Default.TemperaturePreheatMax) y = SMaterialP.Default.TemperaturePreheat;

        return _temperaturePreheat == y;
    }

    private int _temperatureWait;

    [JsonIgnore]
    public int TrueTemperatureWait => _temperatureWait;

    [JsonProperty]
    public int? TemperatureWait
    {
        get => _temperatureWait;
        set
        {
            if (TemperatureWaitWithinRange(value, out int validValue)) return;

            _temperatureWait = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool TemperatureWaitWithinRange(int? x, out int y)
    {
        y = x ?? SMaterialP.Default.TemperatureWait;

        if (y < SMaterialP.Default.TemperatureWaitMin) y = SMaterialP.Default.TemperatureWait;
        else if (y > SMaterialP.Default.TemperatureWaitMax) y = SMaterialP.Default.TemperatureWait;

        return _temperatureWait == y;
    }

    private int _bedHeatupTemperature;

    [JsonIgnore]
    public int TrueBedHeatupTemperature => _bedHeatupTemperature;

    [JsonProperty]
    public int? BedHeatupTemperature
    {
        get => _bedHeatupTemperature;
        set
        {
            if (BedHeatupTemperatureWithinRange(value, out int validValue)) return;

            _bedHeatupTemperature = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool BedHeatupTemperatureWithinRange(int? x, out int y)
    {
        y = x ?? SMaterialP.Default.BedHeatupTemperature;

        if (y < SMaterialP.Default.BedHeatupTemperatureMin) y = SMaterialP.Default.BedHeatupTemperature;
        else if (y > SMaterialP.Default.BedHeatupTemperatureMax) y = SMaterialP.Default.BedHeatupTemperature;

        return _bedHeatupTemperature == y;
    }

    private int _bedHeatupOnFLs;

    [JsonIgnore]
    public int TrueBedHeatupOnFLs => _bedHeatupOnFLs;

    [JsonProperty]
    public int? BedHeatupOnFLs
    {
        get => _bedHeatupOnFLs;
        set
        {
            if (BedHeatupOnFLsWithinRange(value, out int validValue)) return;

            _bedHeatupOnFLs = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool BedHeatupOnFLsWithinRange(int? x, out int y)
    {
        y = x ?? SMaterialP.Default.BedHeatupOnFLs;

        if (y < SMaterialP.Default.BedHeatupOnFLsMin) y = SMaterialP.Default.BedHeatupOnFLs;
        else if (y > SMaterialP.Default.BedHeatupOnFLsMax) y = SMaterialP.Default.BedHeatupOnFLs;

        return _bedHeatupOnFLs == y;
    }

    private int _retractionSpeed;

    [JsonIgnore]
    public int TrueRetractionSpeed => _retractionSpeed;

    [JsonProperty]
    public int? RetractionSpeed
    {
        get => _retractionSpeed;
        set
        {
            if (RetractionSpeedWithinRange(value, out int validValue)) return;

            _retractionSpeed = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool RetractionSpeedWithinRange(int? x, out int y)
    {
        y = x ?? SMaterialP.Default.RetractionSpeed;

        if (y < SMaterialP.Default.RetractionSpeedMin) y = SMaterialP.Default.RetractionSpeed;
        else if (y > SMaterialP.Default.RetractionSpeedMax) y = SMaterialP.Default.RetractionSpeed;

        return _retractionSpeed == y;
    }

    private double _retractionLengthOnTravel;

    [JsonIgnore]
    public double TrueRetractionLengthOnTravel => _retractionLengthOnTravel;

    [JsonProperty]
    public double? RetractionLengthOnTravel
    {
        get => _retractionLengthOnTravel;
        set
        {
            if (RetractionLengthOnTravelWithinRange(value, out double validValue)) return;

            _retractionLengthOnTravel = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool RetractionLengthOnTravelWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialP.Default.RetractionLengthOnTravel;

        if (y < SMaterialP.Default.RetractionLengthOnTravelMin) y = SMaterialP.Default.RetractionLengthOnTravel;
        else if (y > SMaterialP.Default.RetractionLengthOnTravelMax) y = SMaterialP.Default.RetractionLengthOnTravel;

        return Math.Abs(_retractionLengthOnTravel - y) < 0.0001;
    }

    private double _retractionLengthOnChangingExtruder;

    [JsonIgnore]
    public double TrueRetractionLengthOnChangingExtruder => _retractionLengthOnChangingExtruder;

    [JsonProperty]
    public double? RetractionLengthOnChangingExtruder
    {
        get => _retractionLengthOnChangingExtruder;
        set
        {
            if (RetractionLengthOnChangingExtruderWithinRange(value, out double validValue)) return;

            _retractionLengthOnChangingExtruder = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool RetractionLengthOnChangingExtruderWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialP.Default.RetractionLengthOnChangingExtruder;

        if (y < SMaterialP.Default.RetractionLengthOnChangingExtruderMin) y = SMaterialP.Default.RetractionLengthOnChangingExtruder;
        else if (y > SMaterialP.Default.RetractionLengthOnChangingExtruderMax) y = SMaterialP.Default.RetractionLengthOnChangingExtruder;

        return Math.Abs(_retractionLengthOnChangingExtruder - y) < 0.0001;
    }

    private double _retractMinimumTravelOnCrossing;

    [JsonIgnore]
    public double TrueRetractMinimumTravelOnCrossing => _retractMinimumTravelOnCrossing;

    [JsonProperty]
    public double? RetractMinimumTravelOnCrossing
    {
        get => _retractMinimumTravelOnCrossing;
        set
        {
            if (RetractMinimumTravelOnCrossingWithinRange(value, out double validValue)) return;

            _retractMinimumTravelOnCrossing = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool RetractMinimumTravelOnCrossingWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialP.Default.RetractMinimumTravelOnCrossing;

        if (y < SMaterialP.Default.RetractMinimumTravelOnCrossingMin) y = SMaterialP.Default.RetractMinimumTravelOnCrossing;
        else if (y > SMaterialP.Default.RetractMinimumTravelOnCrossingMax) y = SMaterialP.Default.RetractMinimumTravelOnCrossing;

        return Math.Abs(_retractMinimumTravelOnCrossing - y) < 0.0001;
    }

    private double _retractMinimumTravelNoCrossing;

    [JsonIgnore]
    public double TrueRetractMinimumTravelNoCrossing => _retractMinimumTravelNoCrossing;

    [JsonProperty]
    public double? RetractMinimumTravelNoCrossing
    {
        get => _retractMinimumTravelNoCrossing;
        set
        {
            if (RetractMinimumTravelNoCrossingWithinRange(value, out double validValue)) return;

            _retractMinimumTravelNoCrossing = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool RetractMinimumTravelNoCrossingWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialP.Default.RetractMinimumTravelNoCrossing;

        if (y < SMaterialP.Default.RetractMinimumTravelNoCrossingMin) y = SMaterialP.Default.RetractMinimumTravelNoCrossing;
        else if (y > SMaterialP.Default.RetractMinimumTravelNoCrossingMax) y = SMaterialP.Default.RetractMinimumTravelNoCrossing;

        return Math.Abs(_retractMinimumTravelNoCrossing - y) < 0.0001;
    }

    private double _coastAtEndLength;

    [JsonIgnore]
    public double TrueCoastAtEndLength => _coastAtEndLength;

    [JsonProperty]
    public double? CoastAtEndLength
    {
        get => _coastAtEndLength;
        set
        {
            if (CoastAtEndLengthWithinRange(value, out double validValue)) return;

            _coastAtEndLength = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool CoastAtEndLengthWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialP.Default.CoastAtEndLength;

        if (y < SMaterialP.Default.CoastAtEndLengthMin) y = SMaterialP.Default.CoastAtEndLength;
        else if (y > SMaterialP.Default.CoastAtEndLengthMax) y = SMaterialP.Default.CoastAtEndLength;

        return Math.Abs(_coastAtEndLength - y) < 0.0001;
    }

    private double _wipeNozzleLength;

    [JsonIgnore]
    public double TrueWipeNozzleLength => _wipeNozzleLength;

    [JsonProperty]
    public double? WipeNozzleLength
    {
        get => _wipeNozzleLength;
        set
        {
            if (WipeNozzleLengthWithinRange(value, out double validValue)) return;

            _wipeNozzleLength = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool WipeNozzleLengthWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialP.Default.WipeNozzleLength;

        if (y < SMaterialP.Default.WipeNozzleLengthMin) y = SMaterialP.Default.WipeNozzleLength;
        else if (y > SMaterialP.Default.WipeNozzleLengthMax) y = SMaterialP.Default.WipeNozzleLength;

        return Math.Abs(_wipeNozzleLength - y) < 0.0001;
    }

    private int _extraSpeedP;

    [JsonIgnore]
    public int TrueExtraSpeedP => _extraSpeedP;

    [JsonProperty]
    public int? ExtraSpeedP
    {
        get => _extraSpeedP;
        set
        {
            if (ExtraSpeedPWithinRange(value, out int validValue)) return;

            _extraSpeedP = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool ExtraSpeedPWithinRange(int? x, out int y)
    {
        y = x ?? SMaterialP.Default.ExtraSpeedP;

        if (y < SMaterialP.Default.ExtraSpeedPMin) y = SMaterialP.Default.ExtraSpeedP;
        else if (y > SMaterialP.Default.ExtraSpeedPMax) y = SMaterialP.Default.ExtraSpeedP;

        return _extraSpeedP == y;
    }

    private double _extraLengthP;

    [JsonIgnore]
    public double TrueExtraLengthP => _extraLengthP;

    [JsonProperty]
    public double? ExtraLengthP
    {
        get => _extraLengthP;
        set
        {
            if (ExtraLengthPWithinRange(value, out double validValue)) return;

            _extraLengthP = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool ExtraLengthPWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialP.Default.ExtraLengthP;

        if (y < SMaterialP.Default.ExtraLengthPMin) y = SMaterialP.Default.ExtraLengthP;
        else if (y > SMaterialP.Default.ExtraLengthPMax) y = SMaterialP.Default.ExtraLengthP;

        return Math.Abs(_extraLengthP - y) < 0.0001;
    }

    private double _extraLengthPOnToolChange;

    [JsonIgnore]
    public double TrueExtraLengthPOnToolChange => _extraLengthPOnToolChange;

    [JsonProperty]
    public double? ExtraLengthPOnToolChange
    {
        get => _extraLengthPOnToolChange;
        set
        {
            if (ExtraLengthPOnToolChangeWithinRange(value, out double validValue)) return;

            _extraLengthPOnToolChange = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool ExtraLengthPOnToolChangeWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialP.Default.ExtraLengthPOnToolChange;

        if (y < SMaterialP.Default.ExtraLengthPOnToolChangeMin) y = SMaterialP.Default.ExtraLengthPOnToolChange;
        else if (y > SMaterialP.Default.ExtraLengthPOnToolChangeMax) y = SMaterialP.Default.ExtraLengthPOnToolChange;

        return Math.Abs(_extraLengthPOnToolChange - y) < 0.0001;
    }

    private double _zhopP;

    [JsonIgnore]
    public double TrueZhopP => _zhopP;

    [JsonProperty]
    public double? ZhopP
    {
        get => _zhopP;
        set
        {
            if (ZhopPWithinRange(value, out double validValue)) return;

            _zhopP = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool ZhopPWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialP.Default.ZhopP;

        if (y < SMaterialP.Default.ZhopPMin) y = SMaterialP.Default.ZhopP;
        else if (y > SMaterialP.Default.ZhopPMax) y = SMaterialP.Default.ZhopP;

        return Math.Abs(_zhopP - y) < 0.0001;
    }

    private bool _enablePrintCooling;

    [JsonIgnore]
    public bool TrueEnablePrintCooling => _enablePrintCooling;

    [JsonProperty]
    public bool? EnablePrintCooling
    {
        get => _enablePrintCooling;
        set
        {
            if (_enablePrintCooling == value) return;

            _enablePrintCooling = value ?? SMaterialP.Default.EnablePrintCooling;
            NotifyPropertyChanged();
        }
    }

    private double _firstLayersFanHeight;

    [JsonIgnore]
    public double TrueFirstLayersFanHeight => _firstLayersFanHeight;

    [JsonProperty]
    public double? FirstLayersFanHeight
    {
        get => _firstLayersFanHeight;
        set
        {
            if (FirstLayersFanHeightWithinRange(value, out double validValue)) return;

            _firstLayersFanHeight = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool FirstLayersFanHeightWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialP.Default.FirstLayersFanHeight;

        if (y < SMaterialP.Default.FirstLayersFanHeightMin) y = SMaterialP.Default.FirstLayersFanHeight;
        else if (y > SMaterialP.Default.FirstLayersFanHeightMax) y = SMaterialP.Default.FirstLayersFanHeight;

        return Math.Abs(_firstLayersFanHeight - y) < 0.0001;
    }

    private int _firstLayersFanSpeed;

    [JsonIgnore]
    public int TrueFirstLayersFanSpeed => _firstLayersFanSpeed;

    [JsonProperty]
    public int? FirstLayersFanSpeed
    {
        get => _firstLayersFanSpeed;
        set
        {
            if (FirstLayersFanSpeedWithinRange(value, out int validValue)) return;

            _firstLayersFanSpeed = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool FirstLayersFanSpeedWithinRange(int? x, out int y)
    {
        y = x ?? SMaterialP.Default.FirstLayersFanSpeed;

        if (y < SMaterialP.Default.FirstLayersFanSpeedMin) y = SMaterialP.Default.FirstLayersFanSpeed;
        else if (y > SMaterialP.Default.FirstLayersFanSpeedMax) y = SMaterialP.Default.FirstLayersFanSpeed;

        return _firstLayersFanSpeed == y;
    }

    private int _regularFanSpeed;

    [JsonIgnore]
    public int TrueRegularFanSpeed => _regularFanSpeed;

    [JsonProperty]
    public int? RegularFanSpeed
    {
        get => _regularFanSpeed;
        set
        {
            if (RegularFanSpeedWithinRange(value, out int validValue)) return;

            _regularFanSpeed = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool RegularFanSpeedWithinRange(int? x, out int y)
    {
        y = x ?? SMaterialP.Default.RegularFanSpeed;

        if (y < SMaterialP.Default.RegularFanSpeedMin) y = SMaterialP.Default.RegularFanSpeed;
        else if (y > SMaterialP.Default.RegularFanSpeedMax) y = SMaterialP.Default.RegularFanSpeed;

        return _regularFanSpeed == y;
    }

    private int _maximumFanSpeed;

    [JsonIgnore]
    public int TrueMaximumFanSpeed => _maximumFanSpeed;

    [JsonProperty]
    public int? MaximumFanSpeed
    {
        get => _maximumFanSpeed;
        set
        {
            if (MaximumFanSpeedWithinRange(value, out int validValue)) return;

            _maximumFanSpeed = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool MaximumFanSpeedWithinRange(int? x, out int y)
    {
        y = x ?? SMaterialP.Default.MaximumFanSpeed;

        if (y < SMaterialP.Default.MaximumFanSpeedMin) y = SMaterialP.Default.MaximumFanSpeed;
        else if (y > SMaterialP.Default.MaximumFanSpeedMax) y = SMaterialP.Default.MaximumFanSpeed;

        return _maximumFanSpeed == y;
    }

    private int _minLayerTimeForCooling;

    [JsonIgnore]
    public int TrueMinLayerTimeForCooling => _minLayerTimeForCooling;

    [JsonProperty]
    public int? MinLayerTimeForCooling
    {
        get => _minLayerTimeForCooling;
        set
        {
            if (MinLayerTimeForCoolingWithinRange(value, out int validValue)) return;

            _minLayerTimeForCooling = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool MinLayerTimeForCoolingWithinRange(int? x, out int y)
    {
        y = x ?? SMaterialP.Default.MinLayerTimeForCooling;

        if (y < SMaterialP.Default.MinLayerTimeForCoolingMin) y = SMaterialP.Default.MinLayerTimeForCooling;
        else if (y > SMaterialP.Default.MinLayerTimeForCoolingMax) y = SMaterialP.Default.MinLayerTimeForCooling;

        return _minLayerTimeForCooling == y;
    }

    private double _density;

    [JsonIgnore]
    public double TrueDensity => _density;

    [JsonProperty]
    public double? Density
    {
        get => _density;
        set
        {
            if (DensityWithinRange(value, out double validValue)) return;

            _density = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool DensityWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialP.Default.Density;

        if (y < SMaterialP.Default.DensityMin) y = SMaterialP.Default.Density;
        else if (y > SMaterialP.Default.DensityMax) y = SMaterialP.Default.Density;

        return Math.Abs(_density - y) < 0.0001;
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
        y = x ?? SMaterialP.Default.CostPerSpool;

        if (y < SMaterialP.Default.CostPerSpoolMin) y = SMaterialP.Default.CostPerSpool;
        else if (y > SMaterialP.Default.CostPerSpoolMax) y = SMaterialP.Default.CostPerSpool;

        return Math.Abs(_costPerSpool - y) < 0.0001;
    }

    private double _spoolWeight;

    [JsonIgnore]
    public double TrueSpoolWeight => _spoolWeight;

    [JsonProperty]
    public double? SpoolWeight
    {
        get => _spoolWeight;
        set
        {
            if (SpoolWeightWithinRange(value, out double validValue)) return;

            _spoolWeight = validValue;
            NotifyPropertyChanged();
        }
    }

    private bool SpoolWeightWithinRange(double? x, out double y)
    {
        y = x ?? SMaterialP.Default.SpoolWeight;

        if (y < SMaterialP.Default.SpoolWeightMin) y = SMaterialP.Default.SpoolWeight;
        else if (y > SMaterialP.Default.SpoolWeightMax) y = SMaterialP.Default.SpoolWeight;

        return Math.Abs(_spoolWeight - y) < 0.0001;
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
        y = x ?? SMaterialP.Default.Version;

        if (y < SMaterialP.Default.VersionMin) y = SMaterialP.Default.Version;
        else if (y > SMaterialP.Default.VersionMax) y = SMaterialP.Default.Version;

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

            _isBelmetoApproved = value ?? SMaterialP.Default.IsBelmetoApproved;
            NotifyPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    public MaterialPMemento()
    {
    }

    [ExcludeFromCodeCoverage]
    public MaterialPMemento(IMaterialPMemento memento)
    {
        Name = memento.Name;
        GUID = memento.GUID;
        PlasticType = memento.PlasticType;
        Color = memento.Color;
        Description = memento.Description;
        FilamentDiameter = memento.FilamentDiameter;
        ExtrusionMultiplierP = memento.ExtrusionMultiplierP;
        TemperaturePrint = memento.TemperaturePrint;
        TemperatureOnFLs = memento.TemperatureOnFLs;
        FirstLayersHeightMM = memento.FirstLayersHeightMM;
        EnablePreheat = memento.EnablePreheat;
        TemperaturePreheat = memento.TemperaturePreheat;
        TemperatureWait = memento.TemperatureWait;
        BedHeatupTemperature = memento.BedHeatupTemperature;
        BedHeatupOnFLs = memento.BedHeatupOnFLs;
        RetractionSpeed = memento.RetractionSpeed;
        RetractionLengthOnTravel = memento.RetractionLengthOnTravel;
        RetractionLengthOnChangingExtruder = memento.RetractionLengthOnChangingExtruder;
        RetractMinimumTravelOnCrossing = memento.RetractMinimumTravelOnCrossing;
        RetractMinimumTravelNoCrossing = memento.RetractMinimumTravelNoCrossing;
        CoastAtEndLength = memento.CoastAtEndLength;
        WipeNozzleLength = memento.WipeNozzleLength;
        ExtraSpeedP = memento.ExtraSpeedP;
        ExtraLengthP = memento.ExtraLengthP;
        ExtraLengthPOnToolChange = memento.ExtraLengthPOnToolChange;
        ZhopP = memento.ZhopP;
        EnablePrintCooling = memento.EnablePrintCooling;
        FirstLayersFanHeight = memento.FirstLayersFanHeight;
        FirstLayersFanSpeed = memento.FirstLayersFanSpeed;
        RegularFanSpeed = memento.RegularFanSpeed;
        MaximumFanSpeed = memento.MaximumFanSpeed;
        MinLayerTimeForCooling = memento.MinLayerTimeForCooling;
        Density = memento.Density;
        CostPerSpool = memento.CostPerSpool;
        SpoolWeight = memento.SpoolWeight;
        Version = memento.Version;
        IsBelmetoApproved = memento.IsBelmetoApproved;
    }

    /// <summary>Set all settings with memory from default-memory.</summary>
    public void SetDefault()
    {
        Name ??= SMaterialP.Default.Name;
        PlasticType ??= SMaterialP.Default.PlasticType;
        Color = Color.White;
        Description ??= SMaterialP.Default.Description;
        FilamentDiameter = SMaterialP.Default.FilamentDiameter;
        ExtrusionMultiplierP = SMaterialP.Default.ExtrusionMultiplierP;
        TemperaturePrint = SMaterialP.Default.TemperaturePrint;
        TemperatureOnFLs = SMaterialP.Default.TemperatureOnFLs;
        FirstLayersHeightMM = SMaterialP.Default.FirstLayersHeightMM;
        EnablePreheat = SMaterialP.Default.EnablePreheat;
        TemperaturePreheat = SMaterialP.Default.TemperaturePreheat;
        TemperatureWait = SMaterialP.Default.TemperatureWait;
        BedHeatupTemperature = SMaterialP.Default.BedHeatupTemperature;
        BedHeatupOnFLs = SMaterialP.Default.BedHeatupOnFLs;
        RetractionSpeed = SMaterialP.Default.RetractionSpeed;
        RetractionLengthOnTravel = SMaterialP.Default.RetractionLengthOnTravel;
        RetractionLengthOnChangingExtruder = SMaterialP.Default.RetractionLengthOnChangingExtruder;
        RetractMinimumTravelOnCrossing = SMaterialP.Default.RetractMinimumTravelOnCrossing;
        RetractMinimumTravelNoCrossing = SMaterialP.Default.RetractMinimumTravelNoCrossing;
        CoastAtEndLength = SMaterialP.Default.CoastAtEndLength;
        WipeNozzleLength = SMaterialP.Default.WipeNozzleLength;
        ExtraSpeedP = SMaterialP.Default.ExtraSpeedP;
        ExtraLengthP = SMaterialP.Default.ExtraLengthP;
        ExtraLengthPOnToolChange = SMaterialP.Default.ExtraLengthPOnToolChange;
        ZhopP = SMaterialP.Default.ZhopP;
        EnablePrintCooling = SMaterialP.Default.EnablePrintCooling;
        FirstLayersFanHeight = SMaterialP.Default.FirstLayersFanHeight;
        FirstLayersFanSpeed = SMaterialP.Default.FirstLayersFanSpeed;
        RegularFanSpeed = SMaterialP.Default.RegularFanSpeed;
        MaximumFanSpeed = SMaterialP.Default.MaximumFanSpeed;
        MinLayerTimeForCooling = SMaterialP.Default.MinLayerTimeForCooling;
        Density = SMaterialP.Default.Density;
        CostPerSpool = SMaterialP.Default.CostPerSpool;
        SpoolWeight = SMaterialP.Default.SpoolWeight;
        Version = SMaterialP.Default.Version;
        IsBelmetoApproved = SMaterialP.Default.IsBelmetoApproved;
    }

    /// <summary>Compares two mementos by name, identity and every setting.</summary>
    public static IEqualityComparer<MaterialPMemento> MaterialPMementoComparer { get; } = new SettingsComparer();

    private sealed class SettingsComparer : IEqualityComparer<MaterialPMemento>
    {
        public bool Equals(MaterialPMemento x, MaterialPMemento y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;

            return object.Equals(x.Name, y.Name)
                   && object.Equals(x.GUID, y.GUID)
                   && object.Equals(x.PlasticType, y.PlasticType)
                   && object.Equals(x.Color, y.Color)
                   && object.Equals(x.Description, y.Description)
                   && x.TrueFilamentDiameter == y.TrueFilamentDiameter
                   && x.TrueExtrusionMultiplierP == y.TrueExtrusionMultiplierP
                   && x.TrueTemperaturePrint == y.TrueTemperaturePrint
                   && x.TrueTemperatureOnFLs == y.TrueTemperatureOnFLs
                   && x.TrueFirstLayersHeightMM == y.TrueFirstLayersHeightMM
                   && x.TrueEnablePreheat == y.TrueEnablePreheat
                   && x.TrueTemperaturePreheat == y.TrueTemperaturePreheat
                   && x.TrueTemperatureWait == y.TrueTemperatureWait
                   && x.TrueBedHeatupTemperature == y.TrueBedHeatupTemperature
                   && x.TrueBedHeatupOnFLs == y.TrueBedHeatupOnFLs
                   && x.TrueRetractionSpeed == y.TrueRetractionSpeed
                   && x.TrueRetractionLengthOnTravel == y.TrueRetractionLengthOnTravel
                   && x.TrueRetractionLengthOnChangingExtruder == y.TrueRetractionLengthOnChangingExtruder
                   && x.TrueRetractMinimumTravelOnCrossing == y.TrueRetractMinimumTravelOnCrossing
                   && x.TrueRetractMinimumTravelNoCrossing == y.TrueRetractMinimumTravelNoCrossing
                   && x.TrueCoastAtEndLength == y.TrueCoastAtEndLength
                   && x.TrueWipeNozzleLength == y.TrueWipeNozzleLength
                   && x.TrueExtraSpeedP == y.TrueExtraSpeedP
                   && x.TrueExtraLengthP == y.TrueExtraLengthP
                   && x.TrueExtraLengthPOnToolChange == y.TrueExtraLengthPOnToolChange
                   && x.TrueZhopP == y.TrueZhopP
                   && x.TrueEnablePrintCooling == y.TrueEnablePrintCooling
                   && x.TrueFirstLayersFanHeight == y.TrueFirstLayersFanHeight
                   && x.TrueFirstLayersFanSpeed == y.TrueFirstLayersFanSpeed
                   && x.TrueRegularFanSpeed == y.TrueRegularFanSpeed
                   && x.TrueMaximumFanSpeed == y.TrueMaximumFanSpeed
                   && x.TrueMinLayerTimeForCooling == y.TrueMinLayerTimeForCooling
                   && x.TrueDensity == y.TrueDensity
                   && x.TrueCostPerSpool == y.TrueCostPerSpool
                   && x.TrueSpoolWeight == y.TrueSpoolWeight
                   && x.TrueVersion == y.TrueVersion
                   && x.TrueIsBelmetoApproved == y.TrueIsBelmetoApproved;
        }

        public int GetHashCode(MaterialPMemento obj)
        {
            return HashCode.Combine(obj.Name, obj.GUID, obj.TrueVersion);
        }
    }
}
