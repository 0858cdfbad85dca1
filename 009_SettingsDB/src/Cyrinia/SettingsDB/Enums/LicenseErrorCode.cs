/*
 * Bit flags for the outcome of a license check. OK is zero, so several errors can be combined with
 * bitwise OR.
 */
namespace Cyrinia.SettingsDB.Enums;

[Flags]
public enum LicenseErrorCode
{
    OK = 0,
    RESET_TO_BASE = 1 << 0,
    INVALID_LICENSE = 1 << 1,
    INVALID_LICENSE_FOR_OLD_PROJECTS = 1 << 2,
    INVALID_LICENSE_FOR_SAVE_CLEAR_SETTINGS = 1 << 3,

    LICENSE_ERROR      = 1 << 4,

    DISABLED_MASKS     = 1 << 5
}
