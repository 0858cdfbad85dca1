/*
 * Postprocessor kinds: the mixed-case names alias the first three, while Simplify3D (4) and Reprap
 * (5) add new values.
 */
namespace Cyrinia.Aura.Models.Enums
{
    public enum PostprocessorType
    {
        MARLIN,
        PROM,
        NOVA,
        SK3,
        Marlin = MARLIN,
        Prom = PROM,
        Nova = NOVA,
        Simplify3D = 4,
        Reprap = 5
    }
}
