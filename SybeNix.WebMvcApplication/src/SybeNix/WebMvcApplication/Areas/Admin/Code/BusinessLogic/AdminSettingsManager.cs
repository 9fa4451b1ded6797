/*
 * Builds the settings and appearance models from named values read through
 * AdminDatabaseSettingsManager.GetValue; nothing is cached here, so each call reads them again.
 */
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseModels;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Settings;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic;

/// <summary>
/// Reads the admin settings kept as named values of the admin database.
/// </summary>
public sealed class AdminSettingsManager
{
    /// <summary>
    /// Both strings are kept exactly as GetValue returns them, so a null or empty password makes
    /// HasAdminPasswordAssigned false.
    /// </summary>
    public AdminSettingsDatabaseModel GetSettings() => new()
    {
        LicenseNumber = AdminDatabaseSettingsManager.GetValue("LicenseNumber"),
        AdminPasswordHashed = AdminDatabaseSettingsManager.GetValue("AdminPasswordHashed")
    };

    /// <summary>
    /// Missing or unparsable text falls back to HtmlTable.
    /// </summary>
    public AdminAppearanceDatabaseModel GetAppearance() => new()
    {
        XlsxPreviewMode = Enum.TryParse(AdminDatabaseSettingsManager.GetValue("XlsxPreviewMode"), out XlsxPreviewMode mode)
            ? mode
            : XlsxPreviewMode.HtmlTable
    };
}
