namespace Cyrinia.Aura.Models.Enums
{
    public enum SlotType
    {
        Plastic,
        Composite,
        Any,
        // names the GUI's code viewer (010) uses: slot 1 prints plastic, slot 2 composite; support has no counterpart
        Slot1 = Plastic,
        Slot2 = Composite,
        Support = 3
    }
}
