using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.ReusableTestSteps;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;

/// <summary>
/// Records which stored revision, and which content hash, an object of a given type and ID was
/// created from.
/// </summary>
internal static class TestCaseRevisionOriginStore
{
    /// <summary>
    /// IDs of zero or below, a missing table and a missing row all return (null, null). DB nulls
    /// convert to empty strings.
    /// </summary>
    internal static (string RevisionID, string ContentHash) Load(Project project, string type, int id)
    {
        if (id <= 0 || !TestCaseVersionService.HasSchema(project, "TestCaseRevisionOrigins"))
        {
            return (null, null);
        }

        var row = project.DataQuerier.ExecuteRow(
            "SELECT [RevisionID],[ContentHash] FROM [TestCaseRevisionOrigins] WHERE [ObjectType]=@Type AND [ObjectID]=@ID",
            project.DataQuerier.CreateParameterCollection(
                project.DataQuerier.CreateParameter("@Type", type),
                project.DataQuerier.CreateParameter("@ID", id)));
        return row == null
            ? (null, null)
            : (Convert.ToString(row["RevisionID"]), Convert.ToString(row["ContentHash"]));
    }

    /// <summary>
    /// Maps each planned RunnableTestCases ID to the revision it came from. An entry is kept only
    /// if the revision still exists for the same TestCaseID with the same ContentHash. If either
    /// table is missing, the result is empty.
    /// </summary>
    internal static IReadOnlyDictionary<int, string> LoadPlannedRevisionIds(
        Project project,
        IEnumerable<int> plannedCaseIds,
        CancellationToken cancellationToken)
    {
        var result = new Dictionary<int, string>();
        if (!TestCaseVersionService.HasSchema(project, "TestCaseRevisionOrigins") ||
            !TestCaseVersionService.HasSchema(project, "TestCaseRevisions")) return result;
        const string table = "RunnableTestCases";
        // IDs are filtered to positive values and de-duplicated before chunking, which keeps each
        // IN list at 500 values or fewer. For example, 1,200 IDs make 3 queries of 500, 500 and
        // 200.
        foreach (var chunk in plannedCaseIds.Where(id => id > 0).Distinct().Chunk(500))
        {
            // Cancellation is checked once per chunk, so a query that has started runs to the end.
            cancellationToken.ThrowIfCancellationRequested();
            // The IDs are joined as plain text. Only ints reach this point, so the IN list holds
            // numbers only.
            var ids = string.Join(",", chunk);
            var rows = project.DataQuerier.ExecuteTable(
                "SELECT o.[ObjectID],o.[RevisionID] FROM [TestCaseRevisionOrigins] o " +
                "INNER JOIN [RunnableTestCases] c ON c.[ID]=o.[ObjectID] " +
                "INNER JOIN [TestCaseRevisions] r ON r.[ID]=o.[RevisionID] AND r.[TestCaseID]=c.[TestCaseID] AND r.[ContentHash]=o.[ContentHash] " +
                "WHERE o.[ObjectType]='" + table + "' AND o.[ObjectID] IN (" + ids + ")");
            // Rows whose RevisionID is not a "D"-format GUID, or is the empty GUID, are skipped.
            // Valid IDs are rewritten in lowercase "D" form. A duplicate ObjectID would make Add
            // throw.
            foreach (DataRow row in rows.Rows)
                if (Guid.TryParseExact(Convert.ToString(row["RevisionID"]), "D", out var id) && id != Guid.Empty)
                    result.Add(Convert.ToInt32(row["ObjectID"]), id.ToString("D"));
        }
        return result;
    }

