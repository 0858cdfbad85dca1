namespace Cyrinia.LM.Enums
{
    public enum LicenseStatus
    {
        NONE,
        ACTIVATED,
        EXPIRED,
        SUSPENDED,
        TRIAL,
        TRIAL_EXPIRED,
    }
}
