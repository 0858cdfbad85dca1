/*
 * Infill pattern choices, valued implicitly from 0 in declaration order.
 */
namespace Cyrinia.Aura.Models.Enums
{
    public enum InfillType
    {
        LINE,
        /// <summary>
        /// Lines is another name for LINE, so both are 0; GRID continues at 1, and CROSSZIGZAG ends
        /// at 14.
        /// </summary>
        Lines = LINE,
        GRID,
        TRIANGLES,
        ZIGZAG,
        CONCENTRIC,
        HONEYCOMB,
        TRIHEXAGON,
        GYROID,
        THREEDHONEYCOMB,
        CUBIC,
        CROSSHATCH,
        HILBERTCURVE,
        ARCHIMEDEANCHORDS,
        OCTAGRAMSPIRAL,
        CROSSZIGZAG
    }
}
