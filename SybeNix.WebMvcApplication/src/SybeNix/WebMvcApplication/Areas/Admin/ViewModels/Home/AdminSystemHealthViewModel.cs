/*
 * Wraps a system health report for the admin view; required, so an initializer must set it.
 */
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.SystemHealth;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home
{
    public sealed record AdminSystemHealthViewModel
    {
        public required SystemHealthReport Report { get; init; }
    }
}
