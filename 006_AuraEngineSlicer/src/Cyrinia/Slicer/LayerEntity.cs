/*
 * Flag kinds of layer content, one distinct bit per base member, so several kinds can share one
 * value and be tested with bitwise AND.
 */
using System;

namespace Cyrinia.Slicer
{
    /// <summary>
    /// For example, INSET0 | FIBER gives 5.
    /// </summary>
    [Flags]
    public enum LayerEntity
    {
        NONE = 0,
        INSET0 = 1,
        INSET_XP = 2,
        FIBER = 4,
        INFILL_P = 8,
        SUPPORT_THICK = 16,
        MACRO = 32,

        // names 003 and 015 use for the same flags
        MODEL = INSET0,
        /// <summary>
        /// Aliases equal their base value, so Infill == Model is true.
        /// </summary>
        Model = INSET0,
        Infill = INSET0,
        Ground = INSET0,
        PlasticSIA = INSET0,
        Inset0AndInset1AndExtendInfill = INSET0,
        Plastic = INSET_XP,
        PlasticInset = INSET_XP,
        Fiber = FIBER,
        PlasticFillInfill = FIBER,
        Solid = INFILL_P,
        Outer = INFILL_P,
        CellularInfill = INFILL_P,
        FiberFillInfill = INFILL_P,
        MacroInfillSparse = INFILL_P,
        MainBase = SUPPORT_THICK,
        Macro = MACRO,
        Object = MACRO,
        Slice = MACRO,
        Support = MACRO,
        ManualSupport = MACRO,
    }
}
