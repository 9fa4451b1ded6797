/*
 * Keeps one project-wide local sign-in policy in a single-row table at ID 1, holding whether a
 * factor is required, the minimum password length and the failed-attempt limit. EnsureCreated
 * creates that table. Reads go through the project's data querier with cached data keyed by the
 * table name, and a missing row reads as no factor required plus default rules.
 * TrySetFactorRequired checks the actor, the enabling precondition and the rules inside one
 * ReleaseReviewTransaction, then inserts or updates row 1 and commits.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

using global::Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using global::Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

/// <summary>The opt-in project factor behind an explicit local sign-in boundary.</summary>
public sealed class ProjectLocalSignInPolicy
{
    private Project _project;

    /// <summary>
    /// The same name serves as the cache key for every cached read of the policy.
    /// </summary>
    internal const string Table = "ProjectLocalSignInPolicy";

    /// <summary>Create the access to the current project policy.</summary>
    public ProjectLocalSignInPolicy(Project project)
    {
        _project = project;
    }

    internal static void EnsureCreated(IAdoNetQuerier database, bool newDatabase = false)
    {
        // Passing newDatabase skips the table lookup and always issues the CREATE TABLE.
        if (newDatabase || !database.ContainsTable(Table)) {
            database.ExecuteNonQuery(
                "CREATE TABLE [ProjectLocalSignInPolicy] (\r\n    [ID] INTEGER NOT NULL PRIMARY KEY,\r\n    [FactorRequired] BIT NOT NULL,\r\n    [MinimumPasswordLength] INTEGER NOT NULL,\r\n    [MaximumFailedAttempts] INTEGER NULL\r\n)");
        }
    }

    /// <summary>Whether a factor is required for a local password sign-in.</summary>
    public bool RequiresFactor =>
        IsFactorRequired(_project.DataQuerier.ExecuteValue("SELECT [FactorRequired] FROM [ProjectLocalSignInPolicy] WHERE [ID]=1",
            new DataCacheInformation(DataCacheUsage.UseCachedData, Table)));

    /// <summary>The project's current local-password rules; defaults if no policy row exists.</summary>
    public ProjectLocalPasswordRules ReadPasswordRules()
    {
        System.Data.DataRow? row = _project.DataQuerier.ExecuteRow(
            "SELECT [MinimumPasswordLength], [MaximumFailedAttempts] FROM [ProjectLocalSignInPolicy] WHERE [ID]=1",
            new DataCacheInformation(DataCacheUsage.UseCachedData, Table));
        // With no row the rules are (10, null); a DBNull attempt limit also becomes null, which
        // IsValid accepts.
        return row is null
            ? new ProjectLocalPasswordRules(ProjectLocalPasswordRules.DefaultMinimumLength, null)
            : new ProjectLocalPasswordRules(Convert.ToInt32(row["MinimumPasswordLength"]),
                row["MaximumFailedAttempts"] is System.DBNull ? null : Convert.ToInt32(row["MaximumFailedAttempts"]));
    }

    internal static bool RequiresFactorIn(ReleaseReviewTransaction tx)
        => IsFactorRequired(tx.Value("SELECT [FactorRequired] FROM [ProjectLocalSignInPolicy] WHERE [ID]=1"));

    /// <summary>
    /// Set the factor requirement and the password rules. The caller must be an active administrator.
    /// Enabling requires that every active, non-directory local-password administrator has a local factor.
    /// All reads and writes run in one database transaction.
    /// </summary>
    public bool TrySetFactorRequired(int actorUserId, bool required,
        ProjectLocalPasswordRules? passwordRules = null)
    {
        using ReleaseReviewTransaction tx = new(_project);
        User? actor = _project.UserManager.GetUserByID(actorUserId, DataCacheUsage.UseCachedData);
        // Only an existing, active, non-null user holding the Administrator role may change the
        // policy.
        if (actor == null || !actor.IsActive || actor.IsNull ||
            !actor.HasRole(UserRole.Administrator)) {
            return false;
        }
        // The administrator factor check runs only when turning the requirement on from off.
        // Re-saving true while row 1 already holds true skips it, even if an administrator has
        // since lost a factor.
        if (required && !RequiresFactorIn(tx) && !CanRequireFactor(tx)) {
            return false;
        }
        // Without new rules the stored rules are kept, or the defaults (10, null) when no row
        // exists.
        ProjectLocalPasswordRules rules = passwordRules ?? ReadPasswordRules();
        if (!rules.IsValid) {
            return false;
        }
        var policyParameters = new (string, object)[]
        {
            ("@Required", required), ("@Length", rules.MinimumPasswordLength),
            ("@Attempts", rules.MaximumFailedAttempts),
        };
        // Row 1 is created on the first save and updated on every later save.
        if (tx.Value("SELECT [ID] FROM [ProjectLocalSignInPolicy] WHERE [ID]=1") is null) {
            tx.Execute(
                "INSERT INTO [ProjectLocalSignInPolicy] ([ID], [FactorRequired], [MinimumPasswordLength], [MaximumFailedAttempts])\r\nVALUES (1, @Required, @Length, @Attempts)",
                policyParameters);
        }
        else {
            tx.Execute(
                "UPDATE [ProjectLocalSignInPolicy] SET [FactorRequired]=@Required,\r\n    [MinimumPasswordLength]=@Length, [MaximumFailedAttempts]=@Attempts WHERE [ID]=1",
                policyParameters);
        }
        // Each early return comes before any write.
        tx.Commit();
        return true;
    }

    /// <summary>
    /// Enabling is allowed only when there is at least one active, non-directory administrator with
    /// a local password, and every such administrator has a non-empty UniqueID and a matching
    /// ProjectLocalFactors row. The lookup uses the UniqueID's hyphenated "D" form. Disabled user
    /// management always returns false.
    /// </summary>
    private bool CanRequireFactor(ReleaseReviewTransaction tx)
    {
        if (_project.Settings.IsUserManagementDisabled) {
            return false;
        }
        User[] administrators = _project.UserManager.GetAllUsers(DataCacheUsage.UseCachedData)
            .Where(user => user.IsActive && !user.IsLdapUser && user.HasRole(UserRole.Administrator)
                && user.HasLocalPassword).ToArray();
        return administrators.Length > 0 && administrators.All(user =>
            user.UniqueID != Guid.Empty && tx.Value(
                "SELECT [UserKey] FROM [ProjectLocalFactors] WHERE [UserKey]=@User",
                ("@User", user.UniqueID.ToString("D"))) is not null);
    }

    /// <summary>
    /// Null or DBNull counts as not required; any other value goes through Convert.ToBoolean.
    /// </summary>
    private static bool IsFactorRequired(object? value)
        => value is not null && value is not System.DBNull && Convert.ToBoolean(value);
}
