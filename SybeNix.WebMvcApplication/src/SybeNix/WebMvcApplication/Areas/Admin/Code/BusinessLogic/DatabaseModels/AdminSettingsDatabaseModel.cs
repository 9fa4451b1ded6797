namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseModels;

public sealed class AdminSettingsDatabaseModel
{
    public string LicenseNumber { get; set; }
    public string AdminPasswordHashed { get; set; }

    /// <summary>
    /// The server counts as set up once an admin password is stored.
    /// </summary>
    public bool HasAdminPasswordAssigned() => !string.IsNullOrEmpty(AdminPasswordHashed);
}

public sealed class AdminAppearanceDatabaseModel
{
    public XlsxPreviewMode XlsxPreviewMode { get; set; }
}
