/*
 * Holds one mask's settings for a part at a given layer index and priority, as a read-only record
 * for JSON and database storage. Create builds a new mask with a fresh Guid and pulls every
 * setting's starting value from a new MaskRuleLimits. The JSON constructor rebuilds a saved mask
 * from all its settings. Model and Mesh are the only settable members, and both are kept out of
 * JSON, so a caller assigns them after construction. Create fills Model but never Mesh.
 */
using g3;
using Newtonsoft.Json;

using Cyrinia.Aura.Models.Enums;
using Cyrinia.Aura.Models.Limits;

using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;

namespace Cyrinia.Aura.Models.Entities.Project
{
    public class MaskPart
    {
        public Guid Id { get; }
        public Guid PartId { get; }
        public int LayerIndex { get; }
        public int Priority { get; }
        public string Name { get; }
        public string Type { get; }
        /// <summary>
        /// Kept out of JSON, and the public constructor has no parameter for it, so a deserialized
        /// mask has a null Model until a caller sets it; the null! initializer only silences the
        /// nullability warning.
        /// </summary>
        [JsonIgnore]
        public string Model { get; set; } = null!;

        /// <summary>
        /// Neither mapped to the database nor serialized; only the private constructor assigns it,
        /// so after the public constructor or Create it stays null until set, even though the type
        /// is not declared nullable.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public IMesh Mesh { get; set; }

        /// <summary>
        /// From here on the settings are get-only and set just by the JSON constructor, so changing
        /// any one of them means constructing a new MaskPart.
        /// </summary>
        public MaskType MaskType { get; }
        public int InfillSBottomTopLayerCount { get; }
        public int Inset0Count { get; }
        public int InsetXPCount { get; }
        public bool GenerateFiberPerimeters { get; }
        public int InsetFOuterCount { get; }
        public int InsetFInnerCount { get; }
        public int InsetXPOuterWithFiberCount { get; }
        public int InsetXPInnerWithFiberCount { get; }
        public bool GenerateFiberInfill { get; }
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
        /// Kept as one raw string; nothing here parses or checks its contents.
        /// </summary>
        public string InfillFSolidAngleList { get; }
        public int InfillPCellularFillDensity { get; }
        public InfillType InfillPCellularFillType { get; }
        public double InfillPCellularFillAngle { get; }
        public double InfillPCellularFillAngleStep { get; }

        /// <summary>
        /// Sets identity, Model and Mesh only; every mask setting keeps its type default (0, false,
        /// null or the enum's zero value), not the MaskRuleLimits defaults that Create uses.
        /// </summary>
        private MaskPart(Guid id, Guid partId, int layerIndex, int priority, string name, string type, string model, IMesh? mesh = null)
        {
            Id = id;
            PartId = partId;
            LayerIndex = layerIndex;
            Priority = priority;
            Name = name;
            Type = type;
            Model = model;
            Mesh = mesh;
        }

        /// <summary>
        /// Newtonsoft.Json picks this constructor and matches each parameter to a JSON property by
        /// name, so renaming a parameter without its property breaks loading of stored masks.
        /// </summary>
        [JsonConstructor]
        public MaskPart(Guid id, Guid partId, int layerIndex, int priority, string name, string type, MaskType maskType, int infillSBottomTopLayerCount, int inset0Count, int insetXPCount, bool generateFiberPerimeters, int insetFOuterCount, int insetFInnerCount, int insetXPOuterWithFiberCount, int insetXPInnerWithFiberCount, bool generateFiberInfill, FiberInfillType infillFType, int infillFRhombicFillDensity, int infillFRhombicFirstRibAngle, int infillFRhombicSecondRibAngle, int infillFAnisogridFillDensity, int infillFAnisogridFillAngle, int infillFAnisogridRibsAngle, int infillFIsogridFillDensity, int infillFIsogridFillAngle, int infillFTetragridFillDensity, int infillFTetragridFillAngle, int infillFTetragridRibsAngle, int infillFTetragridSideAngle, string infillFSolidAngleList, int infillPCellularFillDensity, InfillType infillPCellularFillType, double infillPCellularFillAngle, double infillPCellularFillAngleStep)
        {
            Id = id;
            PartId = partId;
            LayerIndex = layerIndex;
            Priority = priority;
            Name = name;
            Type = type;
            MaskType = maskType;
            InfillSBottomTopLayerCount = infillSBottomTopLayerCount;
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

        /// <summary>
        /// Makes a new MaskRuleLimits on each call and passes each rule's DefaultValue in the JSON
        /// constructor's parameter order, so reordering either list silently swaps settings of the
        /// same type (most are int). modelName becomes Name and modelType becomes Type.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static MaskPart Create(
            Guid partId,
            int layerIndex,
            int priority,
            string modelName,
            string modelType,
            string model)
        {
            var rule = new MaskRuleLimits();

            return new MaskPart(
                Guid.NewGuid(),
                partId,
                layerIndex,
                priority,
                modelName,
                modelType,
                rule.MaskType.DefaultValue,
                rule.InfillSBottomTopLayerCount.DefaultValue,
                rule.Inset0Count.DefaultValue,
                rule.InsetXPCount.DefaultValue,
                rule.GenerateFiberPerimeters.DefaultValue,
                rule.InsetFOuterCount.DefaultValue,
                rule.InsetFInnerCount.DefaultValue,
                rule.InsetXPOuterWithFiberCount.DefaultValue,
                rule.InsetXPInnerWithFiberCount.DefaultValue,
                rule.GenerateFiberInfill.DefaultValue,
                rule.InfillFType.DefaultValue,
                rule.InfillFRhombicFillDensity.DefaultValue,
                rule.InfillFRhombicFirstRibAngle.DefaultValue,
                rule.InfillFRhombicSecondRibAngle.DefaultValue,
                rule.InfillFAnisogridFillDensity.DefaultValue,
                rule.InfillFAnisogridFillAngle.DefaultValue,
                rule.InfillFAnisogridRibsAngle.DefaultValue,
                rule.InfillFIsogridFillDensity.DefaultValue,
                rule.InfillFIsogridFillAngle.DefaultValue,
                rule.InfillFTetragridFillDensity.DefaultValue,
                rule.InfillFTetragridFillAngle.DefaultValue,
                rule.InfillFTetragridRibsAngle.DefaultValue,
                rule.InfillFTetragridSideAngle.DefaultValue,
                rule.InfillFSolidAngleList.DefaultValue,
                rule.InfillPCellularFillDensity.DefaultValue,
                rule.InfillPCellularFillType.DefaultValue,
                rule.InfillPCellularFillAngle.DefaultValue,
                rule.InfillPCellularFillAngleStep.DefaultValue)
            {
                // Set in the object initializer because the public constructor takes no model;
                // this assignment runs after the constructor body.
                Model = model
            };
        }
    }
}
