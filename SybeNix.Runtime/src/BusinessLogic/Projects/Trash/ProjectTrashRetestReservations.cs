/*
 * Carries the retest-creation reservations of a trashed item through the trash. Keys reads the
 * CreationKey values from the snapshot's RetestCreations table, and Keep writes those rows back
 * through the row replay with Completed set to 2. Release and ReleaseFromOrigin later delete rows
 * by key, but only rows still at Completed 2. A payload without that table makes Keys return null
 * and Keep do nothing, and Release ignores null, so callers need no checks between the steps.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Text.Json;
using Ralvenor.VoyagerLibrary.Core.Data.Abstract;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using static SybeNix.Runtime.Code.BusinessLogic.Projects.Trash.ProjectTrashRowReplay;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

internal static class ProjectTrashRetestReservations
{
    internal static string[] Keys(ProjectTrashPayload payload)
    {
        var table = FindTable(payload);
        if (table is null)
            return null;
        var key = Array.IndexOf(table.Columns, "CreationKey");
        return [.. table.Rows.Select(row => (string)row[key])];
    }

    internal static void Keep(Project project, ProjectTrashPayload payload)
    {
        var table = FindTable(payload);
        if (table is null)
            return;
        var completed = Array.IndexOf(table.Columns, "Completed");
        var active = table.Rows.Select(row =>
        {
            // Copies each row so the payload's own arrays keep their stored Completed value.
            var values = row.ToArray();
            values[completed] = 2;
            return values;
        }).ToList();
        // Replay throws unless a project transaction is active, and it also throws if a stored row
        // with the same CreationKey differs in any column, for example one whose Completed is not
        // 2.
        Replay(project, [table with { Rows = active }]);
    }

    internal static void Release(Project project, string[] keys)
    {
        if (keys is null) return;
        var database = project.DataQuerier;
        foreach (var key in keys)
            database.ExecuteNonQuery(
                "DELETE FROM [RetestCreations] WHERE [CreationKey]=@Key AND [Completed]=@Archived",
                database.CreateParameterCollection([database.CreateParameter("@Key", key), database.CreateParameter("@Archived", 2)]),
                new DataCacheInformation("RetestCreations"));
    }

    internal static void ReleaseFromOrigin(Project project, string kind, string origin)
    {
        // Only these three kinds carry reservation keys in their origin JSON, and any other kind
        // is ignored.
        if ((kind is "test-run" or "test-plan" or "planning-folder") && origin is not null)
            Release(project, JsonSerializer.Deserialize<ProjectTrashOrigin>(origin)?.RetestCreationKeys);
    }

    /// <summary>
    /// SingleOrDefault returns null when the table is absent and throws if the payload holds it
    /// twice.
    /// </summary>
    static ProjectTrashTable FindTable(ProjectTrashPayload payload) =>
        payload.Tables.SingleOrDefault(table => table.Name == "RetestCreations");
}
