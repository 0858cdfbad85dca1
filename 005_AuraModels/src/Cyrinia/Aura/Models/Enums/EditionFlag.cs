/*
 * Edition kinds, valued as powers of two from NONE = 0 up to TRIAL = 16.
 */
namespace Cyrinia.Aura.Models.Enums
{
    public enum EditionFlag
    {
        NONE = 0,
        OPEN_FREE = 1,
        DEVELOPER = 2,
        DISTRIBUTOR = 4,
        LEGACY = 8,
        TRIAL = 16,
    }
}
