namespace Aura.CORE.Enums
{
    /// <summary>
    /// Printers the welcome window has samples for.
    /// </summary>
    public enum PrinterType
    {
        SEEKER_3,
        COMPOSER_A3,
        COMPOSER_A4
    }
}
