/*
 * Holds one set of support-generation settings, each as a pair of properties: a nullable one that
 * JSON reads and writes, and a non-nullable True counterpart that stores the value in effect.
 * Every nullable setter resolves its input before storing it. Null becomes the matching value from
 * SSupport.Default, or the enum's zero value, and a number outside its Min..Max bounds is replaced
 * by the default rather than clamped. A setter whose resolved value equals the stored one returns
 * without notifying; otherwise it stores the result and raises PropertyChanged with the nullable
 * property's name. The constructors and SetDefault all assign through these same setters, and
 * equality compares the resolved True values.
 */
using Cyrinia.Aura.Models.Enums;
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Cyrinia.Settings.ValidValues;

namespace Cyrinia.Settings.Memento;

/// <summary>
/// Implements ISSMemento so another memento can be copied in, and INotifyPropertyChanged so bound
/// views see changes; being sealed means the exact-type test in Equals covers every instance.
/// </summary>
public sealed class SSMemento : ISSMemento, INotifyPropertyChanged
{
    /// <summary>
    /// Resolved value behind GenerateTopInterface. JsonIgnore keeps it out of the JSON, so only the
    /// nullable form is written, and the private setter means outside code can change it only
    /// through the resolving property.
    /// </summary>
    [JsonIgnore] public bool TrueGenerateTopInterface { get; private set; }

    /// <summary>
    /// The getter lifts the stored bool, so reading never returns null even though the type allows
    /// it; null only has meaning when assigning.
    /// </summary>
    [JsonProperty] public bool? GenerateTopInterface
    {
        get => TrueGenerateTopInterface;
        set
        {
            // A lifted comparison: an equal bool returns early with no event. A null value never
            // equals a bool, so null always falls through to the assignment and raises
            // PropertyChanged, even when the default matches what is stored.
            if (TrueGenerateTopInterface == value)
                return;

            TrueGenerateTopInterface = value ?? SSupport.Default.GenerateTopInterface;
            OnPropertyChanged();
        }
    }
    [JsonIgnore] public bool TrueGenerateBottomInterface { get; private set; }

    [JsonProperty] public bool? GenerateBottomInterface
    {
        get => TrueGenerateBottomInterface;
        set
        {
            if (TrueGenerateBottomInterface == value)
                return;

            TrueGenerateBottomInterface = value ?? SSupport.Default.GenerateBottomInterface;
            OnPropertyChanged();
        }
    }
    [JsonIgnore] public int TrueTopInterfaceLayerCount { get; private set; }

