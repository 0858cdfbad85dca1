namespace Cyrinia.SettingsDB.Enums;

[Flags]
public enum MaskType
{
    SUPPORT_BLOCKER     = 1 << 0,
    SUPPORT_ENFORCER    = 1 << 1,
    INTERNAL_MASK       = 1 << 2,
    FULL_MASK           = 1 << 3
}
