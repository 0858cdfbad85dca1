/*
 * Two tree support styles, SLIM as 0 and STRONG as 1, each aliased.
 */
namespace Cyrinia.SettingsDB.Enums;

public enum TreeSupportStyle
{
    SLIM,
    STRONG,
    Slim = SLIM,
    Strong = STRONG
}
