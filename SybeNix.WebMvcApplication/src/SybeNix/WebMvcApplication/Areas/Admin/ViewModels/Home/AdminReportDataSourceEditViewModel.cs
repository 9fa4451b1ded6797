/*
 * Holds the admin form for creating or editing a report data source, with every validation message
 * read from the admin resources rather than written inline.
 */
using System.ComponentModel.DataAnnotations;

using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home
{
    public sealed class AdminReportDataSourceEditViewModel
    {
        public string Id { get; set; }

        [Required(ErrorMessageResourceName = nameof(AdminRes.ReportDataSourcesNameRequired), ErrorMessageResourceType = typeof(AdminRes))]
        [StringLength(120, ErrorMessageResourceName = nameof(AdminRes.ReportDataSourcesNameLength), ErrorMessageResourceType = typeof(AdminRes))]
        public string Name { get; set; } = string.Empty;

        [Required(ErrorMessageResourceName = nameof(AdminRes.ReportDataSourcesProviderRequired), ErrorMessageResourceType = typeof(AdminRes))]
        public string Provider { get; set; } = "SqlServer";

        /// <summary>
        /// Has no validation attributes, so a post may leave it null or empty;
        /// HasStoredConnectionString is a separate flag this model does not derive from it.
        /// </summary>
        public string ConnectionString { get; set; }

        public bool HasStoredConnectionString { get; set; }

        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Range is inclusive: 1 and 600 pass, while 0 or 601 fail with the localized range
        /// message; the default of 30 is already valid.
        /// </summary>
        [Required(ErrorMessageResourceName = nameof(AdminRes.ReportDataSourcesTimeoutRequired), ErrorMessageResourceType = typeof(AdminRes))]
        [Range(1, 600, ErrorMessageResourceName = nameof(AdminRes.ReportDataSourcesTimeoutRange), ErrorMessageResourceType = typeof(AdminRes))]
        public int CommandTimeoutSeconds { get; set; } = 30;
    }
}
