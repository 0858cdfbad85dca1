namespace Cyrinia.SettingsDB.Enums;

[Flags]
public enum MaskType
{
    SUPPORT_BLOCKER     = 1 << 0,
    SUPPORT_ENFORCER    = 1 << 1,
    INTERNAL_MASK       = 1 << 2,
    FULL_MASK           = 1 << 3,
    BlockSupport = SUPPORT_BLOCKER,
    EnforceSupport = SUPPORT_ENFORCER,
    InternalChanges = INTERNAL_MASK,
    Full = FULL_MASK,
    // the masks that the slicing engine (003) slices as a model of their own
    Infill = FULL_MASK
}
