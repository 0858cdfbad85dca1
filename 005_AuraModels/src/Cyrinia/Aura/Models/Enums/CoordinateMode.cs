namespace Cyrinia.Aura.Models.Enums
{
    public enum CoordinateMode
    {
        ABSOLUTE,
        RELATIVE,
        Absolute = ABSOLUTE,
        Relative = RELATIVE,
        absolute = ABSOLUTE,
        relative = RELATIVE
    }
}
