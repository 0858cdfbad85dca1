/*
 * Interface support patterns with their own numbering: ZIGZAG is 0 here but 3 in InfillType.
 */
namespace Cyrinia.Aura.Models.Enums
{
    public enum InterfaceSupportInfillType
    {
        ZIGZAG,
        GRID,
        LINE
    }
}
