namespace Cyrinia.Aura.Models.Enums
{
    public enum SlotType
    {
        Plastic,
        Composite,
        Any
    }
}
