/*
 * Fiber infill patterns: SOLID, or one of four cellular grids, valued 0 to 4 in order.
 */
namespace Cyrinia.Aura.Models.Enums
{
    public enum FiberInfillType
    {
        SOLID,
        CELLULAR_RHOMBIC,
        CELLULAR_ISOGRID,
        CELLULAR_ANISOGRID,
        CELLULAR_TETRAGRID
    }
}
