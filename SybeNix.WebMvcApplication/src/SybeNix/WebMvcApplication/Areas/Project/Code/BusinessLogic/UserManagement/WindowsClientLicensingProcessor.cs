using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Database;
using Dapper;
using Microsoft.Data.Sqlite;
using System.Globalization;
using SybeNix.LicensingV05;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Project;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Settings;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;

/// <summary>
/// The user licences of the server: the licence key sets the maximum, the active server users in
/// the admin database use them up. Without a readable, unexpired licence no user is licensed.
/// </summary>
public sealed class WindowsClientLicensingProcessor(Func<SqliteConnection> database)
{
    /// <summary>
    /// Counts the users of the controller's current database.
    /// </summary>
    public WindowsClientLicensingProcessor(WindowsClientDatabase database)
        : this(database.GetConnection)
    {
    }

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

    /// <summary>
    /// The licence key the Windows clients of this server use, and the day their trial began: the
    /// first time a client asked.
    /// </summary>
    public static Dictionary<string, string> ReadLicenseKey()
    {
        string trialStartedDate = AdminDatabaseSettingsManager.GetValue("TrialStartedDate");
        if (string.IsNullOrEmpty(trialStartedDate))
        {
            trialStartedDate = DateTime.Today.ToString("s", CultureInfo.InvariantCulture);
            AdminDatabaseSettingsManager.SetValue("TrialStartedDate", trialStartedDate);
        }
        return new Dictionary<string, string>
        {
            ["LicenseKey"] = AdminDatabaseSettingsManager.GetValue("LicenseNumber"),
            ["TrialStartedDate"] = trialStartedDate
        };
    }

    public static void StoreLicenseKey(string licenseKey) => AdminDatabaseSettingsManager.SetValue("LicenseNumber", licenseKey);

    /// <summary>
    /// The licence figures a client gets when it opens a project; an expired licence makes the
    /// answer unsuccessful, which the client shows.
    /// </summary>
    public ProjectLoadedResultModel ProjectLoaded(string sessionId)
    {
        LicenseKeyContent license = LicensingManager.ExtractLicenseKey(AdminDatabaseSettingsManager.GetValue("LicenseNumber"), false);
        bool expires = license != null && license.LicenseExpireDate > DateTime.MinValue && license.LicenseExpireDate < DateTime.MaxValue;
        bool expired = expires && license.LicenseExpireDate.Date < DateTime.Today;
        return new ProjectLoadedResultModel
        {
            IsSuccess = !expired,
            SessionID = sessionId,
            MaxUserCount = GetMaxUsableLicenseCount(),
            InUseUserCount = GetCurrentlyInUseLicenseCount(),
            LicenseExpired = expired,
            LicenseExpirationDate = expires ? license.LicenseExpireDate.Date : DateTime.MinValue
        };
    }

    /// <summary>
    /// The user counts a client gets when it reports its project's users. The server keeps no user lists of its own, so
    /// it never asks the client to read its users again.
    /// </summary>
    public SybeNix.RuntimeClientServerShared.CommunicationModels.Users.UserListResultModel UserList(string sessionId) => new()
    {
        IsSuccess = true,
        SessionID = sessionId,
        MaxUserCount = GetMaxUsableLicenseCount(),
        InUseUserCount = GetCurrentlyInUseLicenseCount(),
        MustReloadUsers = false
    };

    public static int ReadCurrentlyInUseLicenseCount() =>
        new WindowsClientLicensingProcessor(AdminDatabaseStorageHelper.GetConnection).GetCurrentlyInUseLicenseCount();
}
