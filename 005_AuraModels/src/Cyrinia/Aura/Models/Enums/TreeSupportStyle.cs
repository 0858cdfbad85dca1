/*
 * Tree support styles: SLIM is 0 and so the default value, STRONG is 1.
 */
namespace Cyrinia.Aura.Models.Enums
{
    public enum TreeSupportStyle
    {
        SLIM,
        STRONG
    }
}
