/*
 * Fiber print order options, each pinned to an explicit value from 0 to 2.
 */
namespace Cyrinia.Aura.Models.Enums
{
    public enum FiberPrintOrder
    {
        FiberFirst = 0,
        FiberLast = 1,
        FiberBeforeInset0 = 2,
    }
}
