using Dapper;
using Microsoft.Data.Sqlite;
using SybeNix.LicensingV05;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Settings;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;

/// <summary>
/// The user licences of the server: the licence key sets the maximum, the active server users in
/// the admin database use them up. Without a readable, unexpired licence no user is licensed.
/// </summary>
public sealed class WindowsClientLicensingProcessor(Func<SqliteConnection> database)
{
    private const string CountActiveUsersSql = "SELECT COUNT(*) FROM [Users] WHERE [IsActive] = 1";

    public int GetMaxUsableLicenseCount() => ReadMaxUsableLicenseCount();

    public int GetCurrentlyInUseLicenseCount()
    {
        using SqliteConnection db = database();
        return db.ExecuteScalar<int>(CountActiveUsersSql);
    }

    public static int ReadMaxUsableLicenseCount()
    {
        LicenseKeyContent license = LicensingManager.ExtractLicenseKey(AdminDatabaseSettingsManager.GetValue("LicenseNumber"), false);
        // An expiry date of MinValue or MaxValue means the licence does not expire.
        bool expired = license != null && license.LicenseExpireDate > DateTime.MinValue && license.LicenseExpireDate < DateTime.MaxValue
                       && license.LicenseExpireDate.Date < DateTime.Today;
        return license == null || expired ? 0 : Math.Max(0, license.MaxUsers);
    }

    public static int ReadCurrentlyInUseLicenseCount() =>
        new WindowsClientLicensingProcessor(AdminDatabaseStorageHelper.GetConnection).GetCurrentlyInUseLicenseCount();
}
