/*
 * Reads, clears and replaces a user's rows in the Settings table whose Scope is 'Project', using
 * Dapper on a connection the caller supplies. A read folds the returned name/value rows into a
 * dictionary. A write deletes all of the user's project rows first and then inserts one row per
 * dictionary entry, so it replaces the whole set rather than merging. The delete and the insert
 * run as two separate commands.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using MoreLinq;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Users;

public static class ProjectUserSettingsExtensions
{
    public static Dictionary<string, string> GetUserProjectSettings(
        this IDbConnection conn,
        string userName
    )
    {
        IEnumerable<NameValue> nameValues = conn.Query<NameValue>(@"SELECT [Name], [Value] 
                    FROM [Settings] 
                    WHERE [Scope] = 'Project' AND [UserName] = @P1",
            new { P1 = userName }
        );

        var result = new Dictionary<string, string>();

        // If the query returns the same Name twice, the indexer assignment lets the later row
        // overwrite the earlier one instead of throwing, as Add would.
        nameValues.ForEach(pair =>
        {
            result[pair.Name] = pair.Value;
        });

        return result;
    }

    public static void RemoveUserProjectSettings(
        this IDbConnection conn,
        string userName
    )
    {
        conn.Execute(@"DELETE FROM [Settings] 
                WHERE [Scope] = 'Project' AND [UserName] = @P1",
            new { P1 = userName }
        );
    }

    public static void SetUserProjectSettingsValues(
        this IDbConnection conn,
        string userName,
        Dictionary<string, string> values
    )
    {
        conn.RemoveUserProjectSettings(userName);

        // A null or empty dictionary leaves the user with no project settings, because the delete
        // has already run.
        if (values != null && values.Count > 0)
        {
            // Passing a list of parameter objects makes Dapper run the INSERT once per entry.
            conn.Execute(@"INSERT INTO [Settings] ([Scope], [UserName], [Name], [Value])
                    VALUES ('Project', @UserName, @Key, @Value)",
                values.Select(pair => new { UserName = userName, pair.Key, pair.Value }).ToList()
            );
        }
    }

    private sealed class NameValue
    {
        public string Name { get; set; } = null!;

        public string Value { get; set; } = null!;
    }
}