    /// <summary>
    /// Follows the pattern of every numeric setting: the helper resolves the value and reports
    /// whether it is unchanged, and only a real change is stored and announced.
    /// </summary>
    [JsonProperty] public int? TopInterfaceLayerCount
    {
        get => TrueTopInterfaceLayerCount;
        set
        {
            if (SetTopInterfaceLayerCount(value, out var y)) return;
            TrueTopInterfaceLayerCount = y;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Returns true when the resolved value equals the stored one, which tells the caller to do
    /// nothing; y is set either way. Example with a range of 1 to 10 and a default of 3: input 12
    /// gives y = 3, null gives y = 3, and 7 gives y = 7. If 7 is already stored the method returns
    /// true and the setter exits.
    /// </summary>
    private bool SetTopInterfaceLayerCount(int? x, out int y)
    {
        y = x ?? SSupport.Default.TopInterfaceLayerCount;

        // Out-of-range input falls back to the default instead of the nearest bound, so 0 with a
        // minimum of 1 becomes the default, not 1.
        if (y < SSupport.Default.TopInterfaceLayerCountMin)
            y = SSupport.Default.TopInterfaceLayerCount;
        else if (y > SSupport.Default.TopInterfaceLayerCountMax)
            y = SSupport.Default.TopInterfaceLayerCount;

        // The comparison uses the corrected y, so assigning an out-of-range value while the
        // default is already stored counts as no change and raises nothing.
        return TrueTopInterfaceLayerCount == y;
    }

    [JsonIgnore] public int TrueBottomInterfaceLayerCount { get; private set; }

    [JsonProperty] public int? BottomInterfaceLayerCount
    {
        get => TrueBottomInterfaceLayerCount;
        set
        {
            if (SetBottomInterfaceLayerCount(value, out var y)) return;
            TrueBottomInterfaceLayerCount = y;
            OnPropertyChanged();
        }
    }

    private bool SetBottomInterfaceLayerCount(int? x, out int y)
    {
        y = x ?? SSupport.Default.BottomInterfaceLayerCount;

        if (y < SSupport.Default.BottomInterfaceLayerCountMin)
            y = SSupport.Default.BottomInterfaceLayerCount;
        else if (y > SSupport.Default.BottomInterfaceLayerCountMax)
            y = SSupport.Default.BottomInterfaceLayerCount;

        return TrueBottomInterfaceLayerCount == y;
    }

    public double TrueInterfaceExtrusionMultiplierP { get; private set; }

    [JsonProperty] public double? InterfaceExtrusionMultiplierP
    {
        get => TrueInterfaceExtrusionMultiplierP;
        set
        {
            if (SetInterfaceExtrusionMultiplierP(value, out var y)) return;
            TrueInterfaceExtrusionMultiplierP = y;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Double counterpart of the integer helpers: the same null and range fallback, but the
    /// unchanged test is approximate.
    /// </summary>
    private bool SetInterfaceExtrusionMultiplierP(double? x, out double y)
    {
        y = x ?? SSupport.Default.InterfaceExtrusionMultiplierP;

        // This switch does the same two bound checks as the if/else chains in the integer helpers;
        // a value inside the bounds matches no case and stays as given. A NaN input fails both
        // comparisons and is kept as is.
        switch (y)
        {
            case var m when m < SSupport.Default.InterfaceExtrusionMultiplierPMin:
                y = SSupport.Default.InterfaceExtrusionMultiplierP;
                break;
            case var m when m > SSupport.Default.InterfaceExtrusionMultiplierPMax:
                y = SSupport.Default.InterfaceExtrusionMultiplierP;
                break;
        }

        // Differences below 0.0001 count as unchanged. With 1.0 stored, setting 1.00005 leaves 1.0
        // in place and raises no event, while 1.0002 is stored and announced.
        return Math.Abs(TrueInterfaceExtrusionMultiplierP - y) < 0.0001;
    }

    public double TrueExtrusionMultiplierP { get; private set; }

    [JsonProperty] public double? ExtrusionMultiplierP
    {
        get => TrueExtrusionMultiplierP;
        set
        {
            if (SetExtrusionMultiplierP(value, out var y)) return;
            TrueExtrusionMultiplierP = y;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Resolves exactly as SetInterfaceExtrusionMultiplierP does, but against the non-interface
    /// multiplier's own default and bounds.
    /// </summary>
    private bool SetExtrusionMultiplierP(double? x, out double y)
    {
        y = x ?? SSupport.Default.ExtrusionMultiplierP;

        switch (y)
        {
            case var m when m < SSupport.Default.ExtrusionMultiplierPMin:
                y = SSupport.Default.ExtrusionMultiplierP;
                break;
            case var m when m > SSupport.Default.ExtrusionMultiplierPMax:
                y = SSupport.Default.ExtrusionMultiplierP;
                break;
        }

        return Math.Abs(TrueExtrusionMultiplierP - y) < 0.0001;
    }

    [JsonIgnore] public bool TrueGenerateInternalSupport { get; private set; }

    [JsonProperty] public bool? GenerateInternalSupport
    {
        get => TrueGenerateInternalSupport;
        set
        {
            if (TrueGenerateInternalSupport == value)
                return;

            TrueGenerateInternalSupport = value ?? SSupport.Default.GenerateInternalSupport;
            OnPropertyChanged();
        }
    }
    [JsonIgnore] public int TrueShellLoopsCount { get; private set; }

    [JsonProperty] public int? ShellLoopsCount
    {
        get => TrueShellLoopsCount;
        set
        {
            if (SetShellLoopsCount(value, out var y)) return;
            TrueShellLoopsCount = y;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Shell loop counts, like every integer setting here, are checked only against their own Min,
    /// Max and default in SSupport.Default; no helper reads another setting's value.
    /// </summary>
    private bool SetShellLoopsCount(int? x, out int y)
    {
        y = x ?? SSupport.Default.ShellLoopsCount;

        if (y < SSupport.Default.ShellLoopsCountMin)
            y = SSupport.Default.ShellLoopsCount;
        else if (y > SSupport.Default.ShellLoopsCountMax)
            y = SSupport.Default.ShellLoopsCount;

        return TrueShellLoopsCount == y;
    }

    [JsonIgnore] public int TrueInterfaceShellLoopsCount { get; private set; }

    [JsonProperty] public int? InterfaceShellLoopsCount
    {
        get => TrueInterfaceShellLoopsCount;
        set
        {
            if (SetInterfaceShellLoopsCount(value, out var y)) return;
            TrueInterfaceShellLoopsCount = y;
            OnPropertyChanged();
        }
    }

    private bool SetInterfaceShellLoopsCount(int? x, out int y)
    {
        y = x ?? SSupport.Default.InterfaceShellLoopsCount;

        if (y < SSupport.Default.InterfaceShellLoopsCountMin)
            y = SSupport.Default.InterfaceShellLoopsCount;
        else if (y > SSupport.Default.InterfaceShellLoopsCountMax)
            y = SSupport.Default.InterfaceShellLoopsCount;

        return TrueInterfaceShellLoopsCount == y;
    }

    /// <summary>
    /// Stored independently of AirGapToUp and AirGapToBottom. None of those setters reads this
    /// flag, so the gap values are kept and range-checked even while it is false.
    /// </summary>
    [JsonIgnore] public bool TrueDoAirGap { get; private set; }

    [JsonProperty] public bool? DoAirGap
    {
        get => TrueDoAirGap;
        set
        {
            if (TrueDoAirGap == value)
                return;

            TrueDoAirGap = value ?? SSupport.Default.DoAirGap;
            OnPropertyChanged();
        }
    }
    [JsonIgnore] public int TrueAirGapToUp { get; private set; }

    [JsonProperty] public int? AirGapToUp
    {
        get => TrueAirGapToUp;
        set
        {
            if (SetAirGapToUp(value, out var y)) return;
            TrueAirGapToUp = y;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The upward and downward gaps have separate bounds and defaults, so one can fall back to its
    /// default while the other keeps its given value.
    /// </summary>
    private bool SetAirGapToUp(int? x, out int y)
    {
        y = x ?? SSupport.Default.AirGapToUp;

        if (y < SSupport.Default.AirGapToUpMin)
            y = SSupport.Default.AirGapToUp;
        else if (y > SSupport.Default.AirGapToUpMax)
            y = SSupport.Default.AirGapToUp;

        return TrueAirGapToUp == y;
    }

    [JsonIgnore] public int TrueAirGapToBottom { get; private set; }

    [JsonProperty] public int? AirGapToBottom
    {
        get => TrueAirGapToBottom;
        set
        {
            if (SetAirGapToBottom(value, out var y)) return;
            TrueAirGapToBottom = y;
            OnPropertyChanged();
        }
    }

    private bool SetAirGapToBottom(int? x, out int y)
    {
        y = x ?? SSupport.Default.AirGapToBottom;

        if (y < SSupport.Default.AirGapToBottomMin)
            y = SSupport.Default.AirGapToBottom;
        else if (y > SSupport.Default.AirGapToBottomMax)
            y = SSupport.Default.AirGapToBottom;

        return TrueAirGapToBottom == y;
    }

    [JsonIgnore] public double TrueSelfSupportDistanceCoeff { get; private set; }

    [JsonProperty] public double? SelfSupportDistanceCoeff
    {
        get => TrueSelfSupportDistanceCoeff;
        set
        {
            if (SetSelfSupportDistanceCoeff(value, out var y)) return;
            TrueSelfSupportDistanceCoeff = y;
            OnPropertyChanged();
        }
    }

    private bool SetSelfSupportDistanceCoeff(double? x, out double y)
    {
        y = x ?? SSupport.Default.SelfSupportDistanceCoeff;

        switch (y)
        {
            case var m when m < SSupport.Default.SelfSupportDistanceCoeffMin:
                y = SSupport.Default.SelfSupportDistanceCoeff;
                break;
            case var m when m > SSupport.Default.SelfSupportDistanceCoeffMax:
                y = SSupport.Default.SelfSupportDistanceCoeff;
                break;
        }

        return Math.Abs(TrueSelfSupportDistanceCoeff - y) < 0.0001;
    }

    /// <summary>
    /// The coefficient pairs (EWCoeff and InterfaceEWCoeff, and the two extrusion multipliers) use
    /// separate bounds, so the same input can be accepted for one and replaced for the other.
    /// </summary>
    [JsonIgnore] public double TrueEWCoeff { get; private set; }

    [JsonProperty] public double? EWCoeff
    {
        get => TrueEWCoeff;
        set
        {
            if (SetEWCoeff(value, out var y)) return;
            TrueEWCoeff = y;
            OnPropertyChanged();
        }
    }

    private bool SetEWCoeff(double? x, out double y)
    {
        y = x ?? SSupport.Default.EWCoeff;

        switch (y)
        {
            case var m when m < SSupport.Default.EWCoeffMin:
                y = SSupport.Default.EWCoeff;
                break;
            case var m when m > SSupport.Default.EWCoeffMax:
                y = SSupport.Default.EWCoeff;
                break;
        }

        return Math.Abs(TrueEWCoeff - y) < 0.0001;
    }

    [JsonIgnore] public double TrueInterfaceEWCoeff { get; private set; }

    [JsonProperty] public double? InterfaceEWCoeff
    {
        get => TrueInterfaceEWCoeff;
        set
        {
            if (SetInterfaceEWCoeff(value, out var y)) return;
            TrueInterfaceEWCoeff = y;
            OnPropertyChanged();
        }
    }

    private bool SetInterfaceEWCoeff(double? x, out double y)
    {
        y = x ?? SSupport.Default.InterfaceEWCoeff;

        switch (y)
        {
            case var m when m < SSupport.Default.InterfaceEWCoeffMin:
                y = SSupport.Default.InterfaceEWCoeff;
                break;
            case var m when m > SSupport.Default.InterfaceEWCoeffMax:
                y = SSupport.Default.InterfaceEWCoeff;
                break;
        }

        return Math.Abs(TrueInterfaceEWCoeff - y) < 0.0001;
    }

    /// <summary>
    /// Bounded only by InfillPercentMin and InfillPercentMax from SSupport.Default; this file
    /// imposes no further percentage range of its own.
    /// </summary>
    [JsonIgnore] public int TrueInfillPercent { get; private set; }

    [JsonProperty] public int? InfillPercent
    {
        get => TrueInfillPercent;
        set
        {
            if (SetInfillPercent(value, out var y)) return;
            TrueInfillPercent = y;
            OnPropertyChanged();
        }
    }

    private bool SetInfillPercent(int? x, out int y)
    {
        y = x ?? SSupport.Default.InfillPercent;

        if (y < SSupport.Default.InfillPercentMin)
            y = SSupport.Default.InfillPercent;
        else if (y > SSupport.Default.InfillPercentMax)
            y = SSupport.Default.InfillPercent;

        return TrueInfillPercent == y;
    }

    [JsonIgnore] public int TrueInterfaceInfillPercent { get; private set; }

    [JsonProperty] public int? InterfaceInfillPercent
    {
        get => TrueInterfaceInfillPercent;
        set
        {
            if (SetInterfaceInfillPercent(value, out var y)) return;
            TrueInterfaceInfillPercent = y;
            OnPropertyChanged();
        }
    }

    private bool SetInterfaceInfillPercent(int? x, out int y)
    {
        y = x ?? SSupport.Default.InterfaceInfillPercent;

        if (y < SSupport.Default.InterfaceInfillPercentMin)
            y = SSupport.Default.InterfaceInfillPercent;
        else if (y > SSupport.Default.InterfaceInfillPercentMax)
            y = SSupport.Default.InterfaceInfillPercent;

        return TrueInterfaceInfillPercent == y;
    }

    /// <summary>
    /// Out-of-range angles are not wrapped: an angle past the maximum is replaced by the default,
    /// like any other integer setting.
    /// </summary>
    [JsonIgnore] public int TrueInfillStartingAngle { get; private set; }

    [JsonProperty] public int? InfillStartingAngle
    {
        get => TrueInfillStartingAngle;
        set
        {
            if (SetInfillStartingAngle(value, out var y)) return;
            TrueInfillStartingAngle = y;
            OnPropertyChanged();
        }
    }

    private bool SetInfillStartingAngle(int? x, out int y)
    {
        y = x ?? SSupport.Default.InfillStartingAngle;

        if (y < SSupport.Default.InfillStartingAngleMin)
            y = SSupport.Default.InfillStartingAngle;
        else if (y > SSupport.Default.InfillStartingAngleMax)
            y = SSupport.Default.InfillStartingAngle;

        return TrueInfillStartingAngle == y;
    }

    [JsonIgnore] public double TrueXYDistanceFromObject { get; private set; }

    [JsonProperty] public double? XYDistanceFromObject
    {
        get => TrueXYDistanceFromObject;
        set
        {
            if (SetXYDistanceFromObject(value, out var y)) return;
            TrueXYDistanceFromObject = y;
            OnPropertyChanged();
        }
    }

    private bool SetXYDistanceFromObject(double? x, out double y)
    {
        y = x ?? SSupport.Default.XYDistanceFromObject;

        switch (y)
        {
            case var m when m < SSupport.Default.XYDistanceFromObjectMin:
                y = SSupport.Default.XYDistanceFromObject;
                break;
            case var m when m > SSupport.Default.XYDistanceFromObjectMax:
                y = SSupport.Default.XYDistanceFromObject;
                break;
        }

        return Math.Abs(TrueXYDistanceFromObject - y) < 0.0001;
    }

    [JsonIgnore] public int TrueSpeed { get; private set; }

    [JsonProperty] public int? Speed
    {
        get => TrueSpeed;
        set
        {
            if (SetSpeed(value, out var y)) return;
            TrueSpeed = y;
            OnPropertyChanged();
        }
    }

    private bool SetSpeed(int? x, out int y)
    {
        y = x ?? SSupport.Default.Speed;

        if (y < SSupport.Default.SpeedMin)
            y = SSupport.Default.Speed;
        else if (y > SSupport.Default.SpeedMax)
            y = SSupport.Default.Speed;

        return TrueSpeed == y;
    }

    [JsonIgnore] public int TrueInterfaceSpeed { get; private set; }

    [JsonProperty] public int? InterfaceSpeed
    {
        get => TrueInterfaceSpeed;
        set
        {
            if (SetInterfaceSpeed(value, out var y)) return;
            TrueInterfaceSpeed = y;
            OnPropertyChanged();
        }
    }

    private bool SetInterfaceSpeed(int? x, out int y)
    {
        y = x ?? SSupport.Default.InterfaceSpeed;

        if (y < SSupport.Default.InterfaceSpeedMin)
            y = SSupport.Default.InterfaceSpeed;
        else if (y > SSupport.Default.InterfaceSpeedMax)
            y = SSupport.Default.InterfaceSpeed;

        return TrueInterfaceSpeed == y;
    }

    [JsonIgnore] public SupportInfillType TrueCellularType { get; private set; }

    [JsonProperty] public SupportInfillType? CellularType
    {
        get => TrueCellularType;
        set
        {
            // A lifted enum comparison: as with the bools, a null value always passes this check
            // and reaches the assignment.
            if (TrueCellularType == value)
                return;

            // Here default is the zero value of SupportInfillType, the same value SetDefault
            // assigns, so both paths agree. No range check applies, so any numeric value cast to
            // the enum is stored as given.
            TrueCellularType = value ?? default;
            OnPropertyChanged();
        }
    }
    [JsonIgnore] public InterfaceSupportInfillType TrueInterfaceCellularType { get; private set; }

    [JsonProperty] public InterfaceSupportInfillType? InterfaceCellularType
    {
        get => TrueInterfaceCellularType;
        set
        {
            if (TrueInterfaceCellularType == value)
                return;

            // Null resolves to the zero value of InterfaceSupportInfillType, not to anything in
            // SSupport.Default.
            TrueInterfaceCellularType = value ?? default;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Copies another memento by reading its nullable properties and feeding them through this
    /// object's setters, so each value is resolved again rather than copied raw. Each setter works
    /// alone, so the order of assignments does not change the result. No handler can be attached
    /// yet, so OnPropertyChanged finds PropertyChanged null and raises nothing.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public SSMemento(ISSMemento iss)
    {
        GenerateTopInterface = iss.GenerateTopInterface;
        GenerateBottomInterface = iss.GenerateBottomInterface;
        InterfaceEWCoeff = iss.InterfaceEWCoeff;
        XYDistanceFromObject = iss.XYDistanceFromObject;
        TopInterfaceLayerCount = iss.TopInterfaceLayerCount;
        InfillStartingAngle = iss.InfillStartingAngle;
        InterfaceExtrusionMultiplierP = iss.InterfaceExtrusionMultiplierP;
        BottomInterfaceLayerCount = iss.BottomInterfaceLayerCount;
        Speed = iss.Speed;
        InterfaceCellularType = iss.InterfaceCellularType;
        AirGapToUp = iss.AirGapToUp;
        EWCoeff = iss.EWCoeff;
        InterfaceShellLoopsCount = iss.InterfaceShellLoopsCount;
        ExtrusionMultiplierP = iss.ExtrusionMultiplierP;
        GenerateInternalSupport = iss.GenerateInternalSupport;
        SelfSupportDistanceCoeff = iss.SelfSupportDistanceCoeff;
        CellularType = iss.CellularType;
        ShellLoopsCount = iss.ShellLoopsCount;
        InterfaceInfillPercent = iss.InterfaceInfillPercent;
        InterfaceSpeed = iss.InterfaceSpeed;
        AirGapToBottom = iss.AirGapToBottom;
        InfillPercent = iss.InfillPercent;
        DoAirGap = iss.DoAirGap;
    }

    /// <summary>
    /// Leaves every True property at its CLR default (false, 0, 0.0 and the enum zero values), not
    /// at SSupport.Default and without any range check; SetDefault gives the resolved defaults.
    /// </summary>
    public SSMemento()
    {
    }

    /// <summary>
    /// Json.NET builds instances through this constructor, matching each parameter to a JSON
    /// property by name without regard to case, so ewCoeff binds to EWCoeff. A property missing
    /// from the JSON arrives as null and resolves to its default, and an out-of-range value in
    /// saved JSON is replaced the same way.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [JsonConstructor]
    public SSMemento(bool? generateTopInterface,
        bool? generateBottomInterface, int? topInterfaceLayerCount,
        int? bottomInterfaceLayerCount, double? interfaceExtrusionMultiplierP, double? extrusionMultiplierP,
        bool? generateInternalSupport, int? shellLoopsCount, int? interfaceShellLoopsCount,
        bool? doAirGap, int? airGapToUp, int? airGapToBottom, double? selfSupportDistanceCoeff,
        double? ewCoeff, double? interfaceEWCoeff, int? infillPercent, int? interfaceInfillPercent,
        int? infillStartingAngle, double? xyDistanceFromObject, int? speed, int? interfaceSpeed,
        SupportInfillType? cellularType, InterfaceSupportInfillType? interfaceCellularType)
    {
        GenerateTopInterface = generateTopInterface;
        GenerateBottomInterface = generateBottomInterface;
        TopInterfaceLayerCount = topInterfaceLayerCount;
        BottomInterfaceLayerCount = bottomInterfaceLayerCount;
        InterfaceExtrusionMultiplierP = interfaceExtrusionMultiplierP;
        ExtrusionMultiplierP = extrusionMultiplierP;
        GenerateInternalSupport = generateInternalSupport;
        ShellLoopsCount = shellLoopsCount;
        InterfaceShellLoopsCount = interfaceShellLoopsCount;
        DoAirGap = doAirGap;
        AirGapToUp = airGapToUp;
        AirGapToBottom = airGapToBottom;
        SelfSupportDistanceCoeff = selfSupportDistanceCoeff;
        EWCoeff = ewCoeff;
        InterfaceEWCoeff = interfaceEWCoeff;
        InfillPercent = infillPercent;
        InterfaceInfillPercent = interfaceInfillPercent;
        InfillStartingAngle = infillStartingAngle;
        XYDistanceFromObject = xyDistanceFromObject;
        Speed = speed;
        InterfaceSpeed = interfaceSpeed;
        CellularType = cellularType;
        InterfaceCellularType = interfaceCellularType;
    }

    /// <summary>
    /// Raised at most once per assignment, naming the nullable property; a setter that resolves to
    /// the stored value stays silent.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// CallerMemberName fills x with the calling setter's property name, so the event carries, for
    /// example, Speed rather than TrueSpeed.
    /// </summary>
    private void OnPropertyChanged([CallerMemberName] string? x = null)
    {
        // Copying the handler to a local before the null test means an unsubscribe on another
        // thread between the test and the call cannot leave a null delegate to invoke.
        var y = PropertyChanged;
        if (y is null)
            return;

        y(this, new PropertyChangedEventArgs(x));
    }

    /// <summary>
    /// Resets by assigning through the nullable setters, so only settings that differ from their
    /// defaults raise PropertyChanged; a second call right after the first raises nothing.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public void SetDefault()
    {
        GenerateTopInterface = SSupport.Default.GenerateTopInterface;
        GenerateBottomInterface = SSupport.Default.GenerateBottomInterface;
        TopInterfaceLayerCount = SSupport.Default.TopInterfaceLayerCount;
        BottomInterfaceLayerCount = SSupport.Default.BottomInterfaceLayerCount;
        InterfaceExtrusionMultiplierP = SSupport.Default.InterfaceExtrusionMultiplierP;
        ExtrusionMultiplierP = SSupport.Default.ExtrusionMultiplierP;
        GenerateInternalSupport = SSupport.Default.GenerateInternalSupport;
        ShellLoopsCount = SSupport.Default.ShellLoopsCount;
        InterfaceShellLoopsCount = SSupport.Default.InterfaceShellLoopsCount;
        DoAirGap = SSupport.Default.DoAirGap;
        AirGapToUp = SSupport.Default.AirGapToUp;
        AirGapToBottom = SSupport.Default.AirGapToBottom;
        SelfSupportDistanceCoeff = SSupport.Default.SelfSupportDistanceCoeff;
        EWCoeff = SSupport.Default.EWCoeff;
        InterfaceEWCoeff = SSupport.Default.InterfaceEWCoeff;
        InfillPercent = SSupport.Default.InfillPercent;
        InterfaceInfillPercent = SSupport.Default.InterfaceInfillPercent;
        InfillStartingAngle = SSupport.Default.InfillStartingAngle;
        XYDistanceFromObject = SSupport.Default.XYDistanceFromObject;
        Speed = SSupport.Default.Speed;
        InterfaceSpeed = SSupport.Default.InterfaceSpeed;
        // Enums reset to their zero values, which is also what their setters store for null.
        CellularType = default(SupportInfillType);
        InterfaceCellularType = default(InterfaceSupportInfillType);
    }

    /// <summary>
    /// Compares the resolved True values one by one and returns at the first difference. Doubles
    /// count as equal within 0.00001, a tighter tolerance than the setters' 0.0001. So 1.0 and
    /// 1.00005 compare unequal here, even though assigning one over the other would be ignored as
    /// unchanged.
    /// </summary>
    private bool SettingEquals(SSMemento x)
    {
        if (TrueGenerateTopInterface != x.TrueGenerateTopInterface)
            return false;

        if (TrueGenerateBottomInterface != x.TrueGenerateBottomInterface)
            return false;

        if (TrueTopInterfaceLayerCount != x.TrueTopInterfaceLayerCount)
            return false;

        if (TrueBottomInterfaceLayerCount != x.TrueBottomInterfaceLayerCount)
            return false;

        if (Math.Abs(TrueInterfaceExtrusionMultiplierP - x.TrueInterfaceExtrusionMultiplierP) >= 0.00001)
            return false;

        if (Math.Abs(TrueExtrusionMultiplierP - x.TrueExtrusionMultiplierP) >= 0.00001)
            return false;

        if (TrueGenerateInternalSupport != x.TrueGenerateInternalSupport)
            return false;

        if (TrueShellLoopsCount != x.TrueShellLoopsCount)
            return false;

        if (TrueInterfaceShellLoopsCount != x.TrueInterfaceShellLoopsCount)
            return false;

        if (TrueDoAirGap != x.TrueDoAirGap)
            return false;

        if (TrueAirGapToUp != x.TrueAirGapToUp)
            return false;

        if (TrueAirGapToBottom != x.TrueAirGapToBottom)
            return false;

        if (Math.Abs(TrueSelfSupportDistanceCoeff - x.TrueSelfSupportDistanceCoeff) >= 0.00001)
            return false;

        if (Math.Abs(TrueEWCoeff - x.TrueEWCoeff) >= 0.00001)
            return false;

        if (Math.Abs(TrueInterfaceEWCoeff - x.TrueInterfaceEWCoeff) >= 0.00001)
            return false;

        if (TrueInfillPercent != x.TrueInfillPercent)
            return false;

        if (TrueInterfaceInfillPercent != x.TrueInterfaceInfillPercent)
            return false;

        if (TrueInfillStartingAngle != x.TrueInfillStartingAngle)
            return false;

        if (Math.Abs(TrueXYDistanceFromObject - x.TrueXYDistanceFromObject) >= 0.00001)
            return false;

        if (TrueSpeed != x.TrueSpeed)
            return false;

        if (TrueInterfaceSpeed != x.TrueInterfaceSpeed)
            return false;

        if (TrueCellularType != x.TrueCellularType)
            return false;

        // The last comparison returns its own result, so true means all twenty-three settings
        // matched.
        return TrueInterfaceCellularType == x.TrueInterfaceCellularType;
    }

    /// <summary>
    /// Value equality over the settings: null is unequal, the same reference is equal without
    /// comparing fields, and an object of any other runtime type is unequal before the cast.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public override bool Equals(object? obj)
    {
        if (obj is null)
            return false;

        if (ReferenceEquals(this, obj))
            return true;

        if (obj.GetType() != GetType())
            return false;

        // The type check above guarantees this cast succeeds, so SettingEquals always receives an
        // SSMemento.
        return SettingEquals((SSMemento)obj);
    }
}
