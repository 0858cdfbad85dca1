/*
 * Wraps the LexActivator client and turns the licence on this machine into an edition, a package
 * set, a licence flag and a premium status for the rest of the program. The constructor registers
 * the product, builds the state with SetLicense, and only then hooks the library's licence
 * callback, which runs CheckLicense. SetLicense rebuilds the state in this order: a genuine
 * licence is read from its metadata keys, otherwise the trial is tried, otherwise NEAT is set.
 * Activation, deactivation and trial methods call SetLicense after a successful library call. The
 * Edition setter copies each value into the static License.Edition.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

using Cyrinia.LM.Enums;

using Cryptlex;

namespace Cyrinia.LM
{
    public class LicenseManager
    {
        private readonly string _productDataForCryptlex = "YOUR_PRODUCT_DATA";
        /// <summary>
        /// A metadata value counts as enabled only if it equals this exact string; CheckMetadata
        /// compares against it.
        /// </summary>
        private string LICENSE_METADATA_TRUE = "1";

        /// <summary>
        /// ActivateOnline and ActivateOffline store a new GUID plus the lowercased last key segment
        /// under this key, and GetLicenseId reads it back.
        /// </summary>
        private string _id { get; } = "id"; //license id key for cryptlex (not acutally license id)

        private Edition _edition;

        /// <summary>
        /// Raised with a null sender and null args, by SetLicense when the edition, package or flag
        /// differs from before, and by SetDemonstrationEdition.
        /// </summary>
        public event EventHandler LicenseChanged;

        public bool HasPremium { get; private set; }
        /// <summary>
        /// True whenever the licence or trial carries an expiry, including a premium licence whose
        /// expiry date could not be parsed.
        /// </summary>
        public bool HasPremiumExpiry { get; private set; }
        public bool HasPremiumGracePeriod { get; private set; }
        public DateTime PremiumExpiry { get; private set; }
        /// <summary>
        /// Every assignment is copied to License.Edition, including the short-lived NONE that
        /// SetLicense sets before it recomputes.
        /// </summary>
        public Edition Edition
        {
            get => _edition;
            private set
            {
                _edition = value;
                License.Edition = _edition;

            }
        }
        public EditionFlag EditionFlag { get; private set; }
        public EditionPackage EditionPackage { get; private set; }
        public LicenseStatus LicenseStatus { get; private set; }
        public DemonstrationEdition DemoEdition { get; private set; }
        /// <summary>
        /// Reset to (false, null) at the start of each SetLicense, and set to (true, message) when
        /// it catches a LexActivatorException.
        /// </summary>
        public (bool Flag, string Message) LicenseError { get; private set; }

        /// <summary>
        /// A settable delegate rather than an event; CheckLicense invokes it with the text that
        /// describes what changed in the licence.
        /// </summary>
        public EventHandler<string> LicenseManagerMessageSent { get; set; }


        /// <summary>
        /// Provide method for getting information about license or methods that works with licenses (activation, deactivation, trail).
        /// </summary>
        public LicenseManager()
        {
            // initialize lexactivator
            LexActivator.SetProductData(_productDataForCryptlex);
            // The product data and ID are set before any licence query, so the SetLicense call
            // below reads this product's licence.
            LexActivator.SetProductId("YOUR_PRODUCT_ID", LexActivator.PermissionFlags.LA_USER);

            SetLicense();

            // The callback is hooked only after the first SetLicense, so CheckLicense always has a
            // computed state to compare against.
            LexActivator.SetLicenseCallback(LicenseCallback);
        }

        /// <summary>
        /// Checks from the highest tier down, so NEAT|EXT (3) yields EXT. NONE has no bits and
        /// falls through to NEAT.
        /// </summary>
        public Edition GetCurrentMaxEdition()
        {
            if (Edition.HasFlag(Edition.OPEN))
            {
                return Edition.OPEN;
            }
            else if (Edition.HasFlag(Edition.EXT))
            {
                return Edition.EXT;
            }
            else
            {
                return Edition.NEAT;
            }
        }

        #region Trial
        /// <summary>
        /// Returns true for both an active and an expired trial, so SetLicense then skips its NEAT
        /// fallback. False leaves every property untouched. The flags are ORed into the current
        /// values, so callers that want a clean state must reset them first, as SetLicense does.
        /// </summary>
        public bool TrySetTrial()
        {
            int res = LexActivator.IsTrialGenuine();
            if (res == LexStatusCodes.LA_OK)
            {
                LicenseStatus = LicenseStatus.TRIAL;
                Edition |= Edition.NEAT;
                Edition |= Edition.EXT;
                Edition |= Edition.OPEN;
                EditionPackage |= EditionPackage.NEAT;
                EditionPackage |= EditionPackage.EXT;
                EditionPackage |= EditionPackage.OPEN;
                // Only this branch marks the flag as TRIAL. The expired branch keeps whatever flag
                // was there.
                EditionFlag = EditionFlag.TRIAL;
                HasPremium = true;
                HasPremiumExpiry = true;
                HasPremiumGracePeriod = false;
                // The library returns Unix seconds. DateTimeOffset.DateTime gives an
                // unspecified-kind UTC time, which ToLocalTime treats as UTC and converts to local
                // time.
                PremiumExpiry = DateTimeOffset.FromUnixTimeSeconds(GetTrialLicenseExpiryTimestamp()).DateTime.ToLocalTime();
                return true;
            }
            else if (res == LexStatusCodes.LA_TRIAL_EXPIRED)
            {
                LicenseStatus = LicenseStatus.TRIAL_EXPIRED;
                Edition |= Edition.NEAT;
                EditionPackage |= EditionPackage.NEAT;
                HasPremium = false;
                HasPremiumExpiry = true;
                HasPremiumGracePeriod = false;
                PremiumExpiry = DateTimeOffset.FromUnixTimeSeconds(GetTrialLicenseExpiryTimestamp()).DateTime.ToLocalTime();
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Get license id from cryptlex storage.
        /// If error, return empty string.
        /// </summary>
        public string GetLicenseId()
        {
            // Trial users have no activation metadata, so the trial ID is returned instead.
            if (EditionFlag == EditionFlag.TRIAL)
            {
                return LexActivator.GetTrialId();
            }

            try
            {
                // This is the generated value stored by the activate methods, not the licence key.
                // Any failure, such as no activation, gives an empty string.
                return LexActivator.GetActivationMetadata(_id);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        #region set license
        /// <summary>
        /// Check if license is valid and update current license depend on it.<br/>
        /// If an error occurs, it install a default license (NEAT).
        /// </summary>
        public void SetLicense()
        {
            try
            {
                // The old values are captured before the reset, so the change check at the end
                // compares the recomputed state with the previous one. HasPremium is not part of
                // that comparison.
                LicenseError = (false, null);

                // check the changes
                Edition oldEdition = Edition;
                EditionPackage oldEditionPackage = EditionPackage;
                EditionFlag oldEditionFlag = EditionFlag;
                HasPremium = false;

                Edition = Edition.NONE;
                EditionPackage = EditionPackage.NONE;
                EditionFlag = EditionFlag.NONE;

                // The edition, package and flag are cleared first, so each branch below builds
                // them from NONE instead of adding to stale bits.
                int res = LexActivator.IsLicenseGenuine();

                if (res == LexStatusCodes.LA_OK)
                {
                    LicenseStatus = LicenseStatus.ACTIVATED;
                    SetLicenseFromMetadata();
                }
                else if (!TrySetTrial())
                {
                    Edition |= Edition.NEAT;
                    EditionPackage |= EditionPackage.NEAT;

                    if (res == LexStatusCodes.LA_EXPIRED) LicenseStatus = LicenseStatus.EXPIRED;
                    else if (res == LexStatusCodes.LA_SUSPENDED) LicenseStatus = LicenseStatus.SUSPENDED;
                    else LicenseStatus = LicenseStatus.NONE;
                }

                // For developer and distributor licences, the demonstration edition chosen in
                // SetLicenseFromMetadata, OPEN, replaces the editions read from metadata.
                if (EditionFlag == EditionFlag.DEVELOPER || EditionFlag == EditionFlag.DISTRIBUTOR)
                {
                    SetEditionByCurrentDemonstartionEdition();
                }

                if (Edition != oldEdition || EditionPackage != oldEditionPackage || EditionFlag != oldEditionFlag)
                {
                    LicenseChanged?.Invoke(null, null);
                }
            }
            catch (LexActivatorException exception)
            {
                LicenseError = (true, exception.Message);
                // Any LexActivatorException, from the genuine check or from the trial calls, ends
                // in the default licence. No LicenseChanged event is raised on this path.
                SetDefaultLicense();
            }
        }

        /// <summary>
        /// Sets NEAT without premium, except on Linux, where the state becomes activated OPEN with
        /// premium. EditionFlag is left as it was.
        /// </summary>
        public void SetDefaultLicense()
        {
            LicenseStatus = LicenseStatus.NONE;
            Edition = Edition.NEAT;
            EditionPackage = EditionPackage.NEAT;
            HasPremium = false;

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                LicenseStatus = LicenseStatus.ACTIVATED;
                Edition = Edition.OPEN;
                EditionPackage = EditionPackage.OPEN;
                HasPremium = true;
            }
        }

        /// <summary>
        /// Reads all three metadata groups and the premium data from the activated licence. Because
        /// DemoEdition is reset to OPEN here, each SetLicense cancels an earlier demonstration
        /// switch.
        /// </summary>
        private void SetLicenseFromMetadata()
        {
            // get editions
            Edition = GetEdition();
            EditionPackage = GetEditionPackage();
            EditionFlag = GetEditionFlag();

            // check premium and expiring date
            (bool premium, bool premiumExpiry, DateTime expiryDate, bool gracePeriod) = GetPremium();
            HasPremium = premium;
            HasPremiumExpiry = premiumExpiry;
            PremiumExpiry = expiryDate;
            HasPremiumGracePeriod = gracePeriod;

            // get fields for Developers
            if (EditionFlag == EditionFlag.DEVELOPER || EditionFlag == EditionFlag.DISTRIBUTOR)
            {
                DemoEdition = DemonstrationEdition.OPEN;
            }
        }

        /// <summary>
        /// Each "settings_" key set to the enabled value adds its bit. For example, settings_neat
        /// and settings_open give NEAT|OPEN (5), and no keys give NONE.
        /// </summary>
        private Edition GetEdition()
        {
            Edition edition = Edition.NONE;
            if (CheckMetadata("settings_neat"))
            {
                edition |= Edition.NEAT;
            }

            if (CheckMetadata("settings_ext"))
            {
                edition |= Edition.EXT;
            }

            if (CheckMetadata("settings_open"))
            {
                edition |= Edition.OPEN;
            }
            return edition;
        }

        /// <summary>
        /// Works like GetEdition, but reads the "pack_" keys into EditionPackage bits.
        /// </summary>
        private EditionPackage GetEditionPackage()
        {
            EditionPackage editionPackage = EditionPackage.NONE;
            if (CheckMetadata("pack_neat"))
            {
                editionPackage |= EditionPackage.NEAT;
            }

            if (CheckMetadata("pack_ext"))
            {
                editionPackage |= EditionPackage.EXT;
            }

            if (CheckMetadata("pack_open"))
            {
                editionPackage |= EditionPackage.OPEN;
            }
            return editionPackage;
        }

        /// <summary>
        /// Only one flag is kept, and the first match in this order wins, so a licence with both
        /// flag_dev and flag_dist becomes DEVELOPER. TRIAL never comes from metadata.
        /// </summary>
        private EditionFlag GetEditionFlag()
        {
            EditionFlag editionFlag = EditionFlag.NONE;
            //get editionFlag
            if (CheckMetadata("flag_openfree"))
            {
                editionFlag = EditionFlag.OPEN_FREE;
            }
            else if (CheckMetadata("flag_dev"))
            {
                editionFlag = EditionFlag.DEVELOPER;
            }
            else if (CheckMetadata("flag_dist"))
            {
                editionFlag = EditionFlag.DISTRIBUTOR;
            }
            else if (CheckMetadata("flag_legacy"))
            {
                editionFlag = EditionFlag.LEGACY;
            }
            return editionFlag;
        }

        /// <summary>
        /// Premium requires feature_premium. If premium_expiry is missing or malformed, the date
        /// becomes DateTime.MaxValue and premium never expires. Because MaxValue is never earlier
        /// than now, the AddDays(1) below cannot overflow. The PremiumExpiry result is true
        /// whenever the feature is present.
        /// </summary>
        private (bool Premium, bool PremiumExpiry, DateTime ExpiryDate, bool GracePeriod) GetPremium()
        {
            bool premium = false;
            bool premiumExpiry = false;
            DateTime expiryDate = default;
            bool gracePeriod = false;

            if (CheckMetadata("feature_premium"))
            {
                premium = true;

                try
                {
                    expiryDate = CheckPremiumMetadata("premium_expiry");
                }
                catch (Exception)
                {
                    expiryDate = DateTime.MaxValue;
                }

                // Worked example: an expiry of day D gives D 23:59:59. Up to then the user has
                // premium. From D+1 00:00:00 until D+1 23:59:59 the user has premium in a grace
                // period. After that, premium is false.
                if (expiryDate < DateTime.Now)
                {
                    premium = false;

                    DateTime end_of_grace_period = expiryDate.AddDays(1);
                    if (DateTime.Now < end_of_grace_period)
                    {
                        premium = true;
                        gracePeriod = true;
                    }
                }

                premiumExpiry = true;
            }
            return (premium, premiumExpiry, expiryDate, gracePeriod);
        }

        /// <summary>
        /// A missing key or any library error counts as not enabled.
        /// </summary>
        private bool CheckMetadata(string key)
        {
            try
            {
                if (LexActivator.GetLicenseMetadata(key) == LICENSE_METADATA_TRUE)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        private DateTime CheckPremiumMetadata(string key)
        {
            // The date must be in exactly dd.MM.yyyy form, or ParseExact throws and GetPremium
            // falls back to MaxValue. The result has an unspecified kind and is compared with
            // local DateTime.Now.
            DateTime expiryDate = DateTime.ParseExact(LexActivator.GetLicenseMetadata(key), "dd.MM.yyyy", CultureInfo.InvariantCulture);
            // Day D at 00:00 becomes D+1 at 00:00, and then D at 23:59:59, so the whole named day
            // still counts.
            expiryDate = expiryDate.AddDays(1); // next day after expiration
            return expiryDate.AddSeconds(-1); // one second before midnight
        }

        #endregion

        #region Activate
        /// <returns>Return LicenseActivationResult with corresponding result value.</returns>
        public LicenseActivationResult ActivateTrial()
        {
            int activationResult = LexActivator.ActivateTrial();
            if (activationResult == LexStatusCodes.LA_OK)
            {
                // On success the state is rebuilt so that the trial editions take effect. The
                // other results leave the state unchanged.
                SetLicense();
                return LicenseActivationResult.OK;
            }
            else if (activationResult == LexStatusCodes.LA_TRIAL_EXPIRED)
            {
                return LicenseActivationResult.TRIAL_EXPIRED;
            }
            else
            {
                return LicenseActivationResult.FAIL;
            }
        }

        /// <returns>Return LicenseActivationResult with corresponding result value.</returns>
        public LicenseActivationResult ActivateOnline(string key)
        {
            LexActivator.SetLicenseKey(key);
            // For example, the key "AB12-CD34-EF56" gives "ef56". A key without '-' is used whole,
            // lowercased.
            string keyEnd = key.Split('-').Last().ToLowerInvariant();
            // The metadata is set before ActivateLicense, so it goes with this activation.
            // GetLicenseId later returns it.
            LexActivator.SetActivationMetadata(_id, $"{Guid.NewGuid()}.{keyEnd}");
            int activationResult = LexActivator.ActivateLicense();
            if (activationResult == LexStatusCodes.LA_OK)
            {
                SetLicense();
                return LicenseActivationResult.OK;
            }
            else if (activationResult == LexStatusCodes.LA_EXPIRED)
            {
                return LicenseActivationResult.LICENSE_EXPIRED;
            }
            else if (activationResult == LexStatusCodes.LA_SUSPENDED)
            {
                return LicenseActivationResult.LICENSE_SUSPENDED;
            }
            else
            {
                return LicenseActivationResult.FAIL;
            }
        }

        public LicenseActivationResult ActivateOffline(string key, string path)
        {
            LexActivator.SetLicenseKey(key);
            string keyEnd = key.Split('-').Last().ToLowerInvariant();
            LexActivator.SetActivationMetadata(_id, $"{Guid.NewGuid()}.{keyEnd}");
            // Same flow as ActivateOnline, but the path names the offline response file for the
            // key set above.
            int activationResult = LexActivator.ActivateLicenseOffline(path);
            if (activationResult == LexStatusCodes.LA_OK)
            {
                SetLicense();
                return LicenseActivationResult.OK;
            }
            else if (activationResult == LexStatusCodes.LA_EXPIRED)
            {
                return LicenseActivationResult.LICENSE_EXPIRED;
            }
            else if (activationResult == LexStatusCodes.LA_SUSPENDED)
            {
                return LicenseActivationResult.LICENSE_SUSPENDED;
            }
            else
            {
                return LicenseActivationResult.FAIL;
            }
        }
        #endregion

        #region Deactivate
        public LicenseActivationResult DeactivateOnline()
        {

            // On success SetLicense falls back to the trial or NEAT. On failure the current state
            // is kept.
            if (LexActivator.DeactivateLicense() == LexStatusCodes.LA_OK)
            {
                SetLicense();
                return LicenseActivationResult.OK;
            }
            else
            {
                return LicenseActivationResult.FAIL;
            }
        }
        #endregion

        #region Demonstration edition
        /// <summary>
        /// Setting the current value is a no-op with no event. Any other value sets the cumulative
        /// editions and raises LicenseChanged. The value is not checked against EditionFlag here.
        /// </summary>
        public void SetDemonstrationEdition(DemonstrationEdition demoEdition)
        {
            if (DemoEdition == demoEdition) return;
            DemoEdition = demoEdition;
            SetEditionByCurrentDemonstartionEdition();
            LicenseChanged?.Invoke(null, null);
        }

        /// <summary>
        /// The tiers are cumulative: EXT gives NEAT|EXT (3), and OPEN gives all three (7).
        /// </summary>
        private void SetEditionByCurrentDemonstartionEdition()
        {
            if (DemoEdition == DemonstrationEdition.NEAT)
            {
                Edition = Edition.NEAT;
                EditionPackage = EditionPackage.NEAT;
            }
            else if (DemoEdition == DemonstrationEdition.EXT)
            {
                Edition = Edition.NEAT | Edition.EXT;
                EditionPackage = EditionPackage.NEAT | EditionPackage.EXT;
            }
            else if (DemoEdition == DemonstrationEdition.OPEN)
            {
                Edition = Edition.NEAT | Edition.EXT | Edition.OPEN;
                EditionPackage = EditionPackage.NEAT | EditionPackage.EXT | EditionPackage.OPEN;
            }
        }
        #endregion

        /// <summary>
        /// Save a licence request to file using the provided license key.<br/>
        /// This method saves activation data to file.
        /// </summary>
        public void SaveOfflineActivationRequest(string key, string path)
        {
            // The key must be set first, because the request file is generated for that key. The
            // response that comes back is then passed as the path to ActivateOffline.
            LexActivator.SetLicenseKey(key);
            LexActivator.GenerateOfflineActivationRequest(path);
        }

        /// <summary>
        /// Save a licence deactivation request to file.<br/>
        /// This method saves activation data to file.
        /// </summary>
        public LicenseActivationResult SaveOfflineDeactivationRequest(string path)
        {
            // The state is refreshed only when the request file was generated successfully.
            if (LexActivator.GenerateOfflineDeactivationRequest(path) == LexStatusCodes.LA_OK)
            {
                SetLicense();
                return LicenseActivationResult.OK;
            }
            return LicenseActivationResult.FAIL;
        }

        /// <summary>
        /// Both timestamps are Unix seconds, as the conversion in TrySetTrial shows.
        /// </summary>
        public uint GetLicenseExpiryTimestamp()
        {
            return LexActivator.GetLicenseExpiryDate();
        }

        public uint GetTrialLicenseExpiryTimestamp()
        {
            return LexActivator.GetTrialExpiryDate();
        }

        /// <summary>
        /// Callback method that is called based on IsGenuineCallback set in SetLicenseCallback.
        /// </summary>
        private void LicenseCallback(uint status)
        {
            // The status argument is ignored. CheckLicense reads the licence again itself.
            CheckLicense();
        }

        /// <summary>
        /// Returns false when the licence metadata differs from the current state. In that case it
        /// rebuilds the state and sends a message with one line for each changed aspect. Trial
        /// status skips the comparison.
        /// </summary>
        public bool CheckLicense()
        {
            if (LicenseStatus != LicenseStatus.TRIAL)
            {
                string message = "";

                // get states
                Edition edition = GetEdition();
                EditionPackage editionPackage = GetEditionPackage();
                EditionFlag editionFlag = GetEditionFlag();
                (bool premium, _, _, _) = GetPremium();

                // Developer and distributor licences are compared as if they hold all three
                // editions.
                if (EditionFlag == EditionFlag.DEVELOPER || EditionFlag == EditionFlag.DISTRIBUTOR)
                {
                    Edition = Edition.NEAT | Edition.EXT | Edition.OPEN;
                }

                // compare states
                if (edition != Edition)
                {
                    // The message names only the highest tier of the new edition. If the new
                    // edition is NONE, no line is added, so only a change in flag or premium would
                    // trigger a refresh.
                    if (edition.HasFlag(Edition.OPEN))
                    {
                        message += "License has been updated to Open.\n";
                    }
                    else if (edition.HasFlag(Edition.EXT))
                    {
                        message += "License has been updated to Ext.\n";
                    }
                    else if (edition.HasFlag(Edition.NEAT))
                    {
                        message += "License has been updated to Neat.\n";
                    }
                }

                if (EditionFlag != editionFlag)
                {
                    if (editionFlag == EditionFlag.OPEN_FREE)
                    {
                        message += "License has been updated to Open free.\n";
                    }
                    else if (editionFlag == EditionFlag.DEVELOPER)
                    {
                        message += "License has been updated to Developer.\n";
                    }
                    else if (editionFlag == EditionFlag.DISTRIBUTOR)
                    {
                        message += "License has been updated to Distributor.\n";
                    }
                    else if (editionFlag == EditionFlag.LEGACY)
                    {
                        message += "License has been updated to Legacy.\n";
                    }
                }

                // The premium value already includes the one-day grace period, so the "expired"
                // message appears only after the grace day ends.
                if (premium != HasPremium)
                {
                    if (!premium) // premium is expired
                    {
                        message += "Your Premium license expired.\n";
                    }
                    else
                    {
                        message += "License has been updated to Premium.\n";
                    }
                }

                if (message.Length != 0)
                {
                    // The state is rebuilt before listeners are told, so handlers see the new
                    // values.
                    SetLicense();
                    LicenseManagerMessageSent?.Invoke(this, message);
                    return false;
                }
            }

            if (EditionFlag == EditionFlag.DEVELOPER || EditionFlag == EditionFlag.DISTRIBUTOR)
            {
                SetDemonstrationEdition(DemoEdition);
            }

            return true;
        }

        public string EditionToString()
        {
            List<string> res = new List<string>();
            // Tiers are listed from low to high. For example, 3 gives "NEAT | EXT", and no bits
            // gives "NONE".
            if (Edition.HasFlag(Edition.NEAT)) res.Add("NEAT");
            if (Edition.HasFlag(Edition.EXT)) res.Add("EXT");
            if (Edition.HasFlag(Edition.OPEN)) res.Add("OPEN");

            if (res.Count == 0) return "NONE";
            return string.Join(" | ", res);
        }

        public string EditionPackageToString()
        {
            List<string> res = new List<string>();
            if (EditionPackage.HasFlag(EditionPackage.NEAT)) res.Add("NEAT");
            if (EditionPackage.HasFlag(EditionPackage.EXT)) res.Add("EXT");
            if (EditionPackage.HasFlag(EditionPackage.OPEN)) res.Add("OPEN");

            if (res.Count == 0) return "NONE";
            return string.Join(" | ", res);
        }

        public string EditionFlagToString()
        {
            // Only exact single values match. Any other value, including NONE, gives "NONE".
            if (EditionFlag == EditionFlag.DEVELOPER) return "DEVELOPER";
            else if (EditionFlag == EditionFlag.DISTRIBUTOR) return "DISTRIBUTOR";
            else if (EditionFlag == EditionFlag.LEGACY) return "LEGACY";
            else if (EditionFlag == EditionFlag.OPEN_FREE) return "OPEN_FREE";
            else if (EditionFlag == EditionFlag.TRIAL) return "TRIAL";
            return "NONE";
        }

    }
}
