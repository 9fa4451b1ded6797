/*
 * Carries a string to protect and its protected form for the admin encrypt page, with display
 * labels from AdminRes; the request type posts only the unprotected string.
 */
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home
{
    public sealed class AdminEncryptStringViewModel
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "StringToEncrypt", ResourceType = typeof(AdminRes))]
        public string UnprotectedString { get; set; }

        [System.ComponentModel.DataAnnotations.Display(Name = "EncryptedString", ResourceType = typeof(AdminRes))]
        public string ProtectedString { get; set; }
    }

    public sealed class AdminEncryptStringProtectRequest
    {
        public string UnprotectedString { get; set; }
    }
}
