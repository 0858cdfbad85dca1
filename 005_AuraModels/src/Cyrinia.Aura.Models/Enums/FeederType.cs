namespace Cyrinia.Aura.Models.Enums
{
    public enum FeederType
    {
        PLASTIC,
        FIBER
    }
}
