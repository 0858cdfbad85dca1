/*
 * Holds one profile's settings as separate fields, each a ValueInfo or ValueInfoLimit object built
 * inline from a set of Edition flags and a starting value, with two extra numbers for the limit
 * kind. The class has no logic of its own: each property only returns its backing object or
 * replaces it with a new one. Any clamping, edition filtering or cross-checking of related fields
 * has to happen inside those wrapper types or in callers. No field refers to another during
 * construction, so callers can read or assign properties in any order.
 */
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.Limits;

/// <summary>
/// Every field's flag set includes OPEN, and every field that includes NEAT also includes EXT, so
/// the sets nest as OPEN only, EXT plus OPEN, and NEAT plus EXT plus OPEN. Each ValueInfoLimit
/// field gets flags, a value, then two numbers, and in every field here the value lies between
/// those two numbers. The comments below call them the lower and upper bound.
/// </summary>
public class ProfileLimits
{
    /// <summary>
    /// OPEN is passed twice here: once as the flag set and once as the held value. This is the only
    /// field whose payload is the Edition type itself.
    /// </summary>
    private ValueInfo<Edition> _edition = new(Enums.Edition.OPEN, Enums.Edition.OPEN);

    /// <summary>
    /// The property is named Edition, the same as the enum. Inside this class a bare Edition in an
    /// initializer binds to this property, which is why every flag expression writes
    /// Enums.Edition.X.
    /// </summary>
    public ValueInfo<Edition> Edition
    {
        get => _edition;
        set => _edition = value;
    }

    /// <summary>
    /// Unlike Description, StartGCode and EndGCode, which start as empty strings, Name starts with
    /// a fixed non-empty literal. It carries all three edition flags.
    /// </summary>
    private ValueInfo<string> _name = new(Enums.Edition.NEAT |Enums.Edition.EXT |Enums.Edition.OPEN, "loc_issueNameInProfile");

    public ValueInfo<string> Name
    {
        get => _name;
        set => _name = value;
    }
    
    /// <summary>
    /// IsUniversal starts true and carries OPEN only, so it sits in the narrowest flag tier even
    /// though it is a plain boolean.
    /// </summary>
    private ValueInfo<bool> _isUniversal = new(Enums.Edition.OPEN, true);

    public ValueInfo<bool> IsUniversal
    {
        get => _isUniversal;
        set => _isUniversal = value;
    }
    
    /// <summary>
    /// GenerateBrim is one of the few switches that starts true, and it carries all three edition
    /// flags. The brim loop count and distance below carry only EXT and OPEN.
    /// </summary>
    private ValueInfo<bool> _generateBrim =
        new(Enums.Edition.NEAT |Enums.Edition.EXT |Enums.Edition.OPEN, true);

    public ValueInfo<bool> GenerateBrim
    {
        get => _generateBrim;
        set => _generateBrim = value;
    }

    /// <summary>
    /// GenerateBrimInHoles starts false, while GenerateBrim above starts true, so a fresh profile
    /// has a brim but none inside holes.
    /// </summary>
    private ValueInfo<bool> _generateBrimInHoles = new(Enums.Edition.NEAT | Enums.Edition.EXT |Enums.Edition.OPEN, false);

    public ValueInfo<bool> GenerateBrimInHoles
    {
        get => _generateBrimInHoles;
        set => _generateBrimInHoles = value;
    }

    /// <summary>
    /// Built with 1.3 between 0.1 and 10. It has the highest starting value among the width
    /// coefficients: Inset0EWCoeff uses 1.05, the plastic infill and inset coefficients use 1.2,
    /// and the support ones use 1.
    /// </summary>
    private ValueInfoLimit<double> _brimEWCoeff = new(Enums.Edition.OPEN, 1.3, 0.1, 10);
    public ValueInfoLimit<double> BrimEWCoeff
    {
        get => _brimEWCoeff;
        set => _brimEWCoeff = value;
    }

    /// <summary>
    /// Starts at 1 with bounds 0.1 and 10. Every ExtrusionMultP-style field in this class uses that
    /// same triple except FiberAfterCutExtrusionMultP, which starts at 1.1 and has an upper bound
    /// of 1.5.
    /// </summary>
    private ValueInfoLimit<double> _brimExtrusionMultP = new(Enums.Edition.OPEN, 1, 0.1, 10);

    public ValueInfoLimit<double> BrimExtrusionMultP
    {
        get => _brimExtrusionMultP;
        set => _brimExtrusionMultP = value;
    }

    /// <summary>
    /// An int starting at 10 with bounds 0 and 1000. The lower bound of 0 is part of the range, and
    /// the separate GenerateBrim flag is the on/off switch.
    /// </summary>
    private ValueInfoLimit<int> _brimLoops = new(Enums.Edition.EXT | Enums.Edition.OPEN, 10, 0, 1000);

    public ValueInfoLimit<int> BrimLoops
    {
        get => _brimLoops;
        set => _brimLoops = value;
    }
    
    /// <summary>
    /// A double starting at its lower bound of 0, with an upper bound of 100000. Negative values
    /// fall outside the bounds, unlike OuterContourExpansion and HolesExpansion, which go down to
    /// -100.
    /// </summary>
    private ValueInfoLimit<double> _brimDistanceToPart = new(Enums.Edition.EXT | Enums.Edition.OPEN, 0, 0, 100000);
    
    public ValueInfoLimit<double> BrimDistanceToPart
    {
        get => _brimDistanceToPart;
        set => _brimDistanceToPart = value;
    }

    /// <summary>
    /// Built with 0.78 between 0.1 and 100. InsetXFEW and InfillFSolidEW use the same triple, so
    /// the three fiber widths start equal and must be changed one by one.
    /// </summary>
    private ValueInfoLimit<double> _infillFCellularEW = new(Enums.Edition.OPEN, 0.78, 0.1, 100);
    public ValueInfoLimit<double> InfillFCellularEW
    {
        get => _infillFCellularEW;
        set => _infillFCellularEW = value;
    }

    /// <summary>
    /// Starts at 80 with bounds 1 and 200. The matching InsetXFExtrusionFPercent and
    /// InfillFSolidExtrusionFPercent start at 100 under the same bounds, so cellular fiber infill
    /// starts 20 lower.
    /// </summary>
    private ValueInfoLimit<double> _infillFCellularExtrusionFPercent = new(Enums.Edition.OPEN, 80, 1, 200);

    public ValueInfoLimit<double> InfillFCellularExtrusionFPercent
    {
        get => _infillFCellularExtrusionFPercent;
        set => _infillFCellularExtrusionFPercent = value;
    }

    /// <summary>
    /// Uses the 1, 0.1, 10 triple shared with FiberFLSpeedCoeff, InsetXFSpeedCoeff and
    /// InfillFSolidSpeedCoeff.
    /// </summary>
    private ValueInfoLimit<double> _infillFCellularSpeedCoeff = new(Enums.Edition.OPEN, 1, 0.1, 10);

    public ValueInfoLimit<double> InfillFCellularSpeedCoeff
    {
        get => _infillFCellularSpeedCoeff;
        set => _infillFCellularSpeedCoeff = value;
    }

    /// <summary>
    /// Starts at 10 with a lower bound of 0.1 and an upper bound of 100000.
    /// InfillFSolidMinSegmentLength repeats this triple.
    /// </summary>
    private ValueInfoLimit<double> _infillFCellularMinSegmentLength = new(Enums.Edition.OPEN, 10, 0.1, 100000);

    public ValueInfoLimit<double> InfillFCellularMinSegmentLength
    {
        get => _infillFCellularMinSegmentLength;
        set => _infillFCellularMinSegmentLength = value;
    }

    /// <summary>
    /// Bounds are symmetric at -4 and 4, and the field starts at 0, so negative values are in
    /// range. InfillExtensionIntoPerimeters and InfillFSolidExtendIntoPerimeters use the same
    /// triple.
    /// </summary>
    private ValueInfoLimit<double> _infillFCellularExtendIntoPerimeters = new(Enums.Edition.OPEN, 0, -4, 4);

    public ValueInfoLimit<double> InfillFCellularExtendIntoPerimeters
    {
        get => _infillFCellularExtendIntoPerimeters;
        set => _infillFCellularExtendIntoPerimeters = value;
    }

    /// <summary>
    /// Plastic cellular infill multiplier, using the common 1, 0.1, 10 triple.
    /// </summary>
    private ValueInfoLimit<double> _infillPCellularExtrusionMultP = new(Enums.Edition.OPEN, 1, 0.1, 10);

    public ValueInfoLimit<double> InfillPCellularExtrusionMultP
    {
        get => _infillPCellularExtrusionMultP;
        set => _infillPCellularExtrusionMultP = value;
    }

