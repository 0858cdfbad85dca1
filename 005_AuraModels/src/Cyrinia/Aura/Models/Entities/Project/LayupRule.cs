/*
 * Holds one layup rule for a part: a layer index, a height band given as start and end in
 * millimetres, and a priority, together with perimeter, fiber infill and cellular infill settings.
 * Every property is get-only and is set once by a constructor. Newtonsoft.Json rebuilds stored
 * rules through the full constructor. Create builds a new rule with a fresh Id and fills every
 * setting except placement from the default values of a new LayupRuleLimits.
 */
using Newtonsoft.Json;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.Aura.Models.Limits;

namespace Cyrinia.Aura.Models.Entities.Project;

public class LayupRule
{
    /// <summary>
    /// Create gives this a new Guid; a deserialized rule keeps the id it was stored with.
    /// </summary>
    public Guid Id { get; }
    public Guid PartId { get; }
    public int LayerIndex { get; }
    /// <summary>
    /// Neither constructor checks the height band, so a start above the end is stored unchanged.
    /// </summary>
    public double StartHeightMM { get; }
    public double EndHeightMM { get; }
    /// <summary>
    /// Priority is only stored here; nothing in this class compares or orders rules by it.
    /// </summary>
    public int Priority { get; }

    /// <summary>
    /// Perimeter counts are stored exactly as passed, with no range check; LayupRuleLimits is
    /// consulted only for defaults in Create.
    /// </summary>
    public int Inset0Count { get; }
    public int InsetXPCount { get; }
    public bool GenerateFiberPerimeters { get; }
    public int InsetFOuterCount { get; }
    public int InsetFInnerCount { get; }
    public int InsetXPOuterWithFiberCount { get; }
    public int InsetXPInnerWithFiberCount { get; }

    public bool GenerateFiberInfill { get; }
    /// <summary>
    /// Every fiber pattern group below is stored whatever InfillFType holds, so values for patterns
    /// that are not selected still round-trip through JSON.
    /// </summary>
    public FiberInfillType InfillFType { get; }
    public int InfillFRhombicFillDensity { get; }
    public int InfillFRhombicFirstRibAngle { get; }
    public int InfillFRhombicSecondRibAngle { get; }
    public int InfillFAnisogridFillDensity { get; }
    public int InfillFAnisogridFillAngle { get; }
    public int InfillFAnisogridRibsAngle { get; }
    public int InfillFIsogridFillDensity { get; }
    public int InfillFIsogridFillAngle { get; }
    public int InfillFTetragridFillDensity { get; }
    public int InfillFTetragridFillAngle { get; }
    public int InfillFTetragridRibsAngle { get; }
    public int InfillFTetragridSideAngle { get; }
    /// <summary>
    /// The solid angle list is kept as an unparsed string, and a null value is stored as null.
    /// </summary>
    public string InfillFSolidAngleList { get; }

    /// <summary>
    /// The cellular angles are doubles, unlike the integer fiber angles above.
    /// </summary>
    public int InfillPCellularFillDensity { get; }
    public InfillType InfillPCellularFillType { get; }
    public double InfillPCellularFillAngle { get; }
    public double InfillPCellularFillAngleStep { get; }

    /// <summary>
    /// Sets only the placement fields, so every perimeter and infill property keeps its type
    /// default: 0, false, null, or the enum member with value zero.
    /// </summary>
    private LayupRule(Guid id, Guid partId, int layerIndex, double startHeightMM, double endHeightMM, int priority)
    {
        Id = id;
        PartId = partId;
        LayerIndex = layerIndex;
        StartHeightMM = startHeightMM;
        EndHeightMM = endHeightMM;
        Priority = priority;
    }

