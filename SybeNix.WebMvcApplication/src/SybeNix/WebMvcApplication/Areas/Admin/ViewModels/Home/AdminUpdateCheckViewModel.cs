/*
 * Holds version, build-date and update-check data for the admin update page. CheckedAt,
 * ErrorMessage and Result are nullable, so any of them can be left unset while the version and
 * build details are filled.
 */
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.UpdateCheck;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home
{
    public sealed class AdminUpdateCheckViewModel
    {
        public string CurrentVersion { get; set; } = string.Empty;

        public string FileVersion { get; set; } = string.Empty;

        public DateTime BuildDate { get; set; }

        public string BuildDateText { get; set; } = string.Empty;

        public string BuildDateAgo { get; set; } = string.Empty;

        public string BackendEndpoint { get; set; } = string.Empty;

        public DateTime? CheckedAt { get; set; }

        public string? ErrorMessage { get; set; }

        public AdminUpdatePresentCheckResult? Result { get; set; }
    }
}
