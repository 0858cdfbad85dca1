namespace Cyrinia.Aura.Models.Enums
{
    using System;

    [Flags]
    public enum EntityType
    {
        NONE = 0,
        INSET0 = 1,
        MICRO_INFILL_P = 2,
        INSET_XP = 4,
        INFILL_SOLID_P = 8,
        INFILL_CELLULAR_P = 16,
        INSET_XF = 32,
        INFILL_FIBER = 64,
        SUPPORT_THIN = 128,
        SUPPORT_THICK = 256,
        SUPPORT_INTERFACE = 512,
        SKIRT = 1024,
        BRIM = 2048,
        WIPE_TOWER = 4096,
        OVERHANG_MICRO_INFILL = 8192,
        OVERHANG_SOLID_INFILL = 16384,
        FIBER_PREPARATION = 32768,
    }
}
