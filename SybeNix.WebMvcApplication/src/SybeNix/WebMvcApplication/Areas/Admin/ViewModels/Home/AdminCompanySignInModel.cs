/*
 * Holds one company sign-in entry as edited in the admin settings; MatchBy defaults to "email",
 * Scopes to "openid profile email", and HasSecret is a flag separate from the ClientSecret text.
 */
namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home
{
    /// <summary>
    /// Ein Company-Sign-In-Eintrag wie er in den Admin-Einstellungen bearbeitet wird.
    /// </summary>
    public sealed class AdminCompanySignInModel
    {
        public bool Enabled { get; set; }

        public string Name { get; set; }

        public string Authority { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public bool HasSecret { get; set; }

        public string MatchBy { get; set; } = "email";

        public string Scopes { get; set; } = "openid profile email";
    }
}