    /// <summary>
    /// Starts at 1.2 between 0.1 and 10. InfillPSolidEWCoeff, InsetXPEWCoeff, FLEWCoeffToNormal and
    /// FiberFLEWCoeffToNormal share this starting value.
    /// </summary>
    private ValueInfoLimit<double> _infillPCellularEWCoeff = new(Enums.Edition.OPEN, 1.2, 0.1, 10);

    public ValueInfoLimit<double> InfillPCellularEWCoeff
    {
        get => _infillPCellularEWCoeff;
        set => _infillPCellularEWCoeff = value;
    }

    /// <summary>
    /// The enum value is written unqualified because the using directive brings InfillType into
    /// scope and no member of this class is named InfillType.
    /// </summary>
    private ValueInfo<InfillType> _infillPCellularFillType = new(Enums.Edition.EXT | Enums.Edition.OPEN, InfillType.GRID);

    public ValueInfo<InfillType> InfillPCellularFillType
    {
        get => _infillPCellularFillType;
        set => _infillPCellularFillType = value;
    }

    /// <summary>
    /// An int starting at 50 with bounds 0 and 100. Among the plastic infill fields, it is the only
    /// one that also carries NEAT.
    /// </summary>
    private ValueInfoLimit<int> _infillPCellularFillDensity = new(Enums.Edition.NEAT |Enums.Edition.EXT |Enums.Edition.OPEN, 50, 0, 100);

    public ValueInfoLimit<int> InfillPCellularFillDensity
    {
        get => _infillPCellularFillDensity;
        set => _infillPCellularFillDensity = value;
    }

    /// <summary>
    /// A double starting at 0 with bounds 0 and 360. Its solid counterpart, InfillPSolidFillAngle,
    /// starts at 45 under the same bounds.
    /// </summary>
    private ValueInfoLimit<double> _infillPCellularFillAngle = new(Enums.Edition.EXT | Enums.Edition.OPEN, 0, 0, 360);

    public ValueInfoLimit<double> InfillPCellularFillAngle
    {
        get => _infillPCellularFillAngle;
        set => _infillPCellularFillAngle = value;
    }

    /// <summary>
    /// The step's bounds run from -360 to 360, so a negative step is in range. It starts at 0 here,
    /// while InfillPSolidFillAngleStep starts at 90.
    /// </summary>
    private ValueInfoLimit<double> _infillPCellularFillAngleStep = new(Enums.Edition.EXT | Enums.Edition.OPEN, 0, -360, 360);

    public ValueInfoLimit<double> InfillPCellularFillAngleStep
    {
        get => _infillPCellularFillAngleStep;
        set => _infillPCellularFillAngleStep = value;
    }

    /// <summary>
    /// An int starting at 50 with bounds 1 and 1000, the same triple as InfillPSolidSpeed.
    /// </summary>
    private ValueInfoLimit<int> _infillPCellularSpeed = new(Enums.Edition.OPEN, 50, 1, 1000);

    public ValueInfoLimit<int> InfillPCellularSpeed
    {
        get => _infillPCellularSpeed;
        set => _infillPCellularSpeed = value;
    }

    /// <summary>
    /// The 1d suffix makes no difference to the result: other double fields pass a plain 1, which
    /// converts to double in the same way.
    /// </summary>
    private ValueInfoLimit<double> _inset0ExtrusionMultP = new(Enums.Edition.OPEN, 1d, 0.1, 10);

    public ValueInfoLimit<double> Inset0ExtrusionMultP
    {
        get => _inset0ExtrusionMultP;
        set => _inset0ExtrusionMultP = value;
    }

    /// <summary>
    /// Starts at 1.05, the lowest non-unit width coefficient in the class, with the usual bounds of
    /// 0.1 and 10.
    /// </summary>
    private ValueInfoLimit<double> _inset0EWCoeff = new(Enums.Edition.OPEN, 1.05, 0.1, 10);

    public ValueInfoLimit<double> Inset0EWCoeff
    {
        get => _inset0EWCoeff;
        set => _inset0EWCoeff = value;
    }

    /// <summary>
    /// An int starting at 2 with bounds 0 and 10000. InsetXPCount starts at 1 under the same
    /// bounds.
    /// </summary>
    private ValueInfoLimit<int> _inset0Count = new(Enums.Edition.OPEN, 2, 0, 10000);
    
    public ValueInfoLimit<int> Inset0Count
    {
        get => _inset0Count;
        set => _inset0Count = value;
    }

    /// <summary>
    /// An int starting at 40 with bounds 0 and 10000.
    /// </summary>
    private ValueInfoLimit<int> _inset0Speed = new(Enums.Edition.OPEN, 40, 0, 10000);

    public ValueInfoLimit<int> Inset0Speed
    {
        get => _inset0Speed;
        set => _inset0Speed = value;
    }

    /// <summary>
    /// Starts at 0 with symmetric bounds of -100 and 100, so the range allows both shrinking and
    /// growing values. It carries EXT and OPEN.
    /// </summary>
    private ValueInfoLimit<double> _outerContourExpansion = new(Enums.Edition.EXT | Enums.Edition.OPEN, 0, -100, 100);

    public ValueInfoLimit<double> OuterContourExpansion
    {
        get => _outerContourExpansion;
        set => _outerContourExpansion = value;
    }

    /// <summary>
    /// Shares the -100 to 100 triple with OuterContourExpansion, so the two can be set
    /// independently in either direction.
    /// </summary>
    private ValueInfoLimit<double> _holesExpansion = new(Enums.Edition.EXT | Enums.Edition.OPEN, 0, -100, 100);

    public ValueInfoLimit<double> HolesExpansion
    {
        get => _holesExpansion;
        set => _holesExpansion = value;
    }

    /// <summary>
    /// Multiplier for the FL group, using the common 1, 0.1, 10 triple.
    /// </summary>
    private ValueInfoLimit<double> _fLExtrusionMultP = new(Enums.Edition.OPEN, 1, 0.1, 10);

    public ValueInfoLimit<double> FLExtrusionMultP
    {
        get => _fLExtrusionMultP;
        set => _fLExtrusionMultP = value;
    }

    /// <summary>
    /// Starts at 1.2 with bounds 0.1 and 10. FiberFLEWCoeffToNormal below has the identical triple.
    /// </summary>
    private ValueInfoLimit<double> _fLEWCoeffToNormal = new(Enums.Edition.OPEN, 1.2, 0.1, 10);
    public ValueInfoLimit<double> FLEWCoeffToNormal
    {
        get => _fLEWCoeffToNormal;
        set => _fLEWCoeffToNormal = value;
    }

    /// <summary>
    /// Starts at 0.15 with bounds 0.1 and 4, so the starting value sits just 0.05 above the lower
    /// bound. FiberFLThickness starts at 0.3, twice this value, under the same bounds.
    /// </summary>
    private ValueInfoLimit<double> _fLThickness = new(Enums.Edition.OPEN, 0.15, 0.1, 4);

    public ValueInfoLimit<double> FLThickness
    {
        get => _fLThickness;
        set => _fLThickness = value;
    }

    /// <summary>
    /// An int starting at 20 with bounds 1 and 1000, the lowest starting value among the plain
    /// speed fields.
    /// </summary>
    private ValueInfoLimit<int> _fLSpeed = new(Enums.Edition.OPEN, 20, 1, 1000);

    public ValueInfoLimit<int> FLSpeed
    {
        get => _fLSpeed;
        set => _fLSpeed = value;
    }

    /// <summary>
    /// The fiber FL group mirrors the plastic FL group above: the multiplier and width coefficient
    /// have the same triples, and only thickness and speed differ.
    /// </summary>
    private ValueInfoLimit<double> _fiberFLExtrusionMultP = new(Enums.Edition.OPEN, 1, 0.1, 10);

    public ValueInfoLimit<double> FiberFLExtrusionMultP
    {
        get => _fiberFLExtrusionMultP;
        set => _fiberFLExtrusionMultP = value;
    }

    private ValueInfoLimit<double> _fiberFLEWCoeffToNormal = new(Enums.Edition.OPEN, 1.2, 0.1, 10);

    public ValueInfoLimit<double> FiberFLEWCoeffToNormal
    {
        get => _fiberFLEWCoeffToNormal;
        set => _fiberFLEWCoeffToNormal = value;
    }

    /// <summary>
    /// Starts at 0.3 with bounds 0.1 and 4.
    /// </summary>
    private ValueInfoLimit<double> _fiberFLThickness = new(Enums.Edition.OPEN, 0.3, 0.1, 4);

    public ValueInfoLimit<double> FiberFLThickness
    {
        get => _fiberFLThickness;
        set => _fiberFLThickness = value;
    }

    /// <summary>
    /// The fiber FL group has a speed coefficient, not an absolute int speed like FLSpeed, and it
    /// uses the 1, 0.1, 10 triple.
    /// </summary>
    private ValueInfoLimit<double> _fiberFLSpeedCoeff = new(Enums.Edition.OPEN, 1, 0.1, 10);

