/*
 * Static copy of the edition, OPEN until LicenseManager's Edition setter writes it.
 */
using Cyrinia.LM.Enums;

namespace Cyrinia.LM
{
    public static class License
    {
        public static Edition Edition { get; set; } = Edition.OPEN;
    }
}
