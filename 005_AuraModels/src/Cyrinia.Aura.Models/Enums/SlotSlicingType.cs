namespace Cyrinia.Aura.Models.Enums
{
    public enum SlotSlicingType
    {
        PLASTIC,
        COMPOSITE
    }
}
