/*
 * Runs a caller-supplied merge inside a ReleaseReviewTransaction after taking a lock on each
 * listed table. It commits only when the caller's predicate accepts the merge result. Every lock
 * is taken before merge runs, so the merge works under all of them.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

/// <summary>
/// Runs a test case merge inside one transaction that holds table locks.
/// </summary>
public static class TestCaseMergeTransaction
{
    /// <summary>
    /// Merges under persisted table locks and commits after the revision check.
    /// </summary>
    public static TResult Execute<TResult>(
        Project project,
        Func<TResult> merge,
        Func<TResult, bool> succeeded)
    {
        using ReleaseReviewTransaction transaction = new(project, quad: true);

        string[] tables =
        [
            "Users",
            "UserGroups",
            "UserMemberships",
            "ObjectPermissions",
            "Settings",
            "TestSuits",
            "TestCases",
            "TestCaseVariants",
            "TestCaseVariantValues",
            "TestCaseQuickRows",
            "TestCaseQuickCells",
            "QuickStyles",
            "QuickStyleFields",
            "Attributes",
            "Attachments",
            "RunnableTestSuits",
            "RunnableTestCases",
            "RunnableTestCaseVariants",
            "RunnableTestCaseVariantValues",
            "RunnableTestCaseQuickRows",
            "RunnableTestCaseQuickCells",
            "TestPlans",
            "TestRuns",
            "BugTrackerItems",
            "ChainElements",
            "ReqChapters",
            "ObjectComments"
        ];

        foreach (string table in tables)
        {
            if (!transaction.TryLockVistaTable(table))
            {
                // When TryLockVistaTable returns false, this SQL Server query takes a shared table
                // lock that HOLDLOCK keeps until the transaction ends.
                transaction.Value($"SELECT COUNT(*) FROM [{table}] WITH (TABLOCK,HOLDLOCK)");
            }
        }

        // The merge starts only after the whole table list has been locked.
        TResult result = merge();
        // A rejected result skips Commit but is still returned, and the using block disposes the
        // transaction when the method exits.
        if (succeeded(result))
        {
            transaction.Commit();
        }

        return result;
    }
}
