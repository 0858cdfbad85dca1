/*
 * Names two print materials, with mixed-case aliases for each value.
 */
namespace Cyrinia.Aura.Models.Entities.PrintData
{
    public enum MaterialType
    {
        PLASTIC,
        FIBER,
        Plastic = PLASTIC,
        Fiber = FIBER
    }
}