    /// <summary>
    /// Replaces the origin row for the object. If revision is null or empty, the existing link is
    /// only removed.
    /// </summary>
    internal static void Store(Project project, string type, int id, string revision, string hash)
    {
        if (id <= 0 || !TestCaseVersionService.HasSchema(project, "TestCaseRevisionOrigins")) return;
        // A transaction is opened and committed here only when none is current for the project.
        // Otherwise the writes join the caller's transaction and are committed by the caller.
        using var scope = ReleaseReviewTransaction.Current(project) == null
            ? new ReleaseReviewTransaction(project)
            : null;
        var transaction = ReleaseReviewTransaction.Current(project);
        transaction.Execute(
            "DELETE FROM [TestCaseRevisionOrigins] WHERE [ObjectType]=@Type AND [ObjectID]=@ID",
            ("@Type", type),
            ("@ID", id));
        // The delete always runs first, so at most one origin row per type and ID is written here.
        if (!string.IsNullOrEmpty(revision))
        {
            transaction.Execute(
                "INSERT INTO [TestCaseRevisionOrigins] ([ObjectType],[ObjectID],[RevisionID],[ContentHash]) VALUES (@Type,@ID,@Revision,@Hash)",
                ("@Type", type),
                ("@ID", id),
                ("@Revision", revision),
                ("@Hash", hash));
        }
        scope?.Commit();
    }
}

/// <summary>
/// One stored version of a test case. PredecessorID links versions, and RestoredFromID is set when
/// this version came from a restore.
/// </summary>
public sealed class TestCaseRevision
{
    public string ID { get; set; } = "";
    public int TestCaseID { get; set; }
    public string PredecessorID { get; set; } = "";
    public int Number { get; set; }
    public string ContentHash { get; set; } = "";
    public string CreatedByName { get; set; } = "";
    public int CreatedByUserID { get; set; }
    public DateTime CreatedUtc { get; set; }
    public string Note { get; set; } = "";
    /// <summary>
    /// Defaults are empty rather than null, so a freshly built revision never has a null snapshot
    /// or null strings.
    /// </summary>
    public TestCaseVersionSnapshot Snapshot { get; set; } = new();
    public string OperationID { get; set; } = "";
    public string RestoredFromID { get; set; } = "";
    public bool IsBaseline { get; set; }
}

/// <summary>
/// The serialized content of a version, compared and restored as a whole.
/// </summary>
public sealed class TestCaseVersionSnapshot
{
    /// <summary>
    /// Defaults to 1 when a new snapshot is created.
    /// </summary>
    public int FormatVersion { get; set; } = 1;
    public string Title { get; set; } = "";
    public string DescriptionRaw { get; set; } = "";
    public string DescriptionHtml { get; set; } = "";
    public string TextFormat { get; set; } = "";
    public TestCaseVersionVariant[] Variants { get; set; } = System.Array.Empty<TestCaseVersionVariant>();
    public TestCaseVersionAttribute[] Attributes { get; set; } = System.Array.Empty<TestCaseVersionAttribute>();
    public TestCaseVersionAttribute[] EffectiveAttributes { get; set; } = System.Array.Empty<TestCaseVersionAttribute>();
    public TestCaseVersionAsset[] Assets { get; set; } = System.Array.Empty<TestCaseVersionAsset>();
    public string DependencyProvenance { get; set; } = "";
    public TestCaseVersionRelationship[] Dependencies { get; set; } = System.Array.Empty<TestCaseVersionRelationship>();
    public TestCaseVersionRelationship[] Requirements { get; set; } = System.Array.Empty<TestCaseVersionRelationship>();
    public string[] Tags { get; set; } = System.Array.Empty<string>();
    public int EstimatedDurationMinutes { get; set; }
    public int EstimatedDurationSeconds { get; set; }
}

