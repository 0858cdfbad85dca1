/*
 * Combinable results of a project license check. DISABLED_MASKS is 4 here but 32 in
 * LicenseErrorCode, so the two enums don't cast directly.
 */
namespace Cyrinia.SettingsDB.Enums;

[Flags]
public enum ProjectLicenseCheckResultFlags
{
    OK = 0,

    RESET_TO_BASE = 1 << 0,

    INVALID_LICENSE = 1 << 1,

    DISABLED_MASKS = 1 << 2
}
