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
        // names the GUI (010) uses; TrialAvailable has no counterpart here (the manager never reports it)
        NotActivated = NONE,
        ActivationRequired = NONE,
        Activated = ACTIVATED,
        Expired = EXPIRED,
        TrialActivated = TRIAL,
        TrialValid = TRIAL,
        TrialExpired = TRIAL_EXPIRED,
        TrialAvailable = 6,
    }
}
