/*
 * Holds the anonymous admin-area switch and the admin e-mail address list.
 */
namespace RuntimeWebMain.Services
{
    public interface IAuthenticationSettings
    {
        bool AllowAnonymousAdminArea { get; set; }
        string[] AdminUserEMailAddresses { get; set; }
    }
}
