namespace Cyrinia.Aura.Models.Enums
{
    public enum AnisogridRibPlacement
    {
        NEAR_APEX,
        IcospiralA = NEAR_APEX,
        MIDDLE
    }
}
