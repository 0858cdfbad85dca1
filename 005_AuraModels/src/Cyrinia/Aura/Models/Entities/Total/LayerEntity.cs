/*
 * Layer content kinds that can be combined with bitwise OR.
 */
namespace Cyrinia.Aura.Models.Entities.Total
{
    using System;

    [Flags]
    public enum LayerEntity
    {
        /// <summary>
        /// NONE is 0, the empty set; each other member is a distinct power of two, so INSET0 |
        /// FIBER is 5.
        /// </summary>
        NONE = 0,
        INSET0 = 1,
        INSET_XP = 2,
        FIBER = 4,
        INFILL_P = 8,
        SUPPORT_THICK = 16,
        MACRO = 32
    }
}
