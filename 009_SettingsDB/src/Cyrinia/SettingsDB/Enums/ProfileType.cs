/*
 * Each profile kind has its own bit, from PROFILE at 1 up to FULL_MASK at 32.
 */
namespace Cyrinia.SettingsDB.Enums;
public enum ProfileType
{
    PROFILE         = 1 << 0,

    LAYUP_RULE          = 1 << 1,
    SUPPORT_BLOCKER     = 1 << 2,
    SUPPORT_ENFORCER    = 1 << 3,
    INTERNAL_MASK       = 1 << 4,
    FULL_MASK           = 1 << 5
}
