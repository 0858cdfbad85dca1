using System;

namespace Cyrinia.SettingsDB.Enums
{
    [Flags]
    public enum EntityType
    {
        NONE = 0,
        INSET0 = 1 << 0,
        MICRO_INFILL_P = 1 << 1,
        INSET_XP = 1 << 2,
        INFILL_SOLID_P = 1 << 3,
        INFILL_CELLULAR_P = 1 << 4,
        INSET_XF = 1 << 5,
        INFILL_FIBER = 1 << 6,
        SUPPORT_THIN = 1 << 7,
        SUPPORT_THICK = 1 << 8,
        SUPPORT_INTERFACE = 1 << 9,
        SKIRT = 1 << 10,
        BRIM = 1 << 11,
        WIPE_TOWER = 1 << 12,
        OVERHANG_MICRO_INFILL = 1 << 13,
        OVERHANG_SOLID_INFILL = 1 << 14,
        FIBER_PREPARATION = 1 << 15,

        // names the print layers (008) use
        Inset0Plastic = INSET0,
        MicroInfill = MICRO_INFILL_P,
        MicroInfillPlastic = MICRO_INFILL_P,
        InsetXPlastic = INSET_XP,
        SolidInfill = INFILL_SOLID_P,
        SolidInfillPlastic = INFILL_SOLID_P,
        CellularInfill = INFILL_CELLULAR_P,
        InsetXFibert = INSET_XF,
        InsetFiber = INSET_XF,
        FiberInfill = INFILL_FIBER,
        InfillFiber = INFILL_FIBER,
        SupportThinPlastic = SUPPORT_THIN,
        SupportThickPlastic = SUPPORT_THICK,
        IslandSupport = SUPPORT_THICK,
        SupportInterfacePlastic = SUPPORT_INTERFACE,
        IslandSupportInterface = SUPPORT_INTERFACE,
        Skirt = SKIRT,
        Brim = BRIM,
        OverhangMicroInfill = OVERHANG_MICRO_INFILL,
        OverhangSolidInfill = OVERHANG_SOLID_INFILL,
        ReinforcementFiber = FIBER_PREPARATION,
    }
}
