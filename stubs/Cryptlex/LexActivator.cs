// Stand-in for the Cryptlex LexActivator licensing client (not served by any registry).
// It is a licence server that always refuses: every check and every activation answers a
// failure status (never LA_OK), the metadata it returns is empty. The offline activation request
// alone throws its refusal, as a LexActivatorException: its caller reads no status, the GUI catches that.
// No key, file, setting or date makes it answer otherwise.

namespace Cryptlex
{
    public static class LexStatusCodes
    {
        public const int LA_OK = 0;
        public const int LA_FAIL = 1;
        public const int LA_EXPIRED = 20;
        public const int LA_SUSPENDED = 21;
        public const int LA_TRIAL_EXPIRED = 25;
    }

    public class LexActivatorException : Exception
    {
        public LexActivatorException(string message) : base(message) { }
    }

    public static class LexActivator
    {
        public enum PermissionFlags : uint
        {
            LA_USER = 1,
            LA_SYSTEM = 2,
        }

        private const int Refused = LexStatusCodes.LA_FAIL;

        public static void SetProductData(string productData) { }

        public static void SetProductId(string productId, PermissionFlags flags) { }

        public static void SetLicenseCallback(Action<uint> callback) { }

        public static void SetLicenseKey(string licenseKey) { }

        public static void SetActivationMetadata(string key, string value) { }

        public static string GetActivationMetadata(string key) => string.Empty;

        public static string GetLicenseMetadata(string key) => string.Empty;

        public static string GetTrialId() => string.Empty;

        public static uint GetLicenseExpiryDate() => 0;

        public static uint GetTrialExpiryDate() => 0;

        public static int IsLicenseGenuine() => Refused;

        public static int IsTrialGenuine() => Refused;

        public static int ActivateTrial() => Refused;

        public static int ActivateLicense() => Refused;

        public static int ActivateLicenseOffline(string filePath) => Refused;

        public static int DeactivateLicense() => Refused;

        public static int GenerateOfflineActivationRequest(string filePath) =>
            throw new LexActivatorException($"The licence server refused the offline activation request (status {Refused}).");

        public static int GenerateOfflineDeactivationRequest(string filePath) => Refused;
    }
}
