/*
 * Locks a fixed set of tables inside a release review transaction, one table at a time. Each table
 * first tries a VistaDB table lock, and if that fails it uses a SQL Server query that takes a held
 * table lock.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

internal sealed class ReleaseReviewSourceLocks
{
    internal static void Acquire(ReleaseReviewTransaction transaction)
    {
        // Tables are locked in this array's order, so every call takes them in the same sequence.
        string[] tables = [
            "RunnableTestCases","RunnableTestCaseVariants","RunnableTestCaseQuickRows",
            "RunnableTestCaseQuickCells","RunnableTestCaseResultItems",
            "RunnableTestCaseResultItemDetails","RunnableTestCaseResultItemDetailCells",
            "TestSuits","TestCases","TestCaseVariants","TestCaseQuickRows","TestCaseQuickCells",
            "TestCaseDependencies","ReqDocuments","ReqChapters","ChainElements","Attributes",
            "Attachments","TestVariantValues","QuickStyleFields","TestResults","TestRuns",
            "RunnableTestSuits","TestContainers","RetestCaseOrigins","RetestVariantOrigins",
            "Settings","TestPlans","TestEnvironments","RetestRunProvenance","ObjectPermissions",
            "UserMemberships","Users","UserGroups"
        ];
        foreach (string table in tables)
        {
            // On SQL Server, TABLOCK with HOLDLOCK keeps a table-level lock until the transaction
            // ends. The count is read only to take that lock.
            if (!transaction.TryLockVistaTable(table))
                transaction.Value($"SELECT COUNT(*) FROM [{table}] WITH (TABLOCK,HOLDLOCK)");
        }
    }
}
