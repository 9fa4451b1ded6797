/*
 * Looks up and updates rows in the Users table through Dapper extension methods on a connection.
 * GetUserBySamName returns the first row matching the SAM name, or null when nothing matches or
 * the name is null or empty. StoreLastLogin writes only the LastLogin column of the row with the
 * user's ID.
 */
using System.Data;
using Dapper;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Users;

public static class UsersExtensions
{
    public static SybeNix.RuntimeClientServerShared.DatabaseModels.User? GetUserBySamName(this IDbConnection conn, string samName)
    {
        if (!string.IsNullOrEmpty(samName))
        {
            return conn.QueryFirstOrDefault<SybeNix.RuntimeClientServerShared.DatabaseModels.User>(
                sql: "SELECT * FROM [Users] WHERE [SamName] = @P1",
                param: new { P1 = samName }
            );
        }

        return null;
    }

    public static void StoreLastLogin(this IDbConnection conn, SybeNix.RuntimeClientServerShared.DatabaseModels.User user)
    {
        conn.Execute(
            sql: "UPDATE [Users] SET [LastLogin] = @d WHERE [ID] = @id",
            param: new
            {
                d = user.LastLogin,
                id = user.ID,
            }
        );
    }
}
