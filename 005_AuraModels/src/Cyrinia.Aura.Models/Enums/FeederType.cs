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
        Composite = FIBER
    }
}
