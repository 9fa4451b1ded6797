using System;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

/// <summary>
/// Reserves all persisted tables read by test case revision checks.
/// </summary>
public sealed class TestCaseMutationScope: IDisposable
{
    readonly ReleaseReviewTransaction transaction;

    /// <summary>
    /// Opens the transaction and holds locks on every table read by a merge.
    /// </summary>
    public TestCaseMutationScope(Projects.Project project)
    {
        this.transaction = new(project);

        try
        {
            // Every table a revision check reads must be listed here; a table left out can change
            // under the scope before Complete.
            string[] tables =
            {
                "Users",
                "UserGroups",
                "UserMemberships",
                "ObjectPermissions",
                "TestSuits",
                "TestCases",
                "TestCaseVariants",
                "TestCaseVariantValues",
                "TestCaseQuickRows",
                "TestCaseQuickCells",
                "TestVariants",
                "TestVariantValues",
                "QuickStyleFields",
                "Settings"
            };

            foreach (string table in tables)
            {
                // When no Vista table lock is taken, a table-level lock held until the transaction
                // ends is taken through a query instead.
                if (!this.transaction.TryLockVistaTable(table))
                {
                    this.transaction.Value(
                        $"SELECT COUNT(*) FROM [{table}] WITH (TABLOCK,HOLDLOCK)"
                    );
                }
            }
        }
        catch (Exception first)
        {
            try { this.transaction.Dispose(); }
            catch (Exception second) { throw new AggregateException("Test case transaction initialization cleanup failed.", first, second); }
            // The original exception is rethrown with its stack trace once cleanup has succeeded.
            throw;
        }
    }

    /// <summary>
    /// Commits the transaction.
    /// </summary>
    public void Complete() => this.transaction.Commit();

    /// <summary>
    /// Disposes the transaction.
    /// </summary>
    public void Dispose() => this.transaction.Dispose();
}
