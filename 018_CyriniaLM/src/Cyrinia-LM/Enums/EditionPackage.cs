/*
 * Bit flags for licensed packages; values combine, and PROSUMER aliases OPEN.
 */
using System;

namespace Cyrinia.LM.Enums
{
    [Flags]
    public enum EditionPackage
    {
        NONE = 0,
        NEAT = 1,
        EXT = 2,
        OPEN = 4,
        PROSUMER = OPEN,
    }
}