public sealed class TestCaseVersionVariant
{
    public int ID { get; set; }
    public string Title { get; set; } = "";
    public string VariantValueIDs { get; set; } = "";
    public int[] ValueIDs { get; set; } = System.Array.Empty<int>();
    public bool IsPrimary { get; set; }
    public int OrderPosition { get; set; }
    public string PrerequisitesRaw { get; set; } = "";
    public string PrerequisitesHtml { get; set; } = "";
    public string StepsRaw { get; set; } = "";
    public string StepsHtml { get; set; } = "";
    public string ExpectedRaw { get; set; } = "";
    public string ExpectedHtml { get; set; } = "";
    public string EffectivePrerequisitesRaw { get; set; } = "";
    public string EffectivePrerequisitesHtml { get; set; } = "";
    public string EffectiveStepsRaw { get; set; } = "";
    public string EffectiveStepsHtml { get; set; } = "";
    public string EffectiveExpectedRaw { get; set; } = "";
    public string EffectiveExpectedHtml { get; set; } = "";
    public int ManagedTestSteps { get; set; }
    public int ManagedExpectedResults { get; set; }
    public ReusableTestStepSection[] Sections { get; set; } = System.Array.Empty<ReusableTestStepSection>();
    public TestCaseVersionAttribute[] Attributes { get; set; } = System.Array.Empty<TestCaseVersionAttribute>();
    public TestCaseVersionAttribute[] EffectiveAttributes { get; set; } = System.Array.Empty<TestCaseVersionAttribute>();
    /// <summary>
    /// This is left out of the JSON when null, so snapshots without data binding serialize without
    /// the key.
    /// </summary>
    [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public TestDataBindingSnapshot DataBinding { get; set; }
    /// <summary>
    /// This is written only when true, because false is the default for bool.
    /// </summary>
    [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore)]
    public bool DataTextMaterialized { get; set; }
}

public sealed class TestCaseVersionAttribute
{
    public int ID { get; set; }
    /// <summary>
    /// This is omitted from the JSON when 0.
    /// </summary>
    [Newtonsoft.Json.JsonProperty(DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore)]
    public int SourceAttributeID { get; set; }
    public string Name { get; set; } = "";
    public string Definition { get; set; } = "";
    public string Value { get; set; } = "";
    public string Type { get; set; } = "";
    public string Category { get; set; } = "";
    public bool Entail { get; set; }
}

public sealed class TestCaseVersionAsset
{
    public string ID { get; set; } = "";
    public string Kind { get; set; } = "";
    public string FileName { get; set; } = "";
    public string DisplayName { get; set; } = "";
    public int AttachmentType { get; set; }
    public string Remarks { get; set; } = "";
    public bool Missing { get; set; }
    public long Length { get; set; }
    public string ContentHash { get; set; } = "";
    public string ExternalLocation { get; set; } = "";
}

public sealed class TestCaseVersionAssetContent
{
    public TestCaseVersionAsset Asset { get; set; } = new();
    public byte[] Content { get; set; } = System.Array.Empty<byte>();
}

public sealed class TestCaseVersionDifference
{
    public string Field { get; set; } = "";
    public string Before { get; set; } = "";
    public string After { get; set; } = "";
}

public sealed class TestCaseVersionRestorePreview
{
    public string HeadID { get; set; } = "";
    public TestCaseVersionDifference[] Differences { get; set; } = System.Array.Empty<TestCaseVersionDifference>();
    public string[] Blockers { get; set; } = System.Array.Empty<string>();
    /// <summary>
    /// A restore is allowed only when no blocker is listed.
    /// </summary>
    public bool CanRestore => Blockers.Length == 0;
}

public sealed class TestCaseVersionException : Exception
{
    public string Code { get; }

    public TestCaseVersionException(string code)
        : base(code)
    {
        Code = code;
    }
}

public sealed class TestCaseVersionRestoreOptions
{
    /// <summary>
    /// These attribute IDs are left out when a version is restored.
    /// </summary>
    public int[] ExcludedAttributeIDs { get; set; } = System.Array.Empty<int>();
    public bool FlattenUnavailableReusableSteps { get; set; }
}

public sealed class TestCaseVersionRelationship
{
    public int ID { get; set; }
    public string Title { get; set; } = "";
    public string Rule { get; set; } = "";
}

public sealed class TestCaseVersionSetting
{
    public string Name { get; set; } = "";
    public string Value { get; set; } = "";
}
