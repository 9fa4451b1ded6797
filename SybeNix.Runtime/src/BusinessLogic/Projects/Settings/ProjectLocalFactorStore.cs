/*
 * Stores one factor row per user in the ProjectLocalFactors table, keyed by the user GUID in "D"
 * form, and guards changes with a revision GUID. Every write runs in its own
 * ReleaseReviewTransaction and commits only when it gets that far. Replace and remove must present
 * the state they read and succeed only if exactly one row still has that revision. Enrolment and
 * removal are refused whenever ProjectLocalSignInPolicy.RequiresFactorIn returns true for the
 * transaction.
 */
using System.Data;
using System.Data.Common;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

public sealed class ProjectLocalFactorStore(Project project)
{
    internal const string Table = "ProjectLocalFactors";

    internal static void EnsureCreated(IAdoNetQuerier database, bool newDatabase = false)
    {
        // Returns only when the table already exists and newDatabase is false; with newDatabase
        // true the table is created without checking.
        if (!(newDatabase || !database.ContainsTable(Table)))
        {
            return;
        }

        database.ExecuteNonQuery(@"CREATE TABLE [" + Table + @"] (
    [UserKey] NVARCHAR(36) NOT NULL PRIMARY KEY,
    [Revision] NVARCHAR(36) NOT NULL,
    [ProtectedSeed] NVARCHAR(512) NOT NULL,
    [LastStep] BIGINT NOT NULL,
    [RecoveryHashes] NVARCHAR(1024) NOT NULL
)");
    }

    public bool HasEnrollments()
    {
        // A string UserKey means at least one row exists; null or any other result gives false.
        return project.DataQuerier.ExecuteValue(
            "SELECT TOP 1 [UserKey] FROM [" + Table + "]",
            new DataCacheInformation(DataCacheUsage.CacheOnThisClient, Table)) is string;
    }

    public ProjectLocalFactorState? Read(Guid userKey)
    {
        string user = FormatUserKey(userKey);
        IAdoNetQuerier querier = project.DataQuerier;
        DataTable table = querier.ExecuteTable(@"SELECT [Revision], [ProtectedSeed], [LastStep], [RecoveryHashes]
FROM [" + Table + @"] WHERE [UserKey]=@User",
            querier.CreateParameterCollection(querier.CreateParameter("@User", user)),
            new DataCacheInformation(DataCacheUsage.CacheOnThisClient, Table));

        // No row for this user gives null rather than an exception.
        if (table.Rows.Count == 0)
        {
            return null;
        }

        DataRow row = table.Rows[0];
        return new ProjectLocalFactorState(
            Guid.Parse((string)row["Revision"]), (string)row["ProtectedSeed"],
            Convert.ToInt64(row["LastStep"]), (string)row["RecoveryHashes"]);
    }

    public bool TryEnroll(Guid userKey, string protectedSeed, long lastStep, string recoveryHashes)
    {
        string user = FormatUserKey(userKey);
        using var transaction = new ReleaseReviewTransaction(project);
        // Fails without inserting when the policy check is true or the user already has a row; the
        // transaction is then disposed uncommitted.
        if (ProjectLocalSignInPolicy.RequiresFactorIn(transaction) ||
            transaction.Value($"SELECT [UserKey] FROM [{Table}] WHERE [UserKey]=@User", ("@User", user)) is not null)
        {
            return false;
        }

        transaction.Execute($@"INSERT INTO [{Table}] ([UserKey], [Revision], [ProtectedSeed], [LastStep], [RecoveryHashes])
VALUES (@User, @Revision, @Seed, @Step, @Hashes)",
            ("@User", user), ("@Revision", Guid.NewGuid().ToString("D")), ("@Seed", protectedSeed),
            ("@Step", lastStep), ("@Hashes", recoveryHashes));
        transaction.Commit();
        return true;
    }

    /// <summary>
    /// Optimistic update: if another change has given the row a new revision since original was
    /// read, no row matches and false is returned. No policy check is made here.
    /// </summary>
    public bool TryReplace(Guid userKey, ProjectLocalFactorState original, string protectedSeed,
        long lastStep, string recoveryHashes)
    {
        return Change($@"UPDATE [{Table}]
SET [Revision]=@NextRevision, [ProtectedSeed]=@Seed, [LastStep]=@Step, [RecoveryHashes]=@Hashes
WHERE [UserKey]=@User AND [Revision]=@Revision",
            ("@User", FormatUserKey(userKey)), ("@Revision", original.Revision.ToString("D")),
            ("@NextRevision", Guid.NewGuid().ToString("D")), ("@Seed", protectedSeed),
            ("@Step", lastStep), ("@Hashes", recoveryHashes));
    }

    public bool TryRemove(Guid userKey, ProjectLocalFactorState original)
    {
        using var transaction = new ReleaseReviewTransaction(project);
        if (ProjectLocalSignInPolicy.RequiresFactorIn(transaction))
        {
            return false;
        }

        using DbCommand command = transaction.Command($"DELETE FROM [{Table}] WHERE [UserKey]=@User AND [Revision]=@Revision",
            ("@User", FormatUserKey(userKey)), ("@Revision", original.Revision.ToString("D")));
        int affected = command.ExecuteNonQuery();
        // The commit follows even when no row matched; the result reports whether exactly one row
        // was deleted.
        transaction.Commit();
        return affected == 1;
    }

    private bool Change(string sql, params ValueTuple<string, object?>[] parameters)
    {
        using var transaction = new ReleaseReviewTransaction(project);
        using DbCommand command = transaction.Command(sql, parameters);
        int affected = command.ExecuteNonQuery();
        transaction.Commit();
        return affected == 1;
    }

    /// <summary>
    /// Guid.Empty is rejected; other keys become 36-character strings, matching the NVARCHAR(36)
    /// column.
    /// </summary>
    private static string FormatUserKey(Guid userKey)
    {
        return userKey == Guid.Empty
            ? throw new ArgumentException("Factor storage requires a stable user identity.", nameof(userKey))
            : userKey.ToString("D");
    }
}
