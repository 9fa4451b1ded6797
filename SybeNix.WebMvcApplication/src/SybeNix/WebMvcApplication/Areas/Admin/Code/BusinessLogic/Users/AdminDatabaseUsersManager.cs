using Dapper;
using Microsoft.Data.Sqlite;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Users;

/// <summary>
/// The server users in the admin database's [Users] table: counts, the list of the admin users page
/// and its edits.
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

    public static IReadOnlyList<AdminUserInListViewModel> GetAllUsers()
    {
        using SqliteConnection db = AdminDatabaseStorageHelper.GetConnection();
        return db.Query<AdminUserInListViewModel>("SELECT * FROM [Users] ORDER BY [Name], [SamName]").ToArray();
    }

    public static AdminUserInListViewModel? GetUser(int id)
    {
        using SqliteConnection db = AdminDatabaseStorageHelper.GetConnection();
        return db.QueryFirstOrDefault<AdminUserInListViewModel>("SELECT * FROM [Users] WHERE [Id] = @id", new { id });
    }

    /// <summary>
    /// Adds the user when its ID is 0, else changes the user of that ID; answers the user's ID, or 0
    /// when no user has that ID.
    /// </summary>
    public static int SaveUser(AdminUserEditRequest user)
    {
        using SqliteConnection db = AdminDatabaseStorageHelper.GetConnection();
        var values = new { user.Id, user.Name, user.SamName, user.Domain, user.EMail, user.IsActive, TimeStamp = DateTime.Now };
        if (user.Id <= 0)
            return db.ExecuteScalar<int>("""
                INSERT INTO [Users] ([Name], [SamName], [Domain], [EMail], [IsActive], [TimeStamp])
                VALUES (@Name, @SamName, @Domain, @EMail, @IsActive, @TimeStamp);
                SELECT last_insert_rowid();
                """, values);
        return db.Execute("""
            UPDATE [Users] SET [Name] = @Name, [SamName] = @SamName, [Domain] = @Domain, [EMail] = @EMail,
                [IsActive] = @IsActive, [TimeStamp] = @TimeStamp
            WHERE [Id] = @Id
            """, values) == 1 ? user.Id : 0;
    }

    public static bool DeleteUser(int id)
    {
        using SqliteConnection db = AdminDatabaseStorageHelper.GetConnection();
        return db.Execute("DELETE FROM [Users] WHERE [Id] = @id", new { id }) == 1;
    }
}
