/*
 * Holds the global slicing settings as one serializable snapshot that reports its own changes.
 * Each setting is a pair: a non-nullable True-prefixed property with a private setter that stores
 * the value, and a nullable JSON property whose setter works out the value to store. That setter
 * turns null into the matching SGlobal.Default value, replaces an out-of-range number with that
 * default, stores the result and raises PropertyChanged when the stored value changes. The JSON
 * constructor, the copy constructor and SetDefault all write through those nullable setters, so
 * their values get the same substitution and notification. Equality compares only the stored True
 * values.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Cyrinia.Settings.Stores;
using Cyrinia.Settings.ValidValues;
using Newtonsoft.Json;

namespace Cyrinia.Settings.Memento;

/// <inheritdoc />
public class GlobalSettingsMemento : IGlobalSettingsMemento, INotifyPropertyChanged
{
    /// <summary>
    /// Stored value that the rest of the code reads; JsonIgnore keeps it out of JSON, so only the
    /// nullable form below is written and read.
    /// </summary>
    [JsonIgnore]
    public bool TrueAllowGenerateFiber { get; private set; }
    /// <summary>
    /// Nullable form used for serialization and property binding. The getter wraps the stored bool,
    /// so reading it never yields null.
    /// </summary>
    [JsonProperty]
    public bool? AllowGenerateFiber
    {
        get => TrueAllowGenerateFiber;
        set
        {
            // Comparing a bool with a null bool? gives false, so a null value always falls through
            // and stores the default. It then raises PropertyChanged even when the stored value
            // was already the default. A non-null equal value returns with no event.
            if (TrueAllowGenerateFiber == value) return;
            TrueAllowGenerateFiber = value ?? SGlobal.Default.GenerateFiber;
            OnPropertyChanged();
        }
    }

    [JsonIgnore]
    public bool TrueEnableArcFitting { get; private set; }
    [JsonProperty]
    public bool? EnableArcFitting
    {
        get => TrueEnableArcFitting;
        set
        {
            // Same rule as AllowGenerateFiber: null stores SGlobal.Default.EnableArcFitting and
            // always notifies.
            if (TrueEnableArcFitting == value) return;
            TrueEnableArcFitting = value ?? SGlobal.Default.EnableArcFitting;
            OnPropertyChanged();
        }
    }

    [JsonIgnore]
    public bool TrueIsSpiralVase { get; private set; }
    [JsonProperty]
    public bool? IsSpiralVase
    {
        get => TrueIsSpiralVase;
        set
        {
            // Same null-to-default rule as the other bool settings.
            if (TrueIsSpiralVase == value) return;
            TrueIsSpiralVase = value ?? SGlobal.Default.IsSpiralVase;
            OnPropertyChanged();
        }
    }

    [JsonIgnore]
    public double TrueMacroLayerHeight { get; private set; }
    [JsonProperty]
    public double? MacroLayerHeight
    {
        // Wraps the stored double, so the JSON output always holds a number here, never null.
        get => TrueMacroLayerHeight;
        set
        {
            // The validator returns true when the adjusted value is within 0.0001 of the stored
            // one, so true means there is nothing to store. Otherwise it hands back the value to
            // store through parsedValue.
            if (ValidateMacroLayerHeight(value, out var parsedValue)) return;
            TrueMacroLayerHeight = parsedValue;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Null becomes the default, and a value above Max or below Min is replaced by the default
    /// rather than clamped to the bound. For example, with a range of 0.1 to 0.4 and a default of
    /// 0.2, an input of 0.5 stores 0.2, not 0.4.
    /// </summary>
    private bool ValidateMacroLayerHeight(double? x, out double y)
    {
        y = x ?? SGlobal.Default.MacroLayerHeight;
        if (y > SGlobal.Default.MacroLayerHeightMax) y = SGlobal.Default.MacroLayerHeight;
        if (y < SGlobal.Default.MacroLayerHeightMin) y = SGlobal.Default.MacroLayerHeight;
        // Values within 0.0001 of the stored one count as equal, so a difference smaller than that
        // is neither stored nor notified.
        return Math.Abs(TrueMacroLayerHeight - y) < 0.0001;
    }
        
    [JsonIgnore]
    public int TrueInset0RatioToMacro { get; private set; }
    [JsonProperty]
    public int? Inset0RatioToMacro
    {
        get => TrueInset0RatioToMacro;
        set
        {
            // Integer version of the same pattern: the validator reports true when the adjusted
            // value equals the stored one, and the setter then returns without an event.
            if (ValidateInset0RatioToMacro(value, out var parsedValue)) return;
            TrueInset0RatioToMacro = parsedValue;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Null or out-of-range input becomes SGlobal.Default.Inset0RatioToMacro. For example, with
    /// bounds 1 to 10, an input of 0 or 11 stores the default.
    /// </summary>
    private bool ValidateInset0RatioToMacro(int? x, out int y)
    {
        y = x ?? SGlobal.Default.Inset0RatioToMacro;
        if (y > SGlobal.Default.Inset0RatioToMacroMax) y = SGlobal.Default.Inset0RatioToMacro;
        if (y < SGlobal.Default.Inset0RatioToMacroMin) y = SGlobal.Default.Inset0RatioToMacro;
        // Integers compare exactly here, unlike the tolerance used for the double settings.
        return TrueInset0RatioToMacro == y;
    }
        
    [JsonIgnore]
    public int TrueInsetXPRatioToMacro { get; private set; }
    [JsonProperty]
    public int? InsetXPRatioToMacro
    {
        get => TrueInsetXPRatioToMacro;
        set
        {
            if (ValidateInsetXPRatioToMacro(value, out var parsedValue)) return;
            TrueInsetXPRatioToMacro = parsedValue;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// The default and bounds come from the InsetP-named SGlobal entries, which SetDefault also
    /// uses for this property.
    /// </summary>
    private bool ValidateInsetXPRatioToMacro(int? x, out int y)
    {
        y = x ?? SGlobal.Default.InsetPRatioToMacro;
        if (y > SGlobal.Default.InsetPRatioToMacroMax) y = SGlobal.Default.InsetPRatioToMacro;
        if (y < SGlobal.Default.InsetPRatioToMacroMin) y = SGlobal.Default.InsetPRatioToMacro;
        return TrueInsetXPRatioToMacro == y;
    }
        
    [JsonIgnore]
    public int TrueInfillRatioToMacro { get; private set; }
    [JsonProperty]
    public int? InfillRatioToMacro
    {
        get => TrueInfillRatioToMacro;
        set
        {
            // Same validate-then-store sequence; a value equal to the stored one after
            // substitution raises no event.
            if (ValidateInfillRatioToMacro(value, out var parsedValue)) return;
            TrueInfillRatioToMacro = parsedValue;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// The default and bounds come from the InfillP-named SGlobal entries.
    /// </summary>
    private bool ValidateInfillRatioToMacro(int? x, out int y)
    {
        y = x ?? SGlobal.Default.InfillPRatioToMacro;
        if (y > SGlobal.Default.InfillPRatioToMacroMax) y = SGlobal.Default.InfillPRatioToMacro;
        if (y < SGlobal.Default.InfillPRatioToMacroMin) y = SGlobal.Default.InfillPRatioToMacro;
        return TrueInfillRatioToMacro == y;
    }
        
    [JsonIgnore]
    public int TrueSupportThickRatioToMacro { get; private set; }
    [JsonProperty]
    public int? SupportThickRatioToMacro
    {
        get => TrueSupportThickRatioToMacro;
        set
        {
            if (ValidateSupportThickRatioToMacro(value, out var parsedValue)) return;
            TrueSupportThickRatioToMacro = parsedValue;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// The default and bounds come from the SSThick-named SGlobal entries. The JSON constructor's
    /// ssThickRatioToMacro parameter feeds this property.
    /// </summary>
    private bool ValidateSupportThickRatioToMacro(int? x, out int y)
    {
        y = x ?? SGlobal.Default.SSThickRatioToMacro;
        if (y > SGlobal.Default.SSThickRatioToMacroMax) y = SGlobal.Default.SSThickRatioToMacro;
        if (y < SGlobal.Default.SSThickRatioToMacroMin) y = SGlobal.Default.SSThickRatioToMacro;
        return TrueSupportThickRatioToMacro == y;
    }
        
    [JsonIgnore]
    public double TrueFLEWCoeffToNormal { get; private set; }
    [JsonProperty]
    public double? FLEWCoeffToNormal
    {
        get => TrueFLEWCoeffToNormal;
        set
        {
            // The FL coefficient follows the double pattern: substitute, compare within 0.0001,
            // then store and notify.
            if (ValidateFLEWCoeffToNormal(value, out var parsedValue)) return;
            TrueFLEWCoeffToNormal = parsedValue;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Null or out-of-range input becomes SGlobal.Default.FLEWCoeffToNormal; an in-range input is
    /// kept as given.
    /// </summary>
    private bool ValidateFLEWCoeffToNormal(double? x, out double y)
    {
        y = x ?? SGlobal.Default.FLEWCoeffToNormal;
        if (y > SGlobal.Default.FLEWCoeffToNormalMax) y = SGlobal.Default.FLEWCoeffToNormal;
        if (y < SGlobal.Default.FLEWCoeffToNormalMin) y = SGlobal.Default.FLEWCoeffToNormal;
        return Math.Abs(TrueFLEWCoeffToNormal - y) < 0.0001;
    }
        
    [JsonIgnore]
    public double TrueFLThickness { get; private set; }
    [JsonProperty]
    public double? FLThickness
    {
        get => TrueFLThickness;
        set
        {
            if (ValidateFLThickness(value, out var parsedValue)) return;
            TrueFLThickness = parsedValue;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Same bounds-then-default rule, using the FLThickness entries of SGlobal.Default.
    /// </summary>
    private bool ValidateFLThickness(double? x, out double y)
    {
        y = x ?? SGlobal.Default.FLThickness;
        if (y > SGlobal.Default.FLThicknessMax) y = SGlobal.Default.FLThickness;
        if (y < SGlobal.Default.FLThicknessMin) y = SGlobal.Default.FLThickness;
        return Math.Abs(TrueFLThickness - y) < 0.0001;
    }
    
    [JsonIgnore]
    public int TrueFLSpeed { get; private set; }
    [JsonProperty]
    public int? FLSpeed
    {
        get => TrueFLSpeed;
        set
        {
            if (ValidateFLSpeed(value, out var parsedValue)) return;
            TrueFLSpeed = parsedValue;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// FLSpeed is an int but is compared through Math.Abs with the 0.0001 tolerance. For integers
    /// that only holds at a difference of zero, so it acts as exact equality.
    /// </summary>
    private bool ValidateFLSpeed(int? x, out int y)
    {
        y = x ?? SGlobal.Default.FLSpeed;
        if (y > SGlobal.Default.FLSpeedMax) y = SGlobal.Default.FLSpeed;
        if (y < SGlobal.Default.FLSpeedMin) y = SGlobal.Default.FLSpeed;
        return Math.Abs(TrueFLSpeed - y) < 0.0001;
    }

    public double TrueFLExtrusionMultiplierP { get; private set; }
    [JsonProperty]
    public double? FLExtrusionMultiplierP
    {
        get => TrueFLExtrusionMultiplierP;
        set
        {
            // Uses the double pattern with the FLExtrusionMultiplierP default and bounds.
            if (ValidateFLExtrusionMultiplierP(value, out var parsedValue)) return;
            TrueFLExtrusionMultiplierP = parsedValue;
            OnPropertyChanged();
        }
    }
    private bool ValidateFLExtrusionMultiplierP(double? x, out double y)
    {
        y = x ?? SGlobal.Default.FLExtrusionMultiplierP;
        if (y > SGlobal.Default.FLExtrusionMultiplierPMax) y = SGlobal.Default.FLExtrusionMultiplierP;
        if (y < SGlobal.Default.FLExtrusionMultiplierPMin) y = SGlobal.Default.FLExtrusionMultiplierP;
        return Math.Abs(TrueFLExtrusionMultiplierP - y) < 0.0001;
    }

    /// <summary>
    /// The four Fiber settings are not parameters of the JSON constructor. The copy constructor and
    /// SetDefault assign them separately.
    /// </summary>
    [JsonIgnore]
    public double TrueFiberFLEWCoeffToNormal { get; private set; }
    [JsonProperty]
    public double? FiberFLEWCoeffToNormal
    {
        get => TrueFiberFLEWCoeffToNormal;
        set
        {
            // Null or out-of-range input stores SGlobal.Default.FiberFLEWCoeffToNormal; a change
            // of less than 0.0001 is ignored.
            if (ValidateFiberFLEWCoeffToNormal(value, out var parsedValue)) return;
            TrueFiberFLEWCoeffToNormal = parsedValue;
            OnPropertyChanged();
        }
    }
    private bool ValidateFiberFLEWCoeffToNormal(double? x, out double y)
    {
        y = x ?? SGlobal.Default.FiberFLEWCoeffToNormal;
        if (y > SGlobal.Default.FiberFLEWCoeffToNormalMax) y = SGlobal.Default.FiberFLEWCoeffToNormal;
        if (y < SGlobal.Default.FiberFLEWCoeffToNormalMin) y = SGlobal.Default.FiberFLEWCoeffToNormal;
        return Math.Abs(TrueFiberFLEWCoeffToNormal - y) < 0.0001;
    }
        
    [JsonIgnore]
    public double TrueFiberFLThickness { get; private set; }
    [JsonProperty]
    public double? FiberFLThickness
    {
        get => TrueFiberFLThickness;
        set
        {
            if (ValidateFiberFLThickness(value, out var parsedValue)) return;
            TrueFiberFLThickness = parsedValue;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Bounds and default come from the FiberFLThickness entries of SGlobal.Default.
    /// </summary>
    private bool ValidateFiberFLThickness(double? x, out double y)
    {
        y = x ?? SGlobal.Default.FiberFLThickness;
        if (y > SGlobal.Default.FiberFLThicknessMax) y = SGlobal.Default.FiberFLThickness;
        if (y < SGlobal.Default.FiberFLThicknessMin) y = SGlobal.Default.FiberFLThickness;
        return Math.Abs(TrueFiberFLThickness - y) < 0.0001;
    }
    
    [JsonIgnore]
    public double TrueFiberFLSpeedCoeff { get; private set; }
    [JsonProperty]
    public double? FiberFLSpeedCoeff
    {
        get => TrueFiberFLSpeedCoeff;
        set
        {
            if (ValidateFiberFLSpeedCoeff(value, out var parsedValue)) return;
            TrueFiberFLSpeedCoeff = parsedValue;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// A coefficient outside FiberFLSpeedCoeffMin to FiberFLSpeedCoeffMax is replaced by the
    /// default, not by the nearer bound.
    /// </summary>
    private bool ValidateFiberFLSpeedCoeff(double? x, out double y)
    {
        y = x ?? SGlobal.Default.FiberFLSpeedCoeff;
        if (y > SGlobal.Default.FiberFLSpeedCoeffMax) y = SGlobal.Default.FiberFLSpeedCoeff;
        if (y < SGlobal.Default.FiberFLSpeedCoeffMin) y = SGlobal.Default.FiberFLSpeedCoeff;
        return Math.Abs(TrueFiberFLSpeedCoeff - y) < 0.0001;
    }

    public double TrueFiberFLExtrusionMultiplierP { get; private set; }
    [JsonProperty]
    public double? FiberFLExtrusionMultiplierP
    {
        get => TrueFiberFLExtrusionMultiplierP;
        set
        {
            if (ValidateFiberFLExtrusionMultiplierP(value, out var parsedValue)) return;
            TrueFiberFLExtrusionMultiplierP = parsedValue;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Same rule, using the FiberFLExtrusionMultiplierP entries.
    /// </summary>
    private bool ValidateFiberFLExtrusionMultiplierP(double? x, out double y)
    {
        y = x ?? SGlobal.Default.FiberFLExtrusionMultiplierP;
        if (y > SGlobal.Default.FiberFLExtrusionMultiplierPMax) y = SGlobal.Default.FiberFLExtrusionMultiplierP;
        if (y < SGlobal.Default.FiberFLExtrusionMultiplierPMin) y = SGlobal.Default.FiberFLExtrusionMultiplierP;
        return Math.Abs(TrueFiberFLExtrusionMultiplierP - y) < 0.0001;
    }

    [JsonIgnore]
    public double TrueTrimGapRatio { get; private set; }
    [JsonProperty]
    public double? TrimGapRatio
    {
        get => TrueTrimGapRatio;
        set
        {
            if (ValidateTrimGapRatio(value, out var parsedValue)) return;
            TrueTrimGapRatio = parsedValue;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Null or out-of-range input becomes SGlobal.Default.TrimGapRatio before the tolerance check.
    /// </summary>
    private bool ValidateTrimGapRatio(double? x, out double y)
    {
        y = x ?? SGlobal.Default.TrimGapRatio;
        if (y > SGlobal.Default.TrimGapRatioMax) y = SGlobal.Default.TrimGapRatio;
        if (y < SGlobal.Default.TrimGapRatioMin) y = SGlobal.Default.TrimGapRatio;
        return Math.Abs(TrueTrimGapRatio - y) < 0.0001;
    }
        
    [JsonIgnore]
    public bool TrueDoZHop { get; private set; }
    [JsonProperty]
    public bool? DoZHop
    {
        get => TrueDoZHop;
        set
        {
            // Same null-to-default rule as the other bool settings.
            if (TrueDoZHop == value) return;
            TrueDoZHop = value ?? SGlobal.Default.DoZHop;
            OnPropertyChanged();
        }
    }
    
    [JsonIgnore]
    public bool TrueDoAvoidCrossingPerimeters { get; private set; }
    [JsonProperty]
    public bool? DoAvoidCrossingPerimeters
    {
        get => TrueDoAvoidCrossingPerimeters;
        set
        {
            // Same null-to-default rule; a null always stores the default and notifies.
            if (TrueDoAvoidCrossingPerimeters == value) return;
            TrueDoAvoidCrossingPerimeters = value ?? SGlobal.Default.DoAvoidCrossingPerimeters;
            OnPropertyChanged();
        }
    }
    
    [JsonIgnore]
    public double TrueAvoidCrossingInnerOffsetCoeff { get; private set; }
    [JsonProperty]
    public double? AvoidCrossingInnerOffsetCoeff
    {
        get => TrueAvoidCrossingInnerOffsetCoeff;
        set
        {
            if (ValidateAvoidCrossingInnerOffsetCoeff(value, out var parsedValue)) return;
            TrueAvoidCrossingInnerOffsetCoeff = parsedValue;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// The inner and outer offset coefficients share the AvoidCrossingOffsetCoeff bounds but fall
    /// back to their own defaults. So an out-of-range inner value becomes the inner default, and an
    /// out-of-range outer value becomes the outer default.
    /// </summary>
    private bool ValidateAvoidCrossingInnerOffsetCoeff(double? x, out double y)
    {
        y = x ?? SGlobal.Default.AvoidCrossingInnerOffsetCoeff;
        if (y > SGlobal.Default.AvoidCrossingOffsetCoeffMax) y = SGlobal.Default.AvoidCrossingInnerOffsetCoeff;
        if (y < SGlobal.Default.AvoidCrossingOffsetCoeffMin) y = SGlobal.Default.AvoidCrossingInnerOffsetCoeff;
        return Math.Abs(TrueAvoidCrossingInnerOffsetCoeff - y) < 0.0001;
    }
    
    [JsonIgnore]
    public double TrueAvoidCrossingOuterOffsetCoeff { get; private set; }
    [JsonProperty]
    public double? AvoidCrossingOuterOffsetCoeff
    {
        get => TrueAvoidCrossingOuterOffsetCoeff;
        set
        {
            if (ValidateAvoidCrossingOuterOffsetCoeff(value, out var parsedValue)) return;
            TrueAvoidCrossingOuterOffsetCoeff = parsedValue;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Shares its Min and Max with the inner coefficient; only the fallback default differs.
    /// </summary>
    private bool ValidateAvoidCrossingOuterOffsetCoeff(double? x, out double y)
    {
        y = x ?? SGlobal.Default.AvoidCrossingOuterOffsetCoeff;
        if (y > SGlobal.Default.AvoidCrossingOffsetCoeffMax) y = SGlobal.Default.AvoidCrossingOuterOffsetCoeff;
        if (y < SGlobal.Default.AvoidCrossingOffsetCoeffMin) y = SGlobal.Default.AvoidCrossingOuterOffsetCoeff;
        return Math.Abs(TrueAvoidCrossingOuterOffsetCoeff - y) < 0.0001;
    }
    
    [JsonIgnore]
    public bool TrueDoRetractOnlyWhenCrossingPerimeters { get; private set; }
    [JsonProperty]
    public bool? DoRetractOnlyWhenCrossingPerimeters
    {
        get => TrueDoRetractOnlyWhenCrossingPerimeters;
        set
        {
            // Same null-to-default rule as the other bool settings.
            if (TrueDoRetractOnlyWhenCrossingPerimeters == value) return;
            TrueDoRetractOnlyWhenCrossingPerimeters = value ?? SGlobal.Default.DoRetractOnlyWhenCrossingPerimeters;
            OnPropertyChanged();
        }
    }
        
    [JsonIgnore]
    public bool TrueDoRetractOnLayerChange { get; private set; }
    [JsonProperty]
    public bool? DoRetractOnLayerChange
    {
        get => TrueDoRetractOnLayerChange;
        set
        {
            // Same null-to-default rule as the other bool settings.
            if (TrueDoRetractOnLayerChange == value) return;
            TrueDoRetractOnLayerChange = value ?? SGlobal.Default.DoRetractOnLayerChange;
            OnPropertyChanged();
        }
    }
    
    [JsonIgnore]
    public bool TrueDoCoastAtEnd { get; private set; }
    [JsonProperty]
    public bool? DoCoastAtEnd
    {
        get => TrueDoCoastAtEnd;
        set
        {
            // Same null-to-default rule as the other bool settings.
            if (TrueDoCoastAtEnd == value) return;
            TrueDoCoastAtEnd = value ?? SGlobal.Default.DoCoastAtEnd;
            OnPropertyChanged();
        }
    }
        
    [JsonIgnore]
    public bool TrueDoWipeNozzle { get; private set; }
    [JsonProperty]
    public bool? DoWipeNozzle
    {
        get => TrueDoWipeNozzle;
        set
        {
            // Same null-to-default rule as the other bool settings.
            if (TrueDoWipeNozzle == value) return;
            TrueDoWipeNozzle = value ?? SGlobal.Default.DoWipeNozzle;
            OnPropertyChanged();
        }
    }

    [JsonIgnore]
    public int TrueMinLayerTimeForSlowing { get; private set; }
    [JsonProperty]
    public int? MinLayerTimeForSlowing
    {
        get => TrueMinLayerTimeForSlowing;
        set
        {
            // Integer pattern: the setter stores a value only when it differs from the stored one
            // after substitution.
            if (ValidateMinLayerTimeForSlowing(value, out var parsedValue)) return;
            TrueMinLayerTimeForSlowing = parsedValue;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Null or out-of-range input becomes SGlobal.Default.MinLayerTimeForSlowing; comparison is
    /// exact.
    /// </summary>
    private bool ValidateMinLayerTimeForSlowing(int? x, out int y)
    {
        y = x ?? SGlobal.Default.MinLayerTimeForSlowing;
        if (y > SGlobal.Default.MinLayerTimeForSlowingMax) y = SGlobal.Default.MinLayerTimeForSlowing;
        if (y < SGlobal.Default.MinLayerTimeForSlowingMin) y = SGlobal.Default.MinLayerTimeForSlowing;
        return TrueMinLayerTimeForSlowing == y;
    }

    /// <summary>
    /// Leaves every stored value at its type default, false or 0. No validator or SGlobal default
    /// is applied until a setter, another constructor or SetDefault runs.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public GlobalSettingsMemento()
    {
    }

    /// <summary>
    /// Copies another memento by passing its nullable values to the JSON constructor, so each value
    /// is checked again against this class's ranges. The four Fiber settings are not constructor
    /// parameters, so the body assigns them after the chained call.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public GlobalSettingsMemento(IGlobalSettingsMemento memento) : this(
        memento.AllowGenerateFiber, memento.EnableArcFitting, memento.IsSpiralVase, memento.MacroLayerHeight, memento.Inset0RatioToMacro,
        memento.InsetXPRatioToMacro, memento.InfillRatioToMacro, memento.SupportThickRatioToMacro, memento.FLEWCoeffToNormal, memento.FLThickness, memento.FLSpeed,
        memento.FLExtrusionMultiplierP, memento.TrimGapRatio, memento.DoZHop, memento.DoAvoidCrossingPerimeters, memento.AvoidCrossingInnerOffsetCoeff,
        memento.AvoidCrossingOuterOffsetCoeff, memento.DoRetractOnlyWhenCrossingPerimeters, memento.DoRetractOnLayerChange, memento.DoCoastAtEnd,
        memento.DoWipeNozzle, memento.MinLayerTimeForSlowing)
    {
        // These setters substitute and compare like the others. Handlers cannot be attached yet
        // inside the constructor, so their events reach no one.
        FiberFLEWCoeffToNormal = memento.FiberFLEWCoeffToNormal;
        FiberFLThickness = memento.FiberFLThickness;
        FiberFLSpeedCoeff = memento.FiberFLSpeedCoeff;
        FiberFLExtrusionMultiplierP = memento.FiberFLExtrusionMultiplierP;
    }

    /// <summary>
    /// Newtonsoft.Json uses this constructor to create instances. Each argument goes through its
    /// property setter, so a missing JSON value arrives as null and, like an out-of-range one,
    /// becomes the SGlobal default. The copy constructor calls it by position, so reordering these
    /// parameters changes which value lands in which setting.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [JsonConstructor]
    public GlobalSettingsMemento(
        bool? allowGenerateFiber, bool? enableArcFitting, bool? isSpiralVase, double? macroLayerHeight, int? inset0RatioToMacro, int? insetXPRatioToMacro,
        int? infillRatioToMacro, int? ssThickRatioToMacro, double? flEWCoeffNormal, double? flThickness, int? flSpeed, double? flExtrusionMultiplierP, double? trimGapRatio,
        bool? doZHop, bool? doAvoidCrossingPerimeters, double? avoidCrossingInnerOffsetCoeff, double? avoidCrossingOuterOffsetCoeff,
        bool? doRetractOnlyWhenCrossingPerimeters, bool? doRetractOnLayerChange, bool? doCoastAtEnd, bool? doWipeNozzle, int? minLayerTimeForSlowing)
    {
        // The stored values start at false or 0, so a null bool argument always writes its
        // default. A numeric default that differs from 0 is also stored.
        AllowGenerateFiber = allowGenerateFiber;
        EnableArcFitting = enableArcFitting;
        IsSpiralVase = isSpiralVase;
        MacroLayerHeight = macroLayerHeight;
        Inset0RatioToMacro = inset0RatioToMacro;
        InsetXPRatioToMacro = insetXPRatioToMacro;
        InfillRatioToMacro = infillRatioToMacro;
        SupportThickRatioToMacro = ssThickRatioToMacro;
        FLEWCoeffToNormal = flEWCoeffNormal;
        FLThickness = flThickness;
        FLSpeed = flSpeed;
        FLExtrusionMultiplierP = flExtrusionMultiplierP;
        TrimGapRatio = trimGapRatio;
        DoZHop = doZHop;
        DoAvoidCrossingPerimeters = doAvoidCrossingPerimeters;
        AvoidCrossingInnerOffsetCoeff = avoidCrossingInnerOffsetCoeff;
        AvoidCrossingOuterOffsetCoeff = avoidCrossingOuterOffsetCoeff;
        DoRetractOnlyWhenCrossingPerimeters = doRetractOnlyWhenCrossingPerimeters;
        DoRetractOnLayerChange = doRetractOnLayerChange;
        DoCoastAtEnd = doCoastAtEnd;
        DoWipeNozzle = doWipeNozzle;
        MinLayerTimeForSlowing = minLayerTimeForSlowing;
    }
    
    /// <summary>
    /// The field: target puts NonSerialized on the generated delegate field, so binary
    /// serialization skips subscribers. JsonIgnore keeps the event out of JSON.
    /// </summary>
    [field: NonSerialized, JsonIgnore]
    public event PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// CallerMemberName fills in the calling setter's property name, for example MacroLayerHeight
    /// rather than TrueMacroLayerHeight.
    /// </summary>
    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        // Copying the delegate to a local means a handler removed on another thread between the
        // null check and the call cannot make the call fail.
        var changed = PropertyChanged;
        changed?.Invoke(this, new(propertyName));
    }

    /// <summary>
    /// Writes every default through the public setters, so each value meets the same bounds.
    /// PropertyChanged fires for each setting whose stored value changes. Unlike the JSON
    /// constructor, this also covers the four Fiber settings.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public void SetDefault()
    {
        // A non-null bool goes through the equality check, so a setting already at its default
        // raises no event here.
        AllowGenerateFiber = SGlobal.Default.GenerateFiber;
            
        EnableArcFitting = SGlobal.Default.EnableArcFitting;

        IsSpiralVase = SGlobal.Default.IsSpiralVase;

        MacroLayerHeight = SGlobal.Default.MacroLayerHeight;
            
        Inset0RatioToMacro = SGlobal.Default.Inset0RatioToMacro;
            
        // Uses the InsetP-named default, the same value the validator falls back to.
        InsetXPRatioToMacro = SGlobal.Default.InsetPRatioToMacro;
            
        InfillRatioToMacro = SGlobal.Default.InfillPRatioToMacro;
            
        SupportThickRatioToMacro = SGlobal.Default.SSThickRatioToMacro;
            
        FLEWCoeffToNormal = SGlobal.Default.FLEWCoeffToNormal;
            
        FLThickness = SGlobal.Default.FLThickness;

        FLSpeed = SGlobal.Default.FLSpeed;
        
        FLExtrusionMultiplierP = SGlobal.Default.FLExtrusionMultiplierP;
        
        // The Fiber settings are set here as well, since they are not among the constructor
        // parameters.
        FiberFLEWCoeffToNormal = SGlobal.Default.FiberFLEWCoeffToNormal;
        FiberFLThickness = SGlobal.Default.FiberFLThickness;
        FiberFLSpeedCoeff = SGlobal.Default.FiberFLSpeedCoeff;
        FiberFLExtrusionMultiplierP = SGlobal.Default.FiberFLExtrusionMultiplierP;
        
        TrimGapRatio = SGlobal.Default.TrimGapRatio;
            
        DoZHop = SGlobal.Default.DoZHop;
            
        DoAvoidCrossingPerimeters = SGlobal.Default.DoAvoidCrossingPerimeters;
            
        AvoidCrossingInnerOffsetCoeff = SGlobal.Default.AvoidCrossingInnerOffsetCoeff;
            
        AvoidCrossingOuterOffsetCoeff = SGlobal.Default.AvoidCrossingOuterOffsetCoeff;
            
        DoRetractOnlyWhenCrossingPerimeters = SGlobal.Default.DoRetractOnlyWhenCrossingPerimeters;
            
        DoRetractOnLayerChange = SGlobal.Default.DoRetractOnLayerChange;
            
        DoCoastAtEnd = SGlobal.Default.DoCoastAtEnd;
            
        DoWipeNozzle = SGlobal.Default.DoWipeNozzle;
        
        // A default equal to the stored value is skipped by the validator's equality check, so
        // only real changes notify.
        MinLayerTimeForSlowing = SGlobal.Default.MinLayerTimeForSlowing;
    }
        
    [ExcludeFromCodeCoverage]
    protected bool Equals(GlobalSettingsMemento other)
    {
        // Compares stored values only. Doubles use exact Equals rather than the 0.0001 tolerance
        // the setters use, so two instances whose values differ by less than that, but not
        // exactly, compare unequal.
        return TrueAllowGenerateFiber == other.TrueAllowGenerateFiber
               && TrueMacroLayerHeight.Equals(other.TrueMacroLayerHeight)
               && TrueIsSpiralVase == other.TrueIsSpiralVase
               && TrueEnableArcFitting == other.TrueEnableArcFitting
               && TrueInset0RatioToMacro == other.TrueInset0RatioToMacro
               && TrueInsetXPRatioToMacro == other.TrueInsetXPRatioToMacro
               && TrueInfillRatioToMacro == other.TrueInfillRatioToMacro
               && TrueSupportThickRatioToMacro == other.TrueSupportThickRatioToMacro
               && TrueFLEWCoeffToNormal.Equals(other.TrueFLEWCoeffToNormal)
               && TrueFLThickness.Equals(other.TrueFLThickness)
               && TrueFLSpeed == other.TrueFLSpeed
               && TrueFLExtrusionMultiplierP.Equals(other.TrueFLExtrusionMultiplierP)
               && TrueFiberFLEWCoeffToNormal.Equals(other.TrueFiberFLEWCoeffToNormal)
               && TrueFiberFLThickness.Equals(other.TrueFiberFLThickness)
               && TrueFiberFLSpeedCoeff.Equals(other.TrueFiberFLSpeedCoeff)
               && TrueFiberFLExtrusionMultiplierP.Equals(other.TrueFiberFLExtrusionMultiplierP)
               && TrueTrimGapRatio.Equals(other.TrueTrimGapRatio)
               && TrueDoZHop == other.TrueDoZHop
               && TrueDoAvoidCrossingPerimeters == other.TrueDoAvoidCrossingPerimeters
               && TrueAvoidCrossingInnerOffsetCoeff.Equals(other.TrueAvoidCrossingInnerOffsetCoeff)
               && TrueAvoidCrossingOuterOffsetCoeff.Equals(other.TrueAvoidCrossingOuterOffsetCoeff)
               && TrueDoRetractOnlyWhenCrossingPerimeters == other.TrueDoRetractOnlyWhenCrossingPerimeters
               && TrueDoRetractOnLayerChange == other.TrueDoRetractOnLayerChange
               && TrueDoCoastAtEnd == other.TrueDoCoastAtEnd
               && TrueDoWipeNozzle == other.TrueDoWipeNozzle
               && TrueMinLayerTimeForSlowing == other.TrueMinLayerTimeForSlowing;
    }

    [ExcludeFromCodeCoverage]
    public override bool Equals(object? obj)
    {
        // A null argument is never equal; this returns before GetType is called on it.
        if (obj is null) return false;
        if (ReferenceEquals(this, obj)) return true;
        // Requires the exact runtime type, so an instance of a derived class never equals a plain
        // instance even when all stored values match.
        return obj.GetType() == GetType() && Equals((GlobalSettingsMemento) obj);
    }
}
