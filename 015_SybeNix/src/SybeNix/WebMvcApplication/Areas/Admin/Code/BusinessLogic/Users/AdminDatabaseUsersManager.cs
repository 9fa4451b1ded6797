using Dapper;
using Microsoft.Data.Sqlite;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Users;

/// <summary>
/// Counts of the server users in the admin database's [Users] table.
/// </summary>
public static class AdminDatabaseUsersManager
{
    public static int CountAllUsers()
    {
        using SqliteConnection db = AdminDatabaseStorageHelper.GetConnection();
        return db.ExecuteScalar<int>("SELECT COUNT(*) FROM [Users]");
    }

    public static int CountActiveUsers()
    {
        using SqliteConnection db = AdminDatabaseStorageHelper.GetConnection();
        return db.ExecuteScalar<int>("SELECT COUNT(*) FROM [Users] WHERE [IsActive] = 1");
    }
}
