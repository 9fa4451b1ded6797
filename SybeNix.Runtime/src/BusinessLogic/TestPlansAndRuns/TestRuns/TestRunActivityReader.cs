/*
 * For each positive, distinct test run ID, finds the latest activity timestamp across two result
 * item tables. IDs are queried in batches of 200, each batch against each table, through
 * DataAccessProtector. The per-row maximum of the started, finished and modified dates is merged
 * so the later time wins. Runs with no started result row do not appear in the returned map.
 */
using System.Data;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.Data;
using Ralvenor.VoyagerLibrary.Core.Data;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
public static class TestRunActivityReader
{
    public static IReadOnlyDictionary<int, DateTime> Read(Project project, IEnumerable<int> authorizedRunIds)
    {
        var result = new Dictionary<int, DateTime>();

        // Invalid and duplicate IDs are dropped first. 450 IDs make three batches of 200, 200 and
        // 50, which means six queries.
        foreach (var runIds in authorizedRunIds.Where(id => id > 0).Distinct().Chunk(200))
        {
            // Invariant culture keeps each ID as plain digits in the IN list.
            var joinedRunIds = string.Join(",", runIds.Select(id => id.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            foreach (var tableName in new[] { "RunnableTestCaseResultItems", "RunnableTestCaseResultItemDetails" })
            {
                var table = DataAccessProtector.ProtectFunc(project, () => project.DataQuerier.ExecuteTable(
                    $"""
                    SELECT c.[TestRunID], MAX(r.[DateStarted]) AS [Started],
                        MAX(r.[DateFinished]) AS [Finished], MAX(r.[DateModified]) AS [Modified]
                        FROM [{tableName}] r INNER JOIN [RunnableTestCases] c ON c.[ID]=r.[RunnableTestCaseID]
                        WHERE c.[TestRunID] IN ({joinedRunIds}) AND r.[DateStarted] IS NOT NULL
                        GROUP BY c.[TestRunID]
                    """));

                foreach (DataRow row in table.Rows)
                {
                    var runId = Convert.ToInt32(row["TestRunID"]);
                    // A null date becomes DateTime.MinValue, and the query only returns rows with
                    // a start date, so the activity is never earlier than the latest start.
                    var activity = new[] { "Started", "Finished", "Modified" }
                        .Select(column => row[column] is DateTime value ? value : DateTime.MinValue)
                        .Max();

                    // The same run can come back from both tables, so the later of the two times
                    // is kept.
                    if (!result.TryGetValue(runId, out var current) || activity > current)
                        result[runId] = activity;
                }
            }
        }

        return result;
    }
}