    public ValueInfoLimit<double> FiberFLSpeedCoeff
    {
        get => _fiberFLSpeedCoeff;
        set => _fiberFLSpeedCoeff = value;
    }

    /// <summary>
    /// Both interface switches start false and carry EXT and OPEN.
    /// </summary>
    private ValueInfo<bool> _generateSupportTopInterface = new(Enums.Edition.EXT | Enums.Edition.OPEN, false);
    public ValueInfo<bool> GenerateSupportTopInterface
    {
        get=> _generateSupportTopInterface;
        set => _generateSupportTopInterface = value;
    }
    
    private ValueInfo<bool> _generateSupportBottomInterface = new(Enums.Edition.EXT | Enums.Edition.OPEN, false);
    public ValueInfo<bool> GenerateSupportBottomInterface
    {
        get => _generateSupportBottomInterface;
        set => _generateSupportBottomInterface = value;
    }

    /// <summary>
    /// The lower bound is 1, not 0, and the separate Generate flags act as the on/off switches.
    /// SupportBottomInterfaceLayerCount below has the same triple of 2, 1 and 1000.
    /// </summary>
    private ValueInfoLimit<int> _supportTopInterfaceLayerCount = new(Enums.Edition.EXT | Enums.Edition.OPEN, 2, 1, 1000);
    
    public ValueInfoLimit<int> SupportTopInterfaceLayerCount
    {
        get => _supportTopInterfaceLayerCount;
        set => _supportTopInterfaceLayerCount = value;
    }
    
    private ValueInfoLimit<int> _supportBottomInterfaceLayerCount = new(Enums.Edition.EXT | Enums.Edition.OPEN, 2, 1, 1000);
    public ValueInfoLimit<int> SupportBottomInterfaceLayerCount
    {
        get => _supportBottomInterfaceLayerCount;
        set => _supportBottomInterfaceLayerCount = value;
    }

    /// <summary>
    /// The name ends in MultrP, unlike the other MultP properties; any code or serialized data that
    /// refers to it has to use this exact spelling.
    /// </summary>
    private ValueInfoLimit<double> _supportInterfaceExtrusionMultrP = new(Enums.Edition.OPEN, 1, 0.1, 10);

    public ValueInfoLimit<double> SupportInterfaceExtrusionMultrP
    {
        get => _supportInterfaceExtrusionMultrP;
        set => _supportInterfaceExtrusionMultrP = value;
    }
    
    /// <summary>
    /// Starts at 3 with bounds 0 and 10000. SupportShellLoopsCount has the same bounds but starts
    /// at 0.
    /// </summary>
    private ValueInfoLimit<int> _supportInterfaceShellLoopsCount = new(Enums.Edition.EXT | Enums.Edition.OPEN, 3, 0, 10000);
    public ValueInfoLimit<int> SupportInterfaceShellLoopsCount
    {
        get => _supportInterfaceShellLoopsCount;
        set => _supportInterfaceShellLoopsCount = value;
    }

    private ValueInfoLimit<double> _supportInterfaceEWCoeff = new(Enums.Edition.OPEN, 1, 0.1, 10);
    public ValueInfoLimit<double> SupportInterfaceEWCoeff
    {
        get => _supportInterfaceEWCoeff;
        set => _supportInterfaceEWCoeff = value;
    }
    
    /// <summary>
    /// An int starting at 40 with bounds 1 and 100. SupportFillDensity starts at 15 under the same
    /// bounds.
    /// </summary>
    private ValueInfoLimit<int> _supportInterfaceFillDensity = new(Enums.Edition.EXT | Enums.Edition.OPEN, 40, 1, 100);
    public ValueInfoLimit<int> SupportInterfaceFillDensity
    {
        get => _supportInterfaceFillDensity;
        set => _supportInterfaceFillDensity = value;
    }
    
    /// <summary>
    /// An int starting at 40 with bounds 1 and 200. SupportSpeed repeats this triple, and both have
    /// a lower upper bound than the 1000 used by most other speed fields.
    /// </summary>
    private ValueInfoLimit<int> _supportInterfaceSpeed = new(Enums.Edition.OPEN, 40, 1, 200);

    public ValueInfoLimit<int> SupportInterfaceSpeed
    {
        get => _supportInterfaceSpeed;
        set => _supportInterfaceSpeed = value;
    }

    /// <summary>
    /// Carries OPEN only, although the interface switches and layer counts above also carry EXT.
    /// </summary>
    private ValueInfo<InterfaceSupportInfillType> _supportInterfaceFillType =
        new(Enums.Edition.OPEN, InterfaceSupportInfillType.ZIGZAG);

    public ValueInfo<InterfaceSupportInfillType> SupportInterfaceFillType
    {
        get => _supportInterfaceFillType;
        set => _supportInterfaceFillType = value;
    }
    
    /// <summary>
    /// Starts at 0.3 with bounds 0.1 and 100. Nothing in this class links this value to the four
    /// RatioToMacro fields below.
    /// </summary>
    private ValueInfoLimit<double> _macroLayerHeight = new(Enums.Edition.OPEN, 0.3, 0.1, 100);
    public ValueInfoLimit<double> MacroLayerHeight
    {
        get => _macroLayerHeight;
        set => _macroLayerHeight = value;
    }
    
    /// <summary>
    /// An int starting at 4 with bounds 1 and 10. InsetXPRatioToMacro, InfillRatioToMacro and
    /// SupportThickRatioToMacro all start at 2 under the same bounds.
    /// </summary>
    private ValueInfoLimit<int> _inset0RatioToMacro = new(Enums.Edition.OPEN, 4, 1, 10);
    public ValueInfoLimit<int> Inset0RatioToMacro
    {
        get => _inset0RatioToMacro;
        set => _inset0RatioToMacro = value;
    }
    
    /// <summary>
    /// The backing field is spelled _inSetXP while the property is InsetXP. Only the property name
    /// is visible outside the class.
    /// </summary>
    private ValueInfoLimit<int> _inSetXPRatioToMacro = new(Enums.Edition.OPEN, 2, 1, 10);

    public ValueInfoLimit<int> InsetXPRatioToMacro
    {
        get => _inSetXPRatioToMacro;
        set => _inSetXPRatioToMacro = value;
    }
    
    private ValueInfoLimit<int> _infillRatioToMacro = new(Enums.Edition.OPEN, 2, 1, 10);

    public ValueInfoLimit<int> InfillRatioToMacro
    {
        get => _infillRatioToMacro;
        set => _infillRatioToMacro = value;
    }
    
    private ValueInfoLimit<int> _supportThickRatioToMacro = new(Enums.Edition.OPEN, 2, 1, 10);

    public ValueInfoLimit<int> SupportThickRatioToMacro
    {
        get => _supportThickRatioToMacro;
        set => _supportThickRatioToMacro = value;
    }

    /// <summary>
    /// This switch and the other travel and retraction switches below start false and carry EXT and
    /// OPEN.
    /// </summary>
    private ValueInfo<bool> _doZHop = new(Enums.Edition.EXT | Enums.Edition.OPEN, false);

    public ValueInfo<bool> DoZHop
    {
        get => _doZHop;
        set => _doZHop = value;
    }

    private ValueInfo<bool> _doAvoidCrossingPerimeters = new(Enums.Edition.EXT | Enums.Edition.OPEN, false);

    public ValueInfo<bool> DoAvoidCrossingPerimeters
    {
        get => _doAvoidCrossingPerimeters;
        set => _doAvoidCrossingPerimeters = value;
    }

    /// <summary>
    /// The lower bound is 0.55, not the 0.1 used by most coefficients. The field starts at 1.45,
    /// and AvoidCrossingOuterOffsetCoeff starts at 2.5 under the same bounds.
    /// </summary>
    private ValueInfoLimit<double> _avoidCrossingInnerOffsetCoeff = new(Enums.Edition.OPEN, 1.45, 0.55, 10);
    public ValueInfoLimit<double> AvoidCrossingInnerOffsetCoeff
    {
        get => _avoidCrossingInnerOffsetCoeff;
        set => _avoidCrossingInnerOffsetCoeff = value;
    }

    private ValueInfoLimit<double> _avoidCrossingOuterOffsetCoeff = new(Enums.Edition.OPEN, 2.5, 0.55, 10);

    public ValueInfoLimit<double> AvoidCrossingOuterOffsetCoeff
    {
        get => _avoidCrossingOuterOffsetCoeff;
        set => _avoidCrossingOuterOffsetCoeff = value;
    }

    /// <summary>
    /// DoRetractOnlyWhenCrossingPerimeters and DoAvoidCrossingPerimeters are separate switches;
    /// nothing here makes one depend on the other.
    /// </summary>
    private ValueInfo<bool> _doRetractOnlyWhenCrossingPerimeters = new(Enums.Edition.EXT | Enums.Edition.OPEN, false);
    public ValueInfo<bool> DoRetractOnlyWhenCrossingPerimeters
    {
        get => _doRetractOnlyWhenCrossingPerimeters;
        set => _doRetractOnlyWhenCrossingPerimeters = value;
    }

