namespace Cyrinia.LM.Enums
{
    public enum LicenseActivationResult
    {
        OK,
        LICENSE_EXPIRED,
        LICENSE_SUSPENDED,
        FAIL,
        TRIAL_EXPIRED,
    }
}
