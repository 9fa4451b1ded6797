namespace RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>
/// Items carry their own source, while CollectionSource describes where the whole set came from;
/// Notes stays null when absent.
/// </summary>
public sealed record ProjectKnowledgeDataSet(
    string Entity,
    string DisplayName,
    string ProjectReference,
    IReadOnlyList<ProjectKnowledgeItem> Items,
    ProjectKnowledgeSource CollectionSource,
    IReadOnlyList<string>? Notes = null);

/// <summary>
/// Values maps field names to values, and a value may be null.
/// </summary>
public sealed record ProjectKnowledgeItem(
    IReadOnlyDictionary<string, object?> Values,
    ProjectKnowledgeSource Source,
    IReadOnlyList<ProjectKnowledgeSource>? AdditionalSources = null)
{
    /// <summary>
    /// An item of the given document type, keyed "type:id" like the data source's own items, its
    /// metadata as its values (with the id under "id" when the metadata has none).
    /// </summary>
    public ProjectKnowledgeItem(string documentType, object id, string name, string? url, IReadOnlyDictionary<string, object?> metadata)
        : this(
            metadata.ContainsKey("id") ? metadata : new Dictionary<string, object?>(metadata) { ["id"] = id },
            new ProjectKnowledgeSource($"{documentType}:{id}", name, documentType, string.Empty, $"{documentType}:{id}", url))
    {
    }

    /// <summary>The document type: the entity the item's source names, e.g. "test_result".</summary>
    public string DocumentType => Source.SourceKind;

    /// <summary>The numeric id under "id"; 0 when the item's id is not a number.</summary>
    public int SourceEntityId => Values.GetValueOrDefault("id") is { } id && id is not string && id is IConvertible
        ? Convert.ToInt32(id, System.Globalization.CultureInfo.InvariantCulture)
        : 0;

    public string? SourceEntityName => Source.DisplayName;

    /// <summary>The item's free text: its description, result notes and results obtained.</summary>
    public string TextContent => string.Join(
        Environment.NewLine,
        new[] { "description", "resultNotes", "resultsObtained" }
            .Select(name => Values.GetValueOrDefault(name) as string)
            .Where(value => !string.IsNullOrWhiteSpace(value)));

    /// <summary>
    /// The values as metadata: a missing field reads as null, integers as long (0 ids as null under
    /// the older names), and the older field names of a result (runId, runName, environmentId,
    /// testCaseName, executedAtUtc, createdAtUtc) read the values set under today's names.
    /// </summary>
    public ProjectKnowledgeMetadata Metadata => new(Values);

    /// <summary>
    /// The item's type under the older names: a planned test case is a "test_execution"; every
    /// other item keeps its document type.
    /// </summary>
    public string ItemType => DocumentType == ProjectKnowledgeEntities.PlannedTestCase ? "test_execution" : DocumentType;

    /// <summary>Items read from the project are available unless their reader marks them otherwise.</summary>
    public ProjectKnowledgeItemStatus Status { get; init; }

    public string? DocumentKind { get; init; }
    public string? RelationTargetType { get; init; }
    public string? RelationTargetId { get; init; }
    public string? RecurrenceSourceType { get; init; }
    public string? RecurrenceSourceId { get; init; }
}

/// <summary>
/// Read-only metadata view of an item's values; see <see cref="ProjectKnowledgeItem.Metadata"/>.
/// </summary>
public sealed class ProjectKnowledgeMetadata(IReadOnlyDictionary<string, object?> values)
{
    private static readonly Dictionary<string, string> OlderNames = new(StringComparer.Ordinal)
    {
        ["runId"] = "testRunId",
        ["runName"] = "testRunTitle",
        ["environmentId"] = "testEnvironmentId",
        ["environmentName"] = "testEnvironmentTitle",
        ["testCaseName"] = "testCaseTitle",
        ["executedAtUtc"] = "completedUtc",
        ["createdAtUtc"] = "startedUtc"
    };

    public object? this[string field]
    {
        get
        {
            bool older = OlderNames.TryGetValue(field, out var name) && !values.ContainsKey(field);
            object? value = values.GetValueOrDefault(older ? name! : field);
            return value switch
            {
                int number when older && number == 0 => null,
                int number => (long)number,
                long number when older && number == 0 => null,
                _ => value
            };
        }
    }
}

public sealed record ProjectKnowledgeRelationDataSet(
    string SourceEntity,
    string TargetEntity,
    IReadOnlyList<ProjectKnowledgeRelationLink> Links,
    IReadOnlyList<string>? Notes = null);

/// <summary>
/// Links pair identifiers as strings, in the order source then target.
/// </summary>
public sealed record ProjectKnowledgeRelationLink(string SourceId, string TargetId)
{
    public string Source => SourceId;
    public string Target => TargetId;

    /// <summary>The relation's type; the links read from the project carry none.</summary>
    public string? RelationType { get; init; }
}

public enum ProjectKnowledgeItemStatus
{
    Available
}