    private ValueInfo<bool> _doRetractOnLayerChange = new(Enums.Edition.EXT | Enums.Edition.OPEN, false);

    public ValueInfo<bool> DoRetractOnLayerChange
    {
        get => _doRetractOnLayerChange;
        set => _doRetractOnLayerChange = value;
    }

    private ValueInfo<bool> _doCoastAtEnd = new(Enums.Edition.EXT | Enums.Edition.OPEN, false);
    public ValueInfo<bool> DoCoastAtEnd
    {
        get => _doCoastAtEnd;
        set => _doCoastAtEnd = value;
    }

    private ValueInfo<bool> _doWipeNozzle = new(Enums.Edition.EXT | Enums.Edition.OPEN, false);
    public ValueInfo<bool> DoWipeNozzle
    {
        get => _doWipeNozzle;
        set => _doWipeNozzle = value;
    }

    /// <summary>
    /// Uses the same symmetric -4 to 4 triple as the fiber ExtendIntoPerimeters fields, starting at
    /// 0.
    /// </summary>
    private ValueInfoLimit<double> _infillExtensionIntoPerimeters = new(Enums.Edition.OPEN, 0, -4, 4);

    public ValueInfoLimit<double> InfillExtensionIntoPerimeters
    {
        get => _infillExtensionIntoPerimeters;
        set => _infillExtensionIntoPerimeters = value;
    }

    /// <summary>
    /// An int starting at 30 with bounds 0 and 1000000, so 0 is within range.
    /// </summary>
    private ValueInfoLimit<int> _minLayerTimeForSlowing = new(Enums.Edition.OPEN, 30, 0, 1000000);

    public ValueInfoLimit<int> MinLayerTimeForSlowing
    {
        get => _minLayerTimeForSlowing;
        set => _minLayerTimeForSlowing = value;
    }

    /// <summary>
    /// A double starting at its lower bound of 0, with an upper bound of 2.
    /// </summary>
    private ValueInfoLimit<double> _trimGapRatio = new(Enums.Edition.OPEN, 0, 0, 2);

    public ValueInfoLimit<double> TrimGapRatio
    {
        get => _trimGapRatio;
        set => _trimGapRatio = value;
    }

    /// <summary>
    /// Both G-code strings start empty and carry EXT and OPEN. ValueInfo has no bounds, so this
    /// class puts no length or content limits on them.
    /// </summary>
    private ValueInfo<string> _startGCode = new(Enums.Edition.EXT | Enums.Edition.OPEN, "");
    public ValueInfo<string> StartGCode
    {
        get => _startGCode;
        set => _startGCode = value;
    }

    private ValueInfo<string> _endGCode = new(Enums.Edition.EXT | Enums.Edition.OPEN, "");
    public ValueInfo<string> EndGCode
    {
        get => _endGCode;
        set => _endGCode = value;
    }

