/*
 * Carries one project part for JSON: its model, layup rules, mask parts and flags enabling the
 * part, its layups and its masks.
 */
using Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland;
using System.Text.Json.Serialization;

namespace Cyrinia.Aura.Models.DTO.Project;
    /// <summary>
    /// Type is written as the enum member's name rather than its number, and may be null.
    /// </summary>
    public record PartDTO(
        Guid Id,
        string Name,
        [property: JsonConverter(typeof(JsonStringEnumConverter))]
        Enums.ModelType? Type,
        string Model,
        List<LayupRuleDTO> LayupRules,
        List<MaskPartDTO> MaskParts,
        bool IsEnabled,
        bool IsLayupsEnabled,
        bool IsMasksEnabled);
