/*
 * Keeps fixed account values and a base address for an external service: two constants, a
 * read-only static property and a base URL constant. There is no logic.
 */
#pragma warning disable CA1716, IDE1006

namespace SybeNix.Runtime.Code.Helper
{
    public static class GarravioKnownSettings
    {
        #region Konstanten

        public const string GarravioApiKey = "API_KEY_PLACEHOLDER";
        public const string GarravioEMail  = "uploader@service.example";

        #endregion

        #region Properties

        public static string GarravioPassword { get; } = "PASSWORD_PLACEHOLDER";

        public const string BaseUrl = "https://api.service.example/";
        #endregion
    }
}