    /// <summary>
    /// An int starting at 1, with a lower bound of 0 and an upper bound of 214748364. It carries
    /// all three edition flags.
    /// </summary>
    private ValueInfoLimit<int> _version = new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, 1, 0, 214748364);
    public ValueInfoLimit<int> Version
    {
        get => _version;
        set => _version = value;
    }

    /// <summary>
    /// Carries all three edition flags like Name, but starts as an empty string.
    /// </summary>
    private ValueInfo<string> _description = new(Enums.Edition.NEAT |Enums.Edition.EXT |Enums.Edition.OPEN, "");

    public ValueInfo<string> Description
    {
        get => _description;
        set => _description = value;
    }

    /// <summary>
    /// GenerateOverhangInsets starts false, while GenerateOverhangInfill below starts true.
    /// </summary>
    private ValueInfo<bool> _generateOverhangInsets = new(Enums.Edition.EXT | Enums.Edition.OPEN, false);

    public ValueInfo<bool> GenerateOverhangInsets
    {
        get => _generateOverhangInsets;
        set => _generateOverhangInsets = value;
    }

    /// <summary>
    /// The overhang inset multiplier uses the 1, 0.1, 10 triple, and OverhangInsetPSpeed below
    /// starts at 30 with bounds 1 and 1000.
    /// </summary>
    private ValueInfoLimit<double> _overhangInsetPFlowMultiplier = new(Enums.Edition.OPEN, 1, 0.1, 10);

    public ValueInfoLimit<double> OverhangInsetPFlowMultiplier
    {
        get => _overhangInsetPFlowMultiplier;
        set => _overhangInsetPFlowMultiplier = value;
    }

    private ValueInfoLimit<int> _overhangInsetPSpeed = new(Enums.Edition.OPEN, 30, 1, 1000);

    public ValueInfoLimit<int> OverhangInsetPSpeed
    {
        get => _overhangInsetPSpeed;
        set => _overhangInsetPSpeed = value;
    }

    /// <summary>
    /// One of the switches that starts true. It carries EXT and OPEN, while the overhang infill
    /// values after it carry OPEN only.
    /// </summary>
    private ValueInfo<bool> _generateOverhangInfill = new(Enums.Edition.EXT | Enums.Edition.OPEN, true);

    public ValueInfo<bool> GenerateOverhangInfill
    {
        get => _generateOverhangInfill;
        set => _generateOverhangInfill = value;
    }

    /// <summary>
    /// An int starting at 0 with symmetric bounds of -100 and 100, so negative shifts are in range.
    /// </summary>
    private ValueInfoLimit<int> _overhangInfillTemperatureShift = new(Enums.Edition.OPEN, 0, -100, 100);

    public ValueInfoLimit<int> OverhangInfillTemperatureShift
    {
        get => _overhangInfillTemperatureShift;
        set => _overhangInfillTemperatureShift = value;
    }

    private ValueInfoLimit<double> _overhangInfillPExtrusionMult = new(Enums.Edition.OPEN, 1, 0.1, 10);

    public ValueInfoLimit<double> OverhangInfillPExtrusionMult
    {
        get => _overhangInfillPExtrusionMult;
        set => _overhangInfillPExtrusionMult = value;
    }

    private ValueInfoLimit<int> _overhangInfillPSpeed = new(Enums.Edition.OPEN, 30, 1, 1000);

    public ValueInfoLimit<int> OverhangInfillPSpeed
    {
        get => _overhangInfillPSpeed;
        set => _overhangInfillPSpeed = value;
    }

    /// <summary>
    /// Starts at 100, its own upper bound, with a lower bound of 0. It starts at its upper bound
    /// and cannot go higher.
    /// </summary>
    private ValueInfoLimit<int> _overhangInfillPFanSpeed = new(Enums.Edition.OPEN, 100, 0, 100);

    public ValueInfoLimit<int> OverhangInfillPFanSpeed
    {
        get => _overhangInfillPFanSpeed;
        set => _overhangInfillPFanSpeed = value;
    }

    /// <summary>
    /// This switch starts false and is stored separately from OverhangInfillPFanSpeed; nothing in
    /// this class ties the two together.
    /// </summary>
    private ValueInfo<bool> _overhangInfillPOverrideFanSpeed = new(Enums.Edition.OPEN, false);

    public ValueInfo<bool> OverhangInfillPOverrideFanSpeed
    {
        get => _overhangInfillPOverrideFanSpeed;
        set => _overhangInfillPOverrideFanSpeed = value;
    }

    /// <summary>
    /// The InsetXP group mirrors Inset0: a multiplier of 1, a width coefficient of 1.2 (not 1.05),
    /// a count and a speed.
    /// </summary>
    private ValueInfoLimit<double> _insetXPExtrusionMultP = new(Enums.Edition.OPEN, 1, 0.1, 10);

    public ValueInfoLimit<double> InsetXPExtrusionMultP
    {
        get => _insetXPExtrusionMultP;
        set => _insetXPExtrusionMultP = value;
    }

    private ValueInfoLimit<double> _insetXPEWCoeff = new(Enums.Edition.OPEN, 1.2, 0.1, 10);

    public ValueInfoLimit<double> InsetXPEWCoeff
    {
        get => _insetXPEWCoeff;
        set => _insetXPEWCoeff = value;
    }

    /// <summary>
    /// An int starting at 1 with bounds 0 and 10000. Unlike Inset0Count, it also carries NEAT.
    /// </summary>
    private ValueInfoLimit<int> _insetXPCount = new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, 1, 0, 10000);

    public ValueInfoLimit<int> InsetXPCount
    {
        get => _insetXPCount;
        set => _insetXPCount = value;
    }

    /// <summary>
    /// An int starting at 50, with bounds 1 and 10000.
    /// </summary>
    private ValueInfoLimit<int> _insetXPSpeed = new(Enums.Edition.OPEN, 50, 1, 10000);
    public ValueInfoLimit<int> InsetXPSpeed
    {
        get => _insetXPSpeed;
        set => _insetXPSpeed = value;
    }

    /// <summary>
    /// This switch starts false and carries OPEN only.
    /// </summary>
    private ValueInfo<bool> _fiberDoZHopAfterCut = new(Enums.Edition.OPEN, false);

    public ValueInfo<bool> FiberDoZHopAfterCut
    {
        get => _fiberDoZHopAfterCut;
        set => _fiberDoZHopAfterCut = value;
    }

    /// <summary>
    /// The value is written as Enums.FiberPrintOrder.FiberFirst because inside this class a bare
    /// FiberPrintOrder in an expression binds to the property of that name.
    /// </summary>
    private ValueInfo<FiberPrintOrder> _fiberPrintOrder = new(Enums.Edition.OPEN, Enums.FiberPrintOrder.FiberFirst);

    public ValueInfo<FiberPrintOrder> FiberPrintOrder
    {
        get => _fiberPrintOrder;
        set => _fiberPrintOrder = value;
    }

    /// <summary>
    /// Nine int speeds follow, in three groups (Start, Normal and Finish), each with Max, Min and
    /// MinLimit. All nine have bounds 1 and 1000. They start at 8, 3 and 2 for Start, 10, 5 and 2
    /// for Normal, and 8, 1 and 2 for Finish.
    /// </summary>
    private ValueInfoLimit<int> _fiberStartMaxSpeed = new(Enums.Edition.OPEN, 8, 1, 1000);

    public ValueInfoLimit<int> FiberStartMaxSpeed
    {
        get => _fiberStartMaxSpeed;
        set => _fiberStartMaxSpeed = value;
    }

    private ValueInfoLimit<int> _fiberStartMinSpeed = new(Enums.Edition.OPEN, 3, 1, 1000);

    public ValueInfoLimit<int> FiberStartMinSpeed
    {
        get => _fiberStartMinSpeed;
        set => _fiberStartMinSpeed = value;
    }

    private ValueInfoLimit<int> _fiberStartMinLimitSpeed = new(Enums.Edition.OPEN, 2, 1, 1000);

    public ValueInfoLimit<int> FiberStartMinLimitSpeed
    {
        get => _fiberStartMinLimitSpeed;
        set => _fiberStartMinLimitSpeed = value;
    }

    /// <summary>
    /// The Normal group starts at 10, 5 and 2. This class does not check any order between a
    /// group's Max, Min and MinLimit.
    /// </summary>
    private ValueInfoLimit<int> _fiberNormalMaxSpeed = new(Enums.Edition.OPEN, 10, 1, 1000);

    public ValueInfoLimit<int> FiberNormalMaxSpeed
    {
        get => _fiberNormalMaxSpeed;
        set => _fiberNormalMaxSpeed = value;
    }

    private ValueInfoLimit<int> _fiberNormalMinSpeed = new(Enums.Edition.OPEN, 5, 1, 1000);

    public ValueInfoLimit<int> FiberNormalMinSpeed
    {
        get => _fiberNormalMinSpeed;
        set => _fiberNormalMinSpeed = value;
    }

    private ValueInfoLimit<int> _fiberNormalMinLimitSpeed = new(Enums.Edition.OPEN, 2, 1, 1000);

    public ValueInfoLimit<int> FiberNormalMinLimitSpeed
    {
        get => _fiberNormalMinLimitSpeed;
        set => _fiberNormalMinLimitSpeed = value;
    }

    /// <summary>
    /// The Finish group starts at 8, 1 and 2.
    /// </summary>
    private ValueInfoLimit<int> _fiberFinishMaxSpeed = new(Enums.Edition.OPEN, 8, 1, 1000);

    public ValueInfoLimit<int> FiberFinishMaxSpeed
    {
        get => _fiberFinishMaxSpeed;
        set => _fiberFinishMaxSpeed = value;
    }

    private ValueInfoLimit<int> _fiberFinishMinSpeed = new(Enums.Edition.OPEN, 1, 1, 1000);

    public ValueInfoLimit<int> FiberFinishMinSpeed
    {
        get => _fiberFinishMinSpeed;
        set => _fiberFinishMinSpeed = value;
    }

    private ValueInfoLimit<int> _fiberFinishMinLimitSpeed = new(Enums.Edition.OPEN, 2, 1, 1000);

    public ValueInfoLimit<int> FiberFinishMinLimitSpeed
    {
        get => _fiberFinishMinLimitSpeed;
        set => _fiberFinishMinLimitSpeed = value;
    }

    /// <summary>
    /// This switch starts false. CorrectionMoveSpeed and CorrectionMoveFiberFeedrate below are
    /// stored whether or not it is set.
    /// </summary>
    private ValueInfo<bool> _overrideCorrectionSegmentSpeed = new(Enums.Edition.OPEN, false);

    public ValueInfo<bool> OverrideCorrectionSegmentSpeed
    {
        get => _overrideCorrectionSegmentSpeed;
        set => _overrideCorrectionSegmentSpeed = value;
    }

    /// <summary>
    /// A double starting at 2 with bounds 0.1 and 1000.
    /// </summary>
    private ValueInfoLimit<double> _correctionMoveSpeed = new(Enums.Edition.OPEN, 2, 0.1, 1000);

    public ValueInfoLimit<double> CorrectionMoveSpeed
    {
        get => _correctionMoveSpeed;
        set => _correctionMoveSpeed = value;
    }

    /// <summary>
    /// A double starting at 0 with bounds 0 and 500.
    /// </summary>
    private ValueInfoLimit<double> _correctionMoveFiberFeedrate = new(Enums.Edition.OPEN, 0, 0, 500);

    public ValueInfoLimit<double> CorrectionMoveFiberFeedrate
    {
        get => _correctionMoveFiberFeedrate;
        set => _correctionMoveFiberFeedrate = value;
    }

    /// <summary>
    /// A double starting at 5 with bounds 0.01 and 100. Only this field, FiberMaxArcSegmentLength
    /// and FiberAfterCutExtrusionMultP use a lower bound as small as 0.01.
    /// </summary>
    private ValueInfoLimit<double> _fiberMinRadius = new(Enums.Edition.OPEN, 5, 0.01, 100);

    public ValueInfoLimit<double> FiberMinRadius
    {
        get => _fiberMinRadius;
        set => _fiberMinRadius = value;
    }

    /// <summary>
    /// A double starting at 4 with the same 0.01 and 100 bounds as FiberMinRadius.
    /// </summary>
    private ValueInfoLimit<double> _fiberMaxArcSegmentLength = new(Enums.Edition.OPEN, 4, 0.01, 100);

    public ValueInfoLimit<double> FiberMaxArcSegmentLength
    {
        get => _fiberMaxArcSegmentLength;
        set => _fiberMaxArcSegmentLength = value;
    }

    /// <summary>
    /// FiberStartLength starts at 5 and FiberSlowLength at 7, both with bounds 0.1 and 1000.
    /// </summary>
    private ValueInfoLimit<double> _fiberStartLength = new(Enums.Edition.OPEN, 5, 0.1, 1000);
    public ValueInfoLimit<double> FiberStartLength
    {
        get => _fiberStartLength;
        set => _fiberStartLength = value;
    }

    private ValueInfoLimit<double> _fiberSlowLength = new(Enums.Edition.OPEN, 7, 0.1, 1000);
    public ValueInfoLimit<double> FiberSlowLength
    {
        get => _fiberSlowLength;
        set => _fiberSlowLength = value;
    }

    /// <summary>
    /// The three tension fields start at 0, 0 and 100. FiberTensionLength has bounds 0 and 20, and
    /// FiberTensionFeedrate has bounds 0 and 100.
    /// </summary>
    private ValueInfoLimit<double> _fiberTensionLength = new(Enums.Edition.OPEN, 0, 0, 20);

    public ValueInfoLimit<double> FiberTensionLength
    {
        get => _fiberTensionLength;
        set => _fiberTensionLength = value;
    }

    private ValueInfoLimit<double> _fiberTensionFeedrate = new(Enums.Edition.OPEN, 0, 0, 100);

    public ValueInfoLimit<double> FiberTensionFeedrate
    {
        get => _fiberTensionFeedrate;
        set => _fiberTensionFeedrate = value;
    }

    /// <summary>
    /// Starts at 100, its own upper bound, with a lower bound of 0.
    /// </summary>
    private ValueInfoLimit<double> _fiberTensionReleaseFraction = new(Enums.Edition.OPEN, 100, 0, 100);

    public ValueInfoLimit<double> FiberTensionReleaseFraction
    {
        get => _fiberTensionReleaseFraction;
        set => _fiberTensionReleaseFraction = value;
    }

    /// <summary>
    /// Starts at 1.1 with bounds 0.01 and 1.5. Its upper bound of 1.5 is the smallest of any
    /// multiplier here, so at most a 0.4 increase from the starting value fits.
    /// </summary>
    private ValueInfoLimit<double> _fiberAfterCutExtrusionMultP = new(Enums.Edition.OPEN, 1.1, 0.01, 1.5);

    public ValueInfoLimit<double> FiberAfterCutExtrusionMultP
    {
        get => _fiberAfterCutExtrusionMultP;
        set => _fiberAfterCutExtrusionMultP = value;
    }

    
    /// <summary>
    /// This switch starts false and carries all three edition flags, as do the fiber infill type
    /// and the pattern settings after it.
    /// </summary>
    private ValueInfo<bool> _generateFiberInfill = new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, false);

    public ValueInfo<bool> GenerateFiberInfill
    {
        get => _generateFiberInfill;
        set => _generateFiberInfill = value;
    }

    /// <summary>
    /// Starts as CELLULAR_ISOGRID. The per-pattern settings below stay stored whichever type is
    /// selected.
    /// </summary>
    private ValueInfo<FiberInfillType> _infillFType = new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, FiberInfillType.CELLULAR_ISOGRID);

    public ValueInfo<FiberInfillType> InfillFType
    {
        get => _infillFType;
        set => _infillFType = value;
    }

    /// <summary>
    /// Each fiber pattern's density is an int starting at 30 with bounds 0 and 80. This applies to
    /// the Rhombic, Anisogrid, Isogrid and Tetragrid versions.
    /// </summary>
    private ValueInfoLimit<int> _infillFRhombicFillDensity = new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, 30, 0, 80);

    public ValueInfoLimit<int> InfillFRhombicFillDensity
    {
        get => _infillFRhombicFillDensity;
        set => _infillFRhombicFillDensity = value;
    }

    /// <summary>
    /// An int starting at 0 with bounds 0 and 100.
    /// </summary>
    private ValueInfoLimit<int> _infillFRhombicFirstRibAngle = new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, 0, 0, 100);

    public ValueInfoLimit<int> InfillFRhombicFirstRibAngle
    {
        get => _infillFRhombicFirstRibAngle;
        set => _infillFRhombicFirstRibAngle = value;
    }

    /// <summary>
    /// An int starting at 90 with bounds 0 and 180.
    /// </summary>
    private ValueInfoLimit<int> _infillFRhombicSecondRibAngle = new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, 90, 0, 180);

    public ValueInfoLimit<int> InfillFRhombicSecondRibAngle
    {
        get => _infillFRhombicSecondRibAngle;
        set => _infillFRhombicSecondRibAngle = value;
    }

    private ValueInfoLimit<int> _infillFAnisogridFillDensity = new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, 30, 0, 80);

    public ValueInfoLimit<int> InfillFAnisogridFillDensity
    {
        get => _infillFAnisogridFillDensity;
        set => _infillFAnisogridFillDensity = value;
    }

    /// <summary>
    /// The Anisogrid, Isogrid and Tetragrid fill angles all start at 0 with bounds 0 and 180.
    /// </summary>
    private ValueInfoLimit<int> _infillFAnisogridFillAngle = new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, 0, 0, 180);

    public ValueInfoLimit<int> InfillFAnisogridFillAngle
    {
        get => _infillFAnisogridFillAngle;
        set => _infillFAnisogridFillAngle = value;
    }

    /// <summary>
    /// Starts at 30 with bounds 5 and 170. InfillFTetragridRibsAngle repeats this triple.
    /// </summary>
    private ValueInfoLimit<int> _infillFAnisogridRibsAngle = new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, 30, 5, 170);

    public ValueInfoLimit<int> InfillFAnisogridRibsAngle
    {
        get => _infillFAnisogridRibsAngle;
        set => _infillFAnisogridRibsAngle = value;
    }

    private ValueInfoLimit<int> _infillFIsogridFillDensity = new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, 30, 0, 80);

    public ValueInfoLimit<int> InfillFIsogridFillDensity
    {
        get => _infillFIsogridFillDensity;
        set => _infillFIsogridFillDensity = value;
    }

    private ValueInfoLimit<int> _infillFIsogridFillAngle = new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, 0, 0, 180);

    public ValueInfoLimit<int> InfillFIsogridFillAngle
    {
        get => _infillFIsogridFillAngle;
        set => _infillFIsogridFillAngle = value;
    }

    private ValueInfoLimit<int> _infillFTetragridFillDensity = new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, 30, 0, 80);

    public ValueInfoLimit<int> InfillFTetragridFillDensity
    {
        get => _infillFTetragridFillDensity;
        set => _infillFTetragridFillDensity = value;
    }

    private ValueInfoLimit<int> _infillFTetragridFillAngle = new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, 0, 0, 180);

    public ValueInfoLimit<int> InfillFTetragridFillAngle
    {
        get => _infillFTetragridFillAngle;
        set => _infillFTetragridFillAngle = value;
    }

    private ValueInfoLimit<int> _infillFTetragridRibsAngle = new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, 30, 5, 170);

    public ValueInfoLimit<int> InfillFTetragridRibsAngle
    {
        get => _infillFTetragridRibsAngle;
        set => _infillFTetragridRibsAngle = value;
    }

    /// <summary>
    /// Starts at 60 with bounds 10 and 89, the narrowest angle range in the class.
    /// </summary>
    private ValueInfoLimit<int> _infillFTetragridSideAngle = new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, 60, 10, 89);
    
    public ValueInfoLimit<int> InfillFTetragridSideAngle
    {
        get => _infillFTetragridSideAngle;
        set => _infillFTetragridSideAngle = value;
    }

    /// <summary>
    /// A single comma-separated string of twelve numbers: six positive values followed by the same
    /// six negated. It is a ValueInfo, not a ValueInfoLimit, so this class applies no bounds to it
    /// and does not parse it.
    /// </summary>
    private ValueInfo<string> _infillFSolidAngleList =
        new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, "30,45,75,105,135,150,-30,-45,-75,-105,-135,-150");

    public ValueInfo<string> InfillFSolidAngleList
    {
        get => _infillFSolidAngleList;
        set => _infillFSolidAngleList = value;
    }
    
    /// <summary>
    /// Starts as NEAR_APEX and carries EXT and OPEN only, while the other Anisogrid fields also
    /// carry NEAT.
    /// </summary>
    private ValueInfo<AnisogridRibPlacement> _infillFAnisogridRibPlacement =
        new(Enums.Edition.EXT | Enums.Edition.OPEN, AnisogridRibPlacement.NEAR_APEX);
    
    public ValueInfo<AnisogridRibPlacement> InfillFAnisogridRibPlacement
    {
        get => _infillFAnisogridRibPlacement;
        set => _infillFAnisogridRibPlacement = value;
    }

    /// <summary>
    /// Starts false with all three edition flags. MustGenerateFiberPerimeters near the end is a
    /// separate OPEN-only switch that also starts false.
    /// </summary>
    private ValueInfo<bool> _generateFiberPerimeters =
        new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, false);

    public ValueInfo<bool> GenerateFiberPerimeters
    {
        get => _generateFiberPerimeters;
        set => _generateFiberPerimeters = value;
    }
    
    /// <summary>
    /// InsetFOuterCount and InsetFInnerCount both start at 2 with bounds 0 and 10000, and both
    /// include NEAT.
    /// </summary>
    private ValueInfoLimit<int> _insetFOuterCount =
        new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, 2,  0, 10000);

    public ValueInfoLimit<int> InsetFOuterCount
    {
        get => _insetFOuterCount;
        set => _insetFOuterCount = value;
    }

    private ValueInfoLimit<int> _insetFInnerCount = 
        new(Enums.Edition.NEAT | Enums.Edition.EXT | Enums.Edition.OPEN, 2, 0, 10000);

    public ValueInfoLimit<int> InsetFInnerCount
    {
        get => _insetFInnerCount;
        set => _insetFInnerCount = value;
    }
    
    /// <summary>
    /// The two WithFiber inset counts start at 1 with bounds 0 and 10000, and carry EXT and OPEN.
    /// </summary>
    private ValueInfoLimit<int> _insetXPOuterWithFiberCount = 
        new(Enums.Edition.EXT | Enums.Edition.OPEN, 1, 0, 10000);

    public ValueInfoLimit<int> InsetXPOuterWithFiberCount
    {
        get => _insetXPOuterWithFiberCount;
        set => _insetXPOuterWithFiberCount = value;
    }

    private ValueInfoLimit<int> _insetXPInnerWithFiberCount =
        new(Enums.Edition.EXT | Enums.Edition.OPEN, 1, 0, 10000);

    public ValueInfoLimit<int> InsetXPInnerWithFiberCount
    {
        get => _insetXPInnerWithFiberCount;
        set => _insetXPInnerWithFiberCount = value;
    }

    /// <summary>
    /// The InsetXF group starts with a width of 0.78, a percent of 100 and a speed coefficient of
    /// 1. It has the same triples as the solid fiber infill group further down.
    /// </summary>
    private ValueInfoLimit<double> _insetXFEW = 
        new(Enums.Edition.OPEN, 0.78, 0.1, 100);

    public ValueInfoLimit<double> InsetXFEW
    {
        get => _insetXFEW;
        set => _insetXFEW = value;
    }

    private ValueInfoLimit<double> _insetXFExtrusionFPercent = 
        new(Enums.Edition.OPEN, 100, 1, 200);

    public ValueInfoLimit<double> InsetXFExtrusionFPercent
    {
        get => _insetXFExtrusionFPercent;
        set => _insetXFExtrusionFPercent = value;
    }

    private ValueInfoLimit<double> _insetXFSpeedCoeff = 
        new(Enums.Edition.OPEN, 1, 0.1, 10);

    public ValueInfoLimit<double> InsetXFSpeedCoeff
    {
        get => _insetXFSpeedCoeff;
        set => _insetXFSpeedCoeff = value;
    }
    
    /// <summary>
    /// A double starting at 45 with bounds 0.1 and 100000.
    /// </summary>
    private ValueInfoLimit<double> _minimumPerimeterLength = new(Enums.Edition.OPEN, 45, 0.1, 100000);

    public ValueInfoLimit<double> MinimumPerimeterLength
    {
        get => _minimumPerimeterLength;
        set => _minimumPerimeterLength = value;
    }

    /// <summary>
    /// The skirt switch starts false. SkirtDistance starts at 6 and SkirtLoops at 2, and both have
    /// bounds 0 and 1000.
    /// </summary>
    private ValueInfo<bool> _generateSkirt = new(Enums.Edition.EXT | Enums.Edition.OPEN, false);

    public ValueInfo<bool> GenerateSkirt
    {
        get => _generateSkirt;
        set => _generateSkirt = value;
    }

    private ValueInfoLimit<double> _skirtExtrusionMultP =
        new(Enums.Edition.OPEN, 1, 0.1, 10);

    public ValueInfoLimit<double> SkirtExtrusionMultP
    {
        get => _skirtExtrusionMultP;
        set => _skirtExtrusionMultP = value;
    }

    private ValueInfoLimit<double> _skirtDistance = 
        new(Enums.Edition.EXT | Enums.Edition.OPEN, 6, 0, 1000);
    public ValueInfoLimit<double> SkirtDistance
    {
        get => _skirtDistance;
        set => _skirtDistance = value;
    }

    private ValueInfoLimit<int> _skirtLoops = 
        new(Enums.Edition.EXT | Enums.Edition.OPEN, 2, 0, 1000);
    public ValueInfoLimit<int> SkirtLoops
    {
        get => _skirtLoops;
        set => _skirtLoops = value;
    }

    /// <summary>
    /// The solid fiber infill group mirrors the cellular one, except that its extrusion percent
    /// starts at 100 instead of 80.
    /// </summary>
    private ValueInfoLimit<double> _infillFSolidEW = 
        new(Enums.Edition.OPEN, 0.78, 0.1, 100);

    public ValueInfoLimit<double> InfillFSolidEW
    {
        get => _infillFSolidEW;
        set => _infillFSolidEW = value;
    }

    private ValueInfoLimit<double> _infillFSolidExtrusionFPercent = new(Enums.Edition.OPEN, 100, 1, 200);

    public ValueInfoLimit<double> InfillFSolidExtrusionFPercent
    {
        get => _infillFSolidExtrusionFPercent;
        set => _infillFSolidExtrusionFPercent = value;
    }

    private ValueInfoLimit<double> _infillFSolidSpeedCoeff = 
        new(Enums.Edition.OPEN, 1, 0.1, 10);
    
    public ValueInfoLimit<double> InfillFSolidSpeedCoeff
    {
        get => _infillFSolidSpeedCoeff;
        set => _infillFSolidSpeedCoeff = value;
    }
    
    private ValueInfoLimit<double> _infillFSolidMinSegmentLength = 
        new(Enums.Edition.OPEN, 10, 0.1, 100000);

    public ValueInfoLimit<double> InfillFSolidMinSegmentLength
    {
        get => _infillFSolidMinSegmentLength;
        set => _infillFSolidMinSegmentLength = value;
    }

    private ValueInfoLimit<double> _infillFSolidExtendIntoPerimeters = 
        new(Enums.Edition.OPEN, 0, -4, 4);

    public ValueInfoLimit<double> InfillFSolidExtendIntoPerimeters
    {
        get => _infillFSolidExtendIntoPerimeters;
        set => _infillFSolidExtendIntoPerimeters = value;
    }

    /// <summary>
    /// Plastic solid infill uses a multiplier of 1 and a width coefficient of 1.2, the same values
    /// as its cellular counterpart.
    /// </summary>
    private ValueInfoLimit<double> _infillPSolidExtrusionMultP = 
        new(Enums.Edition.OPEN, 1, 0.1, 10);

    public ValueInfoLimit<double> InfillPSolidExtrusionMultP
    {
        get => _infillPSolidExtrusionMultP;
        set => _infillPSolidExtrusionMultP = value;
    }

    private ValueInfoLimit<double> _infillPSolidEWCoeff = 
        new(Enums.Edition.OPEN, 1.2, 0.1, 10);

    public ValueInfoLimit<double> InfillPSolidEWCoeff
    {
        get => _infillPSolidEWCoeff;
        set => _infillPSolidEWCoeff = value;
    }

    /// <summary>
    /// An int starting at 3 with bounds 0 and 10000, carrying EXT and OPEN.
    /// </summary>
    private ValueInfoLimit<int> _infillPSolidBottomTopLayerCount = 
        new(Enums.Edition.EXT | Enums.Edition.OPEN, 3, 0, 10000);

    public ValueInfoLimit<int> InfillPSolidBottomTopLayerCount
    {
        get => _infillPSolidBottomTopLayerCount;
        set => _infillPSolidBottomTopLayerCount = value;
    }

    /// <summary>
    /// The fill angle starts at 45 and the step at 90, where the cellular pair both start at 0. The
    /// bounds are 0 to 360 and -360 to 360.
    /// </summary>
    private ValueInfoLimit<double> _infillPSolidFillAngle = new(Enums.Edition.EXT | Enums.Edition.OPEN, 45, 0, 360);

    public ValueInfoLimit<double> InfillPSolidFillAngle
    {
        get => _infillPSolidFillAngle;
        set => _infillPSolidFillAngle = value;
    }

    private ValueInfoLimit<double> _infillPSolidFillAngleStep = new(Enums.Edition.EXT | Enums.Edition.OPEN, 90, -360, 360);

    public ValueInfoLimit<double> InfillPSolidFillAngleStep
    {
        get => _infillPSolidFillAngleStep;
        set => _infillPSolidFillAngleStep = value;
    }
    
    /// <summary>
    /// This switch starts false and carries EXT and OPEN.
    /// </summary>
    private ValueInfo<bool> _infillPSolidDoThinLayersOnTop = new(Enums.Edition.EXT | Enums.Edition.OPEN, false);

    public ValueInfo<bool> InfillPSolidDoThinLayersOnTop
    {
        get => _infillPSolidDoThinLayersOnTop;
        set => _infillPSolidDoThinLayersOnTop = value;
    }

    private ValueInfoLimit<int> _infillPSolidSpeed = new(Enums.Edition.OPEN, 50, 1, 1000);

    public ValueInfoLimit<int> InfillPSolidSpeed
    {
        get => _infillPSolidSpeed;
        set => _infillPSolidSpeed = value;
    }

    /// <summary>
    /// The main support switch starts false and carries all three edition flags. Every support
    /// value after it carries either EXT and OPEN or OPEN only.
    /// </summary>
    private ValueInfo<bool> _generateSupport = new(Enums.Edition.NEAT |Enums.Edition.EXT |Enums.Edition.OPEN, false);

    public ValueInfo<bool> GenerateSupport
    {
        get => _generateSupport;
        set => _generateSupport = value;
    }

    private ValueInfoLimit<double> _supportExtrusionMultP =
        new(Enums.Edition.OPEN, 1, 0.1, 10);

    public ValueInfoLimit<double> SupportExtrusionMultP
    {
        get => _supportExtrusionMultP;
        set => _supportExtrusionMultP = value;
    }

    private ValueInfoLimit<double> _supportEWCoeff = 
        new(Enums.Edition.OPEN, 1, 0.1, 10);

    public ValueInfoLimit<double> SupportEWCoeff
    {
        get => _supportEWCoeff;
        set => _supportEWCoeff = value;
    }

    /// <summary>
    /// Starts as TREE and carries OPEN only.
    /// </summary>
    private ValueInfo<SupportInfillType> _supportFillType = 
        new(Enums.Edition.OPEN, SupportInfillType.TREE);

    public ValueInfo<SupportInfillType> SupportFillType
    {
        get => _supportFillType;
        set => _supportFillType = value;
    }

    /// <summary>
    /// An int starting at 15 with bounds 1 and 100.
    /// </summary>
    private ValueInfoLimit<int> _supportFillDensity = 
        new(Enums.Edition.EXT | Enums.Edition.OPEN, 15, 1, 100);
    
    public ValueInfoLimit<int> SupportFillDensity
    {
        get => _supportFillDensity;
        set => _supportFillDensity = value;
    }

    /// <summary>
    /// An int starting at 90 with bounds 0 and 360. The plastic infill angles use double, so this
    /// one accepts only whole numbers.
    /// </summary>
    private ValueInfoLimit<int> _supportFillAngle = new(Enums.Edition.EXT | Enums.Edition.OPEN, 90, 0, 360);
    public ValueInfoLimit<int> SupportFillAngle
    {
        get => _supportFillAngle;
        set => _supportFillAngle = value;
    }

    /// <summary>
    /// Starts at 0, its own lower bound, with an upper bound of 10000.
    /// </summary>
    private ValueInfoLimit<int> _supportShellLoopsCount = 
        new(Enums.Edition.EXT | Enums.Edition.OPEN, 0, 0, 10000);

    public ValueInfoLimit<int> SupportShellLoopsCount
    {
        get => _supportShellLoopsCount;
        set => _supportShellLoopsCount = value;
    }

    private ValueInfoLimit<int> _supportSpeed = new(Enums.Edition.OPEN, 40, 1, 200);

    public ValueInfoLimit<int> SupportSpeed
    {
        get => _supportSpeed;
        set => _supportSpeed = value;
    }
    
    /// <summary>
    /// SupportDoAirgaps starts true. The top and bottom air gaps below are ints starting at 2 with
    /// bounds 0 and 1000.
    /// </summary>
    private ValueInfo<bool> _supportDoAirgaps = new(Enums.Edition.EXT | Enums.Edition.OPEN, true);

    public ValueInfo<bool> SupportDoAirgaps
    {
        get => _supportDoAirgaps;
        set => _supportDoAirgaps = value;
    }
    
    private ValueInfoLimit<int> _supportAirGapTop = new(Enums.Edition.EXT | Enums.Edition.OPEN, 2, 0, 1000);

    public ValueInfoLimit<int> SupportAirGapTop
    {
        get => _supportAirGapTop;
        set => _supportAirGapTop = value;
    }
    
    private ValueInfoLimit<int> _supportAirGapBottom = new(Enums.Edition.EXT | Enums.Edition.OPEN, 2, 0, 1000);

    public ValueInfoLimit<int> SupportAirGapBottom
    {
        get => _supportAirGapBottom;
        set => _supportAirGapBottom = value;
    }
    
    /// <summary>
    /// A double starting at 0.7 with bounds 0 and 1000.
    /// </summary>
    private ValueInfoLimit<double> _supportXYDistance = new(Enums.Edition.EXT | Enums.Edition.OPEN, 0.7, 0, 1000);

    public ValueInfoLimit<double> SupportXYDistance
    {
        get => _supportXYDistance;
        set => _supportXYDistance = value;
    }
    
    /// <summary>
    /// Starts at 0 with bounds 0 and 1000. Unlike the contour and hole expansions, it has no
    /// negative range.
    /// </summary>
    private ValueInfoLimit<double> _supportExpansion = new(Enums.Edition.EXT | Enums.Edition.OPEN, 0, 0, 1000);

    public ValueInfoLimit<double> SupportExpansion
    {
        get => _supportExpansion;
        set => _supportExpansion = value;
    }
    
    /// <summary>
    /// A double starting at 0.5 with bounds 0 and 1000.
    /// </summary>
    private ValueInfoLimit<double> _selfSupportDistanceCoeff = 
        new(Enums.Edition.EXT | Enums.Edition.OPEN, 0.5, 0, 1000);

    public ValueInfoLimit<double> SelfSupportDistanceCoeff
    {
        get => _selfSupportDistanceCoeff;
        set => _selfSupportDistanceCoeff = value;
    }
    
    /// <summary>
    /// One of the support switches that starts true, alongside SupportDoAirgaps.
    /// </summary>
    private ValueInfo<bool> _generateInternalSupport = new(Enums.Edition.EXT | Enums.Edition.OPEN, true);

    public ValueInfo<bool> GenerateInternalSupport
    {
        get => _generateInternalSupport;
        set => _generateInternalSupport = value;
    }

    /// <summary>
    /// The wipe tower switch starts false and carries OPEN only, as do all the wipe tower values
    /// after it.
    /// </summary>
    private ValueInfo<bool> _generateWipeTower = new(Enums.Edition.OPEN, false);

    public ValueInfo<bool> GenerateWipeTower
    {
        get => _generateWipeTower;
        set => _generateWipeTower = value;
    }

    /// <summary>
    /// WipeTowerPosX starts at 20 and WipeTowerPosY at 30, both with bounds 0 and 1000000.
    /// </summary>
    private ValueInfoLimit<double> _wipeTowerPosX = 
        new(Enums.Edition.OPEN, 20, 0, 1000000);

    public ValueInfoLimit<double> WipeTowerPosX
    {
        get => _wipeTowerPosX;
        set => _wipeTowerPosX = value;
    }

    private ValueInfoLimit<double> _wipeTowerPosY = 
        new(Enums.Edition.OPEN, 30, 0, 1000000);

    public ValueInfoLimit<double> WipeTowerPosY
    {
        get => _wipeTowerPosY;
        set => _wipeTowerPosY = value;
    }

    /// <summary>
    /// WipeTowerWidth and WipeTowerLength start at 10, with a lower bound of 1 rather than 0.
    /// </summary>
    private ValueInfoLimit<double> _wipeTowerWidth = 
        new(Enums.Edition.OPEN, 10, 1, 1000000);

    public ValueInfoLimit<double> WipeTowerWidth
    {
        get => _wipeTowerWidth;
        set => _wipeTowerWidth = value;
    }

    private ValueInfoLimit<double> _wipeTowerLength = 
        new(Enums.Edition.OPEN, 10, 1, 1000000);

    public ValueInfoLimit<double> WipeTowerLength
    {
        get => _wipeTowerLength;
        set => _wipeTowerLength = value;
    }

    /// <summary>
    /// An int starting at 4 with bounds 1 and 100.
    /// </summary>
    private ValueInfoLimit<int> _wipeTowerLoopsCount = 
        new(Enums.Edition.OPEN, 4, 1, 100);

    public ValueInfoLimit<int> WipeTowerLoopsCount
    {
        get => _wipeTowerLoopsCount;
        set => _wipeTowerLoopsCount = value;
    }

    /// <summary>
    /// An int starting at 24 with bounds 5 and 100, so the lower bound is 5 rather than 1.
    /// </summary>
    private ValueInfoLimit<int> _wipeTowerBrimLoopsCount = new(Enums.Edition.OPEN, 24, 5, 100);

    public ValueInfoLimit<int> WipeTowerBrimLoopsCount
    {
        get => _wipeTowerBrimLoopsCount;
        set => _wipeTowerBrimLoopsCount = value;
    }

    /// <summary>
    /// EnableArcFitting and IsSpiralVase both start false and carry OPEN only.
    /// </summary>
    private ValueInfo<bool> _enableArcFitting = new(Enums.Edition.OPEN, false);

    public ValueInfo<bool> EnableArcFitting
    {
        get => _enableArcFitting;
        set => _enableArcFitting = value;
    }

    private ValueInfo<bool> _isSpiralVase = new(Enums.Edition.OPEN, false);

    public ValueInfo<bool> IsSpiralVase
    {
        get => _isSpiralVase;
        set => _isSpiralVase = value;
    }

    /// <summary>
    /// An int with bounds 0 and 1, so only the two values 0 and 1 fit. It starts at 0.
    /// </summary>
    private ValueInfoLimit<int> _insetXFCalcOrder = new(Enums.Edition.EXT | Enums.Edition.OPEN, 0, 0, 1);

    public ValueInfoLimit<int> InsetXFCalcOrder
    {
        get => _insetXFCalcOrder;
        set => _insetXFCalcOrder = value;
    }

    /// <summary>
    /// This switch is stored apart from GenerateFiberPerimeters and starts false. Nothing in this
    /// class keeps the two in step.
    /// </summary>
    private ValueInfo<bool> _mustGenerateFiberPerimeters = new(Enums.Edition.OPEN, false);

    public ValueInfo<bool> MustGenerateFiberPerimeters
    {
        get => _mustGenerateFiberPerimeters;
        set => _mustGenerateFiberPerimeters = value;
    }
}
