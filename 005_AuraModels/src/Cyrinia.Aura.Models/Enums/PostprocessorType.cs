namespace Cyrinia.Aura.Models.Enums
{
    public enum PostprocessorType
    {
        MARLIN,
        PROM,
        NOVA,
        SK3,
        Marlin = MARLIN
    }
}
