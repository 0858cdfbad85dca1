namespace Cyrinia.SettingsDB.Enums;

public enum FiberPrintOrder
{    
    FiberFirst,
    FiberLast,
    FiberBeforeInset0
}
