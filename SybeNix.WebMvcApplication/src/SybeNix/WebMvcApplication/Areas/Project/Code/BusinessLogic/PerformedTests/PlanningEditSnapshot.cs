/*
 * Loads a test plan or test run header row straight from the database, together with a snapshot
 * used to detect conflicting edits. The snapshot's fingerprint is a SHA-256 hash over selected
 * header columns, the element's attributes and a fixed set of shared element settings, so a change
 * to any of them changes the value. A caller compares the fingerprint it holds with Matches and,
 * on a mismatch, can send AsConflictResponse, which also reports who saved last and when.
 */
using System;
using System.Text.Json;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    using System.Data;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using Ralvenor.VoyagerLibrary.Core.Data.Caching;
    using SybeNix.Runtime.Code.BusinessLogic.Projects;
    using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
    using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
    using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
    using SybeNix.RuntimeClientServerShared;
    using SybeNix.WebMvcApplication;

    internal sealed record PlanningEditSnapshot(
        string? ExpectedEditFingerprint,
        string? ModifiedBy,
        DateTime? ModifiedAt)
    {
        /// <summary>
        /// Nests the three values under a "context" property; the inner member names come from the
        /// record's property names.
        /// </summary>
        public object AsConflictResponse()
        {
            return new
            {
                context = new
                {
                    ExpectedEditFingerprint,
                    ModifiedBy,
                    ModifiedAt,
                },
            };
        }

        public bool Matches(string? expected)
        {
            // A null or empty expected value never matches, even when the stored fingerprint is
            // also null.
            return !string.IsNullOrEmpty(expected) &&
                   string.Equals(ExpectedEditFingerprint, expected, StringComparison.Ordinal);
        }
    }

    internal static class PlanningEditState
    {
        /// <summary>
        /// Column order is part of the hashed data, so reordering or adding names here changes
        /// every fingerprint.
        /// </summary>
        private static readonly string[] PlanColumns =
        {
            nameof(TestPlan.UniqueID), nameof(TestPlan.Name), nameof(TestPlan.Description), nameof(TestPlan.DescriptionRaw),
        };

        private static readonly string[] RunColumns =
        {
            nameof(TestRun.UniqueID), nameof(TestRun.Name), nameof(TestRun.TestEnvironmentID), nameof(TestRun.State),
            nameof(TestRun.DateStarted), nameof(TestRun.DateFinished), nameof(TestRun.ValidFrom), nameof(TestRun.ValidTo),
        };

        /// <summary>
        /// Columns absent from the Attributes table are hashed as null by ReadFields rather than
        /// failing.
        /// </summary>
        private static readonly string[] AttributeColumns =
        {
            "ID", "AttributeStyleFieldID", "UICategoryName", "Name", "Value", "Entail",
        };

        /// <summary>
        /// Returns (null, null) when no TestPlans row has this id.
        /// </summary>
        public static (TestPlan? Plan, PlanningEditSnapshot? State) ReadPlan(Project project, int id)
        {
            var row = ReadHeader(project, "TestPlans", id);
            return row == null
                ? (null, null)
                : (project.TestPlanManager.LoadObjectFromRow<TestPlan>(row),
                    ReadState(project, row, "TestPlans", "TestPlan", id,
                        PlanColumns));
        }

        public static (TestRun? Run, PlanningEditSnapshot? State) ReadRun(Project project, int id)
        {
            var row = ReadHeader(project, "TestRuns", id);
            return row == null
                ? (null, null)
                : (project.TestRunManager.LoadObjectFromRow<TestRun>(row),
                    ReadState(project, row, "TestRuns", "TestRun", id,
                        RunColumns));
        }

        private static DataRow? ReadHeader(Project project, string table, int id)
        {
            var querier = project.DataQuerier;
            // The header read bypasses the cache so the hash and the loaded object come from the
            // current row.
            return querier.ExecuteRow($"SELECT * FROM [{table}] WHERE [ID]=@id",
                querier.CreateParameterCollection(querier.CreateParameter("@id", id)),
                new DataCacheInformation(DataCacheUsage.Ignore, table));
        }

        private static PlanningEditSnapshot ReadState(Project project, DataRow header, string table, string scope,
            int id, string[] fields)
        {
            var querier = project.DataQuerier;
            // Attribute and setting caches are cleared first, so the cached reads below reload
            // from the database.
            if (querier.CacheManager != null)
            {
                querier.CacheManager.InvalidateData(new List<string>
                {
                    nameof(DBObjectTypes.Attributes), nameof(DBObjectTypes.Settings),
                });
            }

            // Ordering by ID keeps the array order, and so the fingerprint, stable between reads.
            var attributes = querier
                .ExecuteTable(
                    "SELECT * FROM [Attributes] WHERE [ObjectType]=@type AND [ObjectID]=@id ORDER BY [ID]",
                    querier.CreateParameterCollection(querier.CreateParameter("@type", table),
                        querier.CreateParameter("@id", id)),
                    new DataCacheInformation(DataCacheUsage.Use, nameof(DBObjectTypes.Attributes))).Rows
                .Cast<DataRow>().ToArray();
            // Only settings with no user or computer name and one of these five names count;
            // attributes use the plural table name as ObjectType while settings use the singular
            // scope name.
            var settings = querier.ExecuteTable("""
                SELECT [Name],[Value] FROM [Settings] WHERE [Scope]=@scope AND [ScopeElementID]=@id
                    AND ([UserName] IS NULL OR [UserName]='') AND ([ComputerName] IS NULL OR [ComputerName]='')
                    AND [Name] IN ('DefaultAttributeStyleForChildElements','AllowAllEnvironments','AllowedEnvironmentNames','BugTracker-ProjectID','BugTracker-AdvancedSettings')
                ORDER BY [Name]
                """,
                querier.CreateParameterCollection(
                    querier.CreateParameter("@scope", scope),
                    querier.CreateParameter("@id", id)),
                new DataCacheInformation(DataCacheUsage.Use, nameof(DBObjectTypes.Settings))).Rows.Cast<DataRow>()
                .ToArray();
            // Hashed layout: table name, id, header values, then one value array per attribute row
            // and per setting row.
            var material = new object[]
            {
                table, id, ReadFields(header, fields), attributes.Select(row => ReadFields(row, AttributeColumns)).ToArray(),
                settings.Select(row => ReadFields(row, ["Name", "Value"])).ToArray(),
            };
            // 32 hash bytes become 64 uppercase hex characters, which Matches compares ordinally.
            var fingerprint = Convert.ToHexString(SHA256.HashData(JsonSerializer.SerializeToUtf8Bytes(material)));
            // Appending the header keeps the sequence non-empty. MaxBy takes the latest
            // DateModified, and on a tie the earlier element, an attribute before the header.
            // Example: header 10:00, attribute 10:05 gives the attribute row.
            var effective = attributes.Append(header).MaxBy(GetDate)!;
            var login = effective.Table.Columns.Contains("UserSamNameModified")
                ? effective["UserSamNameModified"] as string
                : null;
            var user = string.IsNullOrEmpty(login)
                ? null
                : project.UserManager.GetUserBySamName(login, DataCacheUsage.Default);
            var saved = GetDate(effective);
            return new PlanningEditSnapshot(fingerprint,
                user != null && user.ID > 0 ? user.NameIntelli : null,
                saved == DateTime.MinValue ? null : saved.ToUniversalTime());
        }

        /// <summary>
        /// Rows without a DateModified column or with a non-date value sort as DateTime.MinValue.
        /// </summary>
        private static DateTime GetDate(DataRow row) => row.Table.Columns.Contains("DateModified") && 
                                                        row["DateModified"] is DateTime date
            ? date
            : DateTime.MinValue;

        /// <summary>
        /// Missing columns and DBNull both become null, so the result always has one entry per
        /// requested field.
        /// </summary>
        private static object[] ReadFields(DataRow row, string[] fields) => fields
            .Select(column => row.Table.Columns.Contains(column) && row[column] is not DBNull
                ? row[column]
                : null)
            .ToArray();
    }
}
