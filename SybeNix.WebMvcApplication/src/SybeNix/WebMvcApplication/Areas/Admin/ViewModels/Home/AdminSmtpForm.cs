/*
 * Carries the SMTP settings posted from the admin form. Port starts at 587, and the security and
 * authentication enums start at their zero value.
 */
using SybeNix.WebMvcApplication.Areas.Admin.Code.Recovery;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home
{
    public sealed class AdminSmtpForm
    {
        public string? Host { get; set; }

        public int Port { get; set; } = 587;

        public AdminSmtpSecurity Security { get; set; }

        public AdminSmtpAuthentication Authentication { get; set; }

        public bool IgnoreCertificateErrors { get; set; }

        public string? FromAddress { get; set; }

        public string? UserName { get; set; }

        public string? TenantId { get; set; }

        public string? ClientId { get; set; }

        /// <summary>
        /// There is no password property here, only this flag.
        /// </summary>
        public bool ClearPassword { get; set; }
    }
}
