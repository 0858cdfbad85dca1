/*
 * Combinable edition flags, such as NEAT | EXT = 3; Original means no flag is set.
 */
namespace Cyrinia.Aura.Models.Enums
{
    using System;

    [Flags]
    public enum Edition
    {
        NONE = 0,
        NEAT = 1,
        EXT = 2,
        OPEN = 4,
        Original = NONE,
        Develop = OPEN,
    }
}
