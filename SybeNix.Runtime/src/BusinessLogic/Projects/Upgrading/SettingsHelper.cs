/*
 * Normalizes the scope values in the Settings table, then removes duplicate settings, keeping the
 * lowest ID in each group.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading
{
    using Ralvenor.VoyagerLibrary.Core.Data.Abstract;

    public static class SettingsHelper
    {
        /// <summary>
        /// Order matters: the scope rewrites run first, so rows that differed only by
        /// 'RuntimeType', NULL or a nonzero ScopeElementID fall into one group; for example IDs 3
        /// (Scope NULL) and 9 ('Project') become equal, and ID 9 is deleted.
        /// </summary>
        public static void CleanupSettings(IAdoNetQuerier querier, bool isVistaDB)
        {
            var q1 = $@"UPDATE [dbo].[Settings]
                SET [Scope] = 'Project' WHERE [Scope] = 'RuntimeType'";
            querier.ExecuteNonQuery(q1);

            var q2 = $@"UPDATE [dbo].[Settings]
                SET [Scope] = 'Project' WHERE [Scope] IS NULL";
            querier.ExecuteNonQuery(q2);

            var q3 = $@"UPDATE [dbo].[Settings]
                SET [ScopeElementID] = 0 WHERE [Scope] = 'Project'
                    AND ([ScopeElementID] IS NULL OR [ScopeElementID] <> 0)";
            querier.ExecuteNonQuery(q3);

            // Both variants keep MIN(ID) per group; the VistaDB one only wraps the subquery in a
            // derived table.
            var q8 = isVistaDB
                ? $@"DELETE FROM dbo.Settings
                    WHERE [ID] NOT IN
                    (SELECT * FROM
                    (SELECT MIN(X.[ID]) AS [ToDelete]
                        FROM dbo.Settings As X
                        GROUP BY x.[Name], x.UserName, x.ComputerName, x.Category, x.Scope, x.ScopeElementID))
                    "
                : $@"DELETE FROM dbo.Settings
                    WHERE [ID] NOT IN
                    (SELECT MIN(X.[ID]) AS [ToDelete]
                    FROM dbo.Settings As X
                    GROUP BY x.[Name], x.UserName, x.ComputerName, x.Category, x.Scope, x.ScopeElementID)
                    ";
            querier.ExecuteNonQuery(q8);
        }
    }
}
