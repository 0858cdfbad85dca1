/*
 * Three answer modes for a repeated question; ASK, with value 0, is the default.
 */
namespace Cyrinia.SettingsDB.Enums;

public enum RepeatQuestion
{    
    ASK,
    ALWAYS_CONFIM,
    ALWAYS_REJECT
}
