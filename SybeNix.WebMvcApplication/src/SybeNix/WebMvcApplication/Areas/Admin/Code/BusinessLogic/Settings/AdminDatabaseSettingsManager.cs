using Dapper;
using Microsoft.Data.Sqlite;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.DatabaseStorage;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Settings;

/// <summary>
/// Named text values of the admin database's [Values] table; a missing name reads as null.
/// </summary>
public static class AdminDatabaseSettingsManager
{
    public static string GetValue(string name)
    {
        using SqliteConnection db = AdminDatabaseStorageHelper.GetConnection();
        return db.ExecuteScalar<string>("SELECT [Value] FROM [Values] WHERE [Name]=@name", new { name });
    }

    public static void SetValue(string name, string value)
    {
        using SqliteConnection db = AdminDatabaseStorageHelper.GetConnection();
        db.Execute("INSERT INTO [Values] ([Name],[Value]) VALUES (@name,@value) ON CONFLICT([Name]) DO UPDATE SET [Value]=excluded.[Value]", new { name, value });
    }
}
