/*
 * Combinable mask kinds as powers of two; there is no zero member, so default(MaskType) has no
 * name.
 */
namespace Cyrinia.Aura.Models.Enums
{
    using System;

    [Flags]
    public enum MaskType
    {
        SUPPORT_BLOCKER = 1,
        SUPPORT_ENFORCER = 2,
        INTERNAL_MASK = 4,
        FULL_MASK = 8
    }
}
