/*
 * Slot slicing modes with only two values, plastic (0) and composite (1), which every other member
 * aliases.
 */
namespace Cyrinia.Aura.Models.Enums
{
    public enum SlotSlicingType
    {
        PLASTIC,
        COMPOSITE,
        Plastic = PLASTIC,
        Geopolymer = PLASTIC,
        /// <summary>
        /// Shells and no slicing share one value, so code can't tell them apart.
        /// </summary>
        SHELLS = PLASTIC,
        NoSlicing = PLASTIC,
        MultiMaterial = COMPOSITE,
        MultiExtrusion = COMPOSITE,
        INFILL = COMPOSITE,
        OnlyInfill = COMPOSITE,
        Fiber = COMPOSITE,
        Composite = COMPOSITE,
        // names the engine's DTO result builder (003 Compat) uses
        Smp = PLASTIC,
        Cmp = COMPOSITE
    }
}
