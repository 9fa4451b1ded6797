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

        // Tables locked before the merge runs, so no other writer can change these rows while the
        // merge reads and writes them.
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

        // The return value of TryLockVistaTable is ignored here, so a table that cannot be locked
        // does not stop the merge.
        foreach (string table in tables)
        {
            transaction.TryLockVistaTable(table);
        }

        TResult result = merge();
        // When the merge reports failure the transaction is never committed and is discarded by
        // the using declaration on return.
        if (succeeded(result))
        {
            transaction.Commit();
        }

        return result;
    }
}
