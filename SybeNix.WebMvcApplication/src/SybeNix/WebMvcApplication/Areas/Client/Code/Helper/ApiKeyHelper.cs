using System.Security.Cryptography;
using System.Text;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Settings;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.Helper;

public static class ApiKeyHelper
{
    /// <summary>
    /// API key used by the service endpoints.
    ///
    /// Lookup order:
    /// 1. <c>appSettings.config</c> <c>serviceApiKey</c> key.
    /// 2. Database (<c>AdminSettings.ApiKey</c>).
    /// 3. Empty string — no key configured.
    /// </summary>
    public static string ApiKey
    {
        // Config wins over the database, so a non-empty serviceApiKey entry hides any stored key.
        get
        {
            string value = FlexibleConfigurationManager.AppSettings["serviceApiKey"];

            if (!string.IsNullOrEmpty(value))
                return value;

            // Reached only when the config value is null or empty.
            value = AdminDatabaseSettingsManager.GetValue("ApiKey");

            if (!string.IsNullOrEmpty(value))
                return value;

            // Callers get an empty string rather than null when neither source has a key.
            return string.Empty;
        }
    }
}

/// <summary>
/// Constant-time comparison for API-key secrets.
/// </summary>
internal static class ApiKeySecretComparer
{
    /// <summary>
    /// Compares UTF-8 bytes so the timing does not depend on where the first differing character
    /// is.
    /// </summary>
    internal static bool Matches(string expected, string supplied)
    {
        byte[] expectedBytes = Encoding.UTF8.GetBytes(expected);
        byte[] suppliedBytes = Encoding.UTF8.GetBytes(supplied);

        // FixedTimeEquals returns false on unequal lengths, so the explicit length check only
        // short-circuits; only the length can leak through timing.
        return (expectedBytes.Length == suppliedBytes.Length)
            && CryptographicOperations.FixedTimeEquals(
                expectedBytes,
                suppliedBytes
            );
    }
}
