/*
 * Support infill patterns valued GRID = 0, ZIGZAG = 1 and TREE = 2, apart from InfillType
 * numbering.
 */
namespace Cyrinia.Aura.Models.Enums
{
    public enum SupportInfillType
    {
        GRID,
        ZIGZAG,
        TREE,
    }
}
