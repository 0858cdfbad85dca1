/*
 * Three fiber print orderings, each with a second name sharing its value.
 */
namespace Cyrinia.SettingsDB.Enums;

public enum FiberPrintOrder
{    
    FiberFirst,
    FiberLast,
    FiberBeforeInset0,
    // names the GUI (010) uses
    First = FiberFirst,
    Last = FiberLast,
    BeforeInset0 = FiberBeforeInset0
}
