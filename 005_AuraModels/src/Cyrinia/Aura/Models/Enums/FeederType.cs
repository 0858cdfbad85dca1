namespace Cyrinia.Aura.Models.Enums
{
    public enum FeederType
    {
        PLASTIC,
        FIBER,
        Plastic = PLASTIC,
        Fiber = FIBER,
        A = PLASTIC,
        B = FIBER,
        Composite = FIBER,
        // names the GUI's code viewer (010) uses: feeder 1 is the plastic feeder; the extruder kinds have no counterpart
        F1 = PLASTIC,
        Pneumatic = 2,
        Volumetric = 3
    }
}
