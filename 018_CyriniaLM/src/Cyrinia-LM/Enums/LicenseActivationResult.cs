/*
 * Result codes for activation, trial and deactivation calls; Success aliases OK.
 */
namespace Cyrinia.LM.Enums
{
    public enum LicenseActivationResult
    {
        OK,
        LICENSE_EXPIRED,
        LICENSE_SUSPENDED,
        FAIL,
        TRIAL_EXPIRED,
        // name the GUI (010) uses
        Success = OK,
    }
}