    /// <summary>
    /// Newtonsoft.Json must use this constructor because the properties have no setters. It matches
    /// parameters to JSON properties by name, ignoring case, so a renamed parameter leaves its
    /// property at its default. A new property also needs a parameter here.
    /// </summary>
    [JsonConstructor]
    public LayupRule(Guid id, Guid partId, int layerIndex, double startHeightMM, double endHeightMM, int priority,
        int inset0Count, int insetXPCount, bool generateFiberPerimeters, int insetFOuterCount, int insetFInnerCount,
        int insetXPOuterWithFiberCount, int insetXPInnerWithFiberCount, bool generateFiberInfill, FiberInfillType infillFType,
        int infillFRhombicFillDensity, int infillFRhombicFirstRibAngle, int infillFRhombicSecondRibAngle, int infillFAnisogridFillDensity,
        int infillFAnisogridFillAngle, int infillFAnisogridRibsAngle, int infillFIsogridFillDensity, int infillFIsogridFillAngle,
        int infillFTetragridFillDensity, int infillFTetragridFillAngle, int infillFTetragridRibsAngle, int infillFTetragridSideAngle,
        string infillFSolidAngleList, int infillPCellularFillDensity, InfillType infillPCellularFillType, double infillPCellularFillAngle, double infillPCellularFillAngleStep)
    {

        // Values are assigned without validation, so deserialized data is kept exactly as read.
        Id = id;
        PartId = partId;
        LayerIndex = layerIndex;
        StartHeightMM = startHeightMM;
        EndHeightMM = endHeightMM;
        Priority = priority;

        Inset0Count = inset0Count;
        InsetXPCount = insetXPCount;
        GenerateFiberPerimeters = generateFiberPerimeters;
        InsetFOuterCount = insetFOuterCount;
        InsetFInnerCount = insetFInnerCount;
        InsetXPOuterWithFiberCount = insetXPOuterWithFiberCount;
        InsetXPInnerWithFiberCount = insetXPInnerWithFiberCount;

        GenerateFiberInfill = generateFiberInfill;
        InfillFType = infillFType;
        InfillFRhombicFillDensity = infillFRhombicFillDensity;
        InfillFRhombicFirstRibAngle = infillFRhombicFirstRibAngle;
        InfillFRhombicSecondRibAngle = infillFRhombicSecondRibAngle;
        InfillFAnisogridFillDensity = infillFAnisogridFillDensity;
        InfillFAnisogridFillAngle = infillFAnisogridFillAngle;
        InfillFAnisogridRibsAngle = infillFAnisogridRibsAngle;
        InfillFIsogridFillDensity = infillFIsogridFillDensity;
        InfillFIsogridFillAngle = infillFIsogridFillAngle;
        InfillFTetragridFillDensity = infillFTetragridFillDensity;
        InfillFTetragridFillAngle = infillFTetragridFillAngle;
        InfillFTetragridRibsAngle = infillFTetragridRibsAngle;
        InfillFTetragridSideAngle = infillFTetragridSideAngle;
        InfillFSolidAngleList = infillFSolidAngleList;

        InfillPCellularFillDensity = infillPCellularFillDensity;
        InfillPCellularFillType = infillPCellularFillType;
        InfillPCellularFillAngle = infillPCellularFillAngle;
        InfillPCellularFillAngleStep = infillPCellularFillAngleStep;
    }

    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public static LayupRule Create(Guid partId, int layerIndex, double startHeightMM, double endHeightMM,
        int priority)
    {
        // A new limits object is made on each call, and only the DefaultValue of each entry is
        // read here.
        var limits = new LayupRuleLimits();

        // Arguments are positional and most are int, so two swapped defaults would still compile;
        // the order must follow the public constructor's parameter list.
        return new LayupRule(
            Guid.NewGuid(), partId, layerIndex, startHeightMM, endHeightMM, priority,
            limits.Inset0Count.DefaultValue,
            limits.InsetXPCount.DefaultValue,
            limits.GenerateFiberPerimeters.DefaultValue,
            limits.InsetFOuterCount.DefaultValue,
            limits.InsetFInnerCount.DefaultValue,
            limits.InsetXPOuterWithFiberCount.DefaultValue,
            limits.InsetXPInnerWithFiberCount.DefaultValue,
            limits.GenerateFiberInfill.DefaultValue,
            limits.InfillFType.DefaultValue,
            limits.InfillFRhombicFillDensity.DefaultValue,
            limits.InfillFRhombicFirstRibAngle.DefaultValue,
            limits.InfillFRhombicSecondRibAngle.DefaultValue,
            limits.InfillFAnisogridFillDensity.DefaultValue,
            limits.InfillFAnisogridFillAngle.DefaultValue,
            limits.InfillFAnisogridRibsAngle.DefaultValue,
            limits.InfillFIsogridFillDensity.DefaultValue,
            limits.InfillFIsogridFillAngle.DefaultValue,
            limits.InfillFTetragridFillDensity.DefaultValue,
            limits.InfillFTetragridFillAngle.DefaultValue,
            limits.InfillFTetragridRibsAngle.DefaultValue,
            limits.InfillFTetragridSideAngle.DefaultValue,
            limits.InfillFSolidAngleList.DefaultValue,
            limits.InfillPCellularFillDensity.DefaultValue,
            limits.InfillPCellularFillType.DefaultValue,
            limits.InfillPCellularFillAngle.DefaultValue,
            limits.InfillPCellularFillAngleStep.DefaultValue);
    }
}
