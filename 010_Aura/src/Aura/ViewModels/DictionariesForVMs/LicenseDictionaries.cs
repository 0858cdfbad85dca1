using System.Collections.Generic;
using Cyrinia.LM.Enums;

namespace Aura.ViewModels.DictionariesForVMs
{
    /// <summary>
    /// Localization keys of the licence states the licence and welcome windows show
    /// (sections "License" and "AuraInfo" of the string table).
    /// </summary>
    public static class LicenseDictionaries
    {
        public static Dictionary<EditionFlag, string> EditionFlagTextDict { get; } = new Dictionary<EditionFlag, string>
        {
            { EditionFlag.NONE, "EditionFlagNone" },
            { EditionFlag.OPEN_FREE, "EditionFlagOpenFree" },
            { EditionFlag.DEVELOPER, "EditionFlagDeveloper" },
            { EditionFlag.DISTRIBUTOR, "EditionFlagDistributor" },
            { EditionFlag.LEGACY, "EditionFlagLegacy" },
            { EditionFlag.TRIAL, "EditionFlagTrial" },
        };

        public static Dictionary<LicenseActivationResult, string> ActivationResultDict { get; } = new Dictionary<LicenseActivationResult, string>
        {
            { LicenseActivationResult.OK, "ActivationResultOk" },
            { LicenseActivationResult.LICENSE_EXPIRED, "ActivationResultLicenseExpired" },
            { LicenseActivationResult.LICENSE_SUSPENDED, "ActivationResultLicenseSuspended" },
            { LicenseActivationResult.FAIL, "ActivationResultFail" },
            { LicenseActivationResult.TRIAL_EXPIRED, "ActivationResultTrialExpired" },
        };

        /// <summary>Keys of the edition names, by the highest edition of the licence.</summary>
        public static Dictionary<Edition, string> EditionNameDict { get; } = new Dictionary<Edition, string>
        {
            { Edition.NONE, "AuraEditionNeat" },
            { Edition.NEAT, "AuraEditionNeat" },
            { Edition.EXT, "AuraEditionExt" },
            { Edition.OPEN, "AuraEditionOpen" },
        };
    }
}
