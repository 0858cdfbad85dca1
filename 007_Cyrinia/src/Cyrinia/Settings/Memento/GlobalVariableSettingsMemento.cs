/*
 * Holds the global slicing settings and the wipe tower settings as a change-notifying object that
 * Newtonsoft.Json can read and write. Each setting has a non-nullable backing property hidden from
 * JSON and a nullable public property that JSON uses. The public setter passes the incoming value
 * through a private validator. The validator replaces null or out-of-range input with a value from
 * SGlobalVariable.Default or SWipeTower.Default and reports whether the result matches what is
 * stored. Only when it differs is the backing value written and PropertyChanged raised with the
 * property's name. The constructors and SetDefault all assign through these setters, so every path
 * applies the same checks.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Cyrinia.Settings.ValidValues;

namespace Cyrinia.Settings.Memento;

/// <summary>
/// Getters of the nullable properties never return null, because they read the non-nullable backing
/// values; null only has meaning as input to a setter.
/// </summary>
public class GlobalVariableSettingsMemento : IGlobalVariableSettingsMemento, INotifyPropertyChanged
{
    /// <summary>
    /// Leaves every backing value at 0 or false rather than the configured defaults; SetDefault
    /// loads the defaults.
    /// </summary>
    public GlobalVariableSettingsMemento() { }
    
    /// <summary>
    /// Copies through the validating setters, so invalid values from the source are replaced by
    /// defaults. No handler can be attached during construction, so the raised events reach no one.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public GlobalVariableSettingsMemento(IGlobalVariableSettingsMemento memento)
    {
        // Each line reads the source's getter, which is non-null, then runs this object's
        // validator on the value.
        InfillSTopLayerCount = memento.InfillSTopLayerCount;
        InfillSBottomLayerCount = memento.InfillSBottomLayerCount;
        GenerateBrim = memento.GenerateBrim;
        GenerateSkirt = memento.GenerateSkirt;
        GenerateSupport = memento.GenerateSupport;
        GenerateWipeTower = memento.GenerateWipeTower;
        WipeTowerPrintSpeed = memento.WipeTowerPrintSpeed;
        WipeTowerPosX = memento.WipeTowerPosX;
        WipeTowerPosY = memento.WipeTowerPosY;
        WipeTowerWidth = memento.WipeTowerWidth;
        WipeTowerLength = memento.WipeTowerLength;
        WTLoopsCount = memento.WTLoopsCount;
        WTBrimLoopsCount = memento.WTBrimLoopsCount;
    }

    /// <summary>
    /// Used by Newtonsoft.Json when reading; null arguments turn into the defaults inside the
    /// setters.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [JsonConstructor]
    public GlobalVariableSettingsMemento(
        int? infillSTopLayerCount,
        int? infillSBottomLayerCount,
        bool? generateBrim, 
        bool? generateSkirt, 
        bool? generateSupport, 
        bool? generateWipeTower,
        double? posX, 
        double? posY,
        double? width,
        double? length,
        int? wtLoopsCount,
        int? wtBrimLoopsCount
    )
    {
        InfillSTopLayerCount = infillSTopLayerCount;
        InfillSBottomLayerCount = infillSBottomLayerCount;
        GenerateBrim = generateBrim;
        GenerateSkirt = generateSkirt;
        GenerateSupport = generateSupport;
        GenerateWipeTower = generateWipeTower;
        WipeTowerPosX = posX;
        WipeTowerPosY = posY;
        WipeTowerWidth = width;
        WipeTowerLength = length;
        WTLoopsCount = wtLoopsCount;
        WTBrimLoopsCount = wtBrimLoopsCount;
    }

    /// <summary>
    /// Validated stored value; hidden from JSON, so only the nullable wrapper below is written and
    /// read.
    /// </summary>
    [JsonIgnore]
    public int TrueInfillSTopLayerCount
    {
        get;
        private set;
    }
    
    [JsonProperty]
    public int? InfillSTopLayerCount
    {
        get => TrueInfillSTopLayerCount;
        set
        {
            // True means the normalized value already matches the stored one, so nothing is
            // written and no event is raised.
            if (ISInfillSTopLayerCount(value, out int parsed))
            {
                return;
            }
            
            TrueInfillSTopLayerCount = parsed;
            
            SendPropertyChanged();
        }
    }

    /// <summary>
    /// Maps null to the default, then replaces anything outside Min..Max with the default instead
    /// of clamping to the nearest bound. The returned flag compares the normalized value with the
    /// current stored value, not with the raw input.
    /// </summary>
    private bool ISInfillSTopLayerCount(int? value, out int parsed)
    {
        parsed = value ?? SGlobalVariable.Default.InfillSTopLayerCount;
        
        switch (parsed)
        {
            case < SGlobalVariable.Default.InfillSTopLayerCountMin:
                parsed = SGlobalVariable.Default.InfillSTopLayerCount;
                break;
            case > SGlobalVariable.Default.InfillSTopLayerCountMax:
                parsed = SGlobalVariable.Default.InfillSTopLayerCount;
                break;
        }
        
        return TrueInfillSTopLayerCount == parsed;
    }
    
    [JsonIgnore]
    public int TrueInfillSBottomLayerCount
    {
        get;
        private set;
    }

    [JsonProperty]
    public int? InfillSBottomLayerCount
    {
        get => TrueInfillSBottomLayerCount;
        set
        {
            if (ISInfillSBottomLayerCount(value, out int parsed))
            {
                return;
            }

            TrueInfillSBottomLayerCount = parsed;
            
            SendPropertyChanged();
        }
    }

    /// <summary>
    /// Same rule as the top layer count, using the bottom layer bounds and default.
    /// </summary>
    private bool ISInfillSBottomLayerCount(int? value, out int parsed)
    {
        parsed = value ?? SGlobalVariable.Default.InfillSBottomLayerCount;
        
        switch (parsed)
        {
            case < SGlobalVariable.Default.InfillSBottomLayerCountMin:
                parsed = SGlobalVariable.Default.InfillSBottomLayerCount;
                break;
            case > SGlobalVariable.Default.InfillSBottomLayerCountMax:
                parsed = SGlobalVariable.Default.InfillSBottomLayerCount;
                break;
        }
        
        return TrueInfillSBottomLayerCount == parsed;
    }
    
    [JsonIgnore]
    public bool TrueGenerateBrim
    {
        get;
        private set;
    }
    
    [JsonProperty]
    public bool? GenerateBrim
    {
        get => TrueGenerateBrim;
        set
        {
            // A null value never equals a stored bool, so null always passes this check. It then
            // stores the default and raises the event even when the stored value already equals
            // that default.
            if (TrueGenerateBrim == value)
            {
                return;
            }

            TrueGenerateBrim = value ?? SGlobalVariable.Default.GenerateBrim;
            
            SendPropertyChanged();
        }
    }
    
    [JsonIgnore]
    public bool TrueGenerateSkirt
    {
        get;
        private set;
    }
    
    [JsonProperty]
    public bool? GenerateSkirt
    {
        get => TrueGenerateSkirt;
        set
        {
            // Same null handling as GenerateBrim: null stores the skirt default and always raises
            // the event.
            if (TrueGenerateSkirt == value)
            {
                return;
            }

            TrueGenerateSkirt = value ?? SGlobalVariable.Default.GenerateSkirt;
            
            SendPropertyChanged();
        }
    }
    
    [JsonIgnore]
    public bool TrueGenerateSupport
    {
        get;
        private set;
    }
    
    [JsonProperty]
    public bool? GenerateSupport
    {
        get => TrueGenerateSupport;
        set
        {
            // Same null handling as GenerateBrim, falling back to the support default.
            if (TrueGenerateSupport == value)
            {
                return;
            }

            TrueGenerateSupport = value ?? SGlobalVariable.Default.GenerateSupport;
            
            SendPropertyChanged();
        }
    }

    [JsonIgnore]
    public bool TrueGenerateWipeTower
    {
        get;
        private set;
    }

    [JsonProperty]
    public bool? GenerateWipeTower
    {
        get => TrueGenerateWipeTower;
        set
        {
            // Same null handling as GenerateBrim, falling back to the wipe tower default.
            if (TrueGenerateWipeTower == value)
            {
                return;
            }

            TrueGenerateWipeTower = value ?? SGlobalVariable.Default.GenerateWipeTower;
            
            SendPropertyChanged();
        }
    }
    
    [JsonIgnore]
    public int TrueWipeTowerPrintSpeed
    {
        get;
        private set;
    }
    
    /// <summary>
    /// Unlike the other settings this property is a plain int, so null cannot arrive through it,
    /// and the validator's null fallback is not reached from this setter.
    /// </summary>
    [JsonProperty]
    public int WipeTowerPrintSpeed
    {
        get => TrueWipeTowerPrintSpeed;
        set
        {
            if (IWipeTowerPrintSpeed(value, out int parsed))
            {
                return;
            }

            TrueWipeTowerPrintSpeed = parsed;
            
            SendPropertyChanged();
        }
    }

    /// <summary>
    /// A value below the minimum becomes the minimum itself rather than the default, unlike the
    /// other validators.
    /// </summary>
    private bool IWipeTowerPrintSpeed(int? value, out int parsed)
    {
        parsed = value ?? SWipeTower.Default.WipeTowerPrintSpeed;
        
        switch (parsed)
        {
            case < SWipeTower.Default.WipeTowerPrintSpeedMin:
                parsed = SWipeTower.Default.WipeTowerPrintSpeedMin;
                break;
            case > SWipeTower.Default.WipeTowerPrintSpeedMax:
                parsed = SWipeTower.Default.WipeTowerPrintSpeedMin;
                break;
        }
        
        // With two ints the 0.0001 tolerance amounts to exact equality. Stored 50 and parsed 50
        // differ by 0, while any other pair differs by at least 1.
        return Math.Abs(TrueWipeTowerPrintSpeed - parsed) < 0.0001;
    }
    
    [JsonIgnore]
    public double TrueWipeTowerPosX
    {
        get;
        private set;
    }
    
    [JsonProperty]
    public double? WipeTowerPosX
    {
        get => TrueWipeTowerPosX;
        set
        {
            if (IWipeTowerPosX(value, out double parsed))
            {
                return;
            }
            
            TrueWipeTowerPosX = parsed;
            
            SendPropertyChanged();
        }
    }

    /// <summary>
    /// The upper bound is checked first and the lower bound second. A value above PosXMax is
    /// replaced by the default before the lower-bound check, which then tests the default.
    /// </summary>
    private bool IWipeTowerPosX(double? value, out double parsed)
    {
        parsed = value ?? SWipeTower.Default.PosX;
        if (parsed > SWipeTower.Default.PosXMax)
        {
            parsed = SWipeTower.Default.PosX;
        }

        switch (parsed)
        {
            case < SWipeTower.Default.PosXMin:
                parsed = SWipeTower.Default.PosX;
                break;
        }

        // Doubles count as equal within 0.0001. For example, stored 20.0 and parsed 20.00005
        // differ by 0.00005, so the setter returns without storing or raising the event, and 20.0
        // stays.
        return Math.Abs(TrueWipeTowerPosX - parsed) < 0.0001;
    }
    
    [JsonIgnore]
    public double TrueWipeTowerPosY
    {
        get;
        private set;
    }

    [JsonProperty]
    public double? WipeTowerPosY
    {
        get => TrueWipeTowerPosY;
        set
        {
            if (IWipeTowerPosY(value, out double parsed))
            {
                return;
            }

            TrueWipeTowerPosY = parsed;
            
            SendPropertyChanged();
        }
    }

    /// <summary>
    /// Mirrors the X check using the Y bounds and default.
    /// </summary>
    private bool IWipeTowerPosY(double? value, out double parsed)
    {
        parsed = value ?? SWipeTower.Default.PosY;
        if (parsed > SWipeTower.Default.PosYMax)
        {
            parsed = SWipeTower.Default.PosY;
        }
        
        switch (parsed)
        {
            case < SWipeTower.Default.PosYMin:
                parsed = SWipeTower.Default.PosY;
                break;
        }

        return Math.Abs(TrueWipeTowerPosY - parsed) < 0.0001;
    }
    
    [JsonIgnore]
    public double TrueWipeTowerWidth
    {
        get;
        private set;
    }
    
    [JsonProperty]
    public double? WipeTowerWidth
    {
        get => TrueWipeTowerWidth;
        set
        {
            if (IWipeTowerWidth(value, out double parsed))
            {
                return;
            }

            TrueWipeTowerWidth = parsed;
            
            SendPropertyChanged();
        }
    }

    /// <summary>
    /// Out-of-range widths fall back to the default width; the tolerance test works as it does for
    /// the position.
    /// </summary>
    private bool IWipeTowerWidth(double? value, out double parsed)
    {
        parsed = value ?? SWipeTower.Default.Width;
        switch (parsed)
        {
            case < SWipeTower.Default.WidthMin:
                parsed = SWipeTower.Default.Width;
                break;
            case > SWipeTower.Default.WidthMax:
                parsed = SWipeTower.Default.Width;
                break;
        }

        return Math.Abs(TrueWipeTowerWidth - parsed) < 0.0001;
    }
    
    [JsonIgnore]
    public double TrueWipeTowerLength
    {
        get;
        private set;
    }
    
    [JsonProperty]
    public double? WipeTowerLength
    {
        get => TrueWipeTowerLength;
        set
        {
            if (IWipeTowerLength(value, out double parsed))
            {
                return;
            }

            TrueWipeTowerLength = parsed;
            
            SendPropertyChanged();
        }
    }

    /// <summary>
    /// Same pattern as the width, using the length bounds and default.
    /// </summary>
    private bool IWipeTowerLength(double? value, out double parsed)
    {
        parsed = value ?? SWipeTower.Default.Length;
        switch (parsed)
        {
            case < SWipeTower.Default.LengthMin:
                parsed = SWipeTower.Default.Length;
                break;
            case > SWipeTower.Default.LengthMax:
                parsed = SWipeTower.Default.Length;
                break;
        }

        return Math.Abs(TrueWipeTowerLength - parsed) < 0.0001;
    }
    
    [JsonIgnore]
    public int TrueWTLoopsCount
    {
        get;
        private set;
    }
    
    [JsonProperty]
    public int? WTLoopsCount
    {
        get => TrueWTLoopsCount;
        set
        {
            if (IWTLoopsCount(value, out int parsed))
            {
                return;
            }

            TrueWTLoopsCount = parsed;
            
            SendPropertyChanged();
        }
    }

    /// <summary>
    /// Loop counts outside LoopsCountMin..LoopsCountMax revert to LoopsCount; equality here is
    /// exact because both sides are ints.
    /// </summary>
    private bool IWTLoopsCount(int? value, out int parsed)
    {
        parsed = value ?? SWipeTower.Default.LoopsCount;
        switch (parsed)
        {
            case < SWipeTower.Default.LoopsCountMin:
                parsed = SWipeTower.Default.LoopsCount;
                break;
            case > SWipeTower.Default.LoopsCountMax:
                parsed = SWipeTower.Default.LoopsCount;
                break;
        }

        return TrueWTLoopsCount == parsed;
    }
    
    [JsonIgnore]
    public int TrueBrimWTLoopsCount
    {
        get;
        private set;
    }
    
    [JsonProperty]
    public int? WTBrimLoopsCount
    {
        get => TrueBrimWTLoopsCount;
        set
        {
            if (IWTBrimLoopsCount(value, out int parsed))
            {
                return;
            }

            TrueBrimWTLoopsCount = parsed;
            
            SendPropertyChanged();
        }
    }

    /// <summary>
    /// The upper bound is tested before the lower one, but both branches assign the same default,
    /// so the order does not change the result.
    /// </summary>
    private bool IWTBrimLoopsCount(int? value, out int parsed)
    {   
        parsed = value ?? SWipeTower.Default.BrimLoopsCount;
        switch (parsed)
        {
            case > SWipeTower.Default.BrimLoopsCountMax:
                parsed = SWipeTower.Default.BrimLoopsCount;
                break;
            case < SWipeTower.Default.BrimLoopsCountMin:
                parsed = SWipeTower.Default.BrimLoopsCount;
                break;
        }

        return TrueBrimWTLoopsCount == parsed;
    }

    /// <summary>
    /// Assigns every setting its default through the setters, so only properties whose stored value
    /// differs raise PropertyChanged. The defaults are non-null, so the bool setters also skip
    /// values that are unchanged.
    /// </summary>
    public void SetDefault()
    {
        InfillSTopLayerCount = SGlobalVariable.Default.InfillSTopLayerCount;
        InfillSBottomLayerCount = SGlobalVariable.Default.InfillSBottomLayerCount;
        GenerateBrim = SGlobalVariable.Default.GenerateBrim;
        GenerateSkirt = SGlobalVariable.Default.GenerateSkirt;
        GenerateSupport = SGlobalVariable.Default.GenerateSupport;
        GenerateWipeTower = SGlobalVariable.Default.GenerateWipeTower;
        WipeTowerPrintSpeed = SWipeTower.Default.WipeTowerPrintSpeed;
        WipeTowerPosX = SWipeTower.Default.PosX;
        WipeTowerPosY = SWipeTower.Default.PosY;
        WipeTowerWidth = SWipeTower.Default.Width;
        WipeTowerLength = SWipeTower.Default.Length;
        WTLoopsCount = SWipeTower.Default.LoopsCount;
        WTBrimLoopsCount = SWipeTower.Default.BrimLoopsCount;
    }

    /// <summary>
    /// Compares the nullable wrappers, which always hold values, so this amounts to a
    /// setting-by-setting comparison of the stored values. Doubles use exact Equals here, not the
    /// 0.0001 tolerance the setters use.
    /// </summary>
    [ExcludeFromCodeCoverage]
    protected bool Equals(GlobalVariableSettingsMemento other) => InfillSTopLayerCount == other.InfillSTopLayerCount && InfillSBottomLayerCount == other.InfillSBottomLayerCount && GenerateBrim == other.GenerateBrim && GenerateSkirt == other.GenerateSkirt && GenerateSupport == other.GenerateSupport && GenerateWipeTower == other.GenerateWipeTower && WipeTowerPrintSpeed == other.WipeTowerPrintSpeed && WipeTowerPosX.Equals(other.WipeTowerPosX) && WipeTowerPosY.Equals(other.WipeTowerPosY) && WipeTowerWidth.Equals(other.WipeTowerWidth) && WipeTowerLength.Equals(other.WipeTowerLength) && WTLoopsCount.Equals(other.WTLoopsCount) && WTBrimLoopsCount.Equals(other.WTBrimLoopsCount);

    [ExcludeFromCodeCoverage]
    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj))
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // Requires an exact runtime type match, so an instance of a derived type never equals a
        // base instance, even when all settings are equal.
        if (obj.GetType() != GetType())
        {
            return false;
        }

        return Equals((GlobalVariableSettingsMemento)obj);
    }
    
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the calling setter's property name, such as WipeTowerPosX. The
    /// handler is copied to a local so the null check and the invoke see the same delegate even if
    /// subscribers change in between.
    /// </summary>
    private void SendPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        var handler = PropertyChanged;
        handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
