/*
 * Describes a blind-spot signal entity for the project knowledge catalog and audits whether a
 * catalog's declared entities and relationships match the adapters registered for them. The audit
 * builds case-insensitive name sets from the catalog schema and from the registrations, converts
 * relationships into "source->target" strings so both sides compare as plain text, and returns
 * four sorted difference lists. A coverage result counts as complete only when all four lists are
 * empty. Relationship keys from the catalog and from registered key records go through the same
 * Create method, so both sides use one string format.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>
/// Holds the schema of the single blind_spot_signal entity, whose fields mirror the release-risk
/// signal shape with added status, priority, threshold, limitation and next-check values, each
/// carried as a code plus a display text.
/// </summary>
internal static class ProjectKnowledgeBlindSpotCatalog
{
    /// <summary>
    /// Builds a new list on every call, with one entity definition whose only operation is List and
    /// which is marked AiSensitivity.Sensitive. Field order here is the declaration order callers
    /// receive.
    /// </summary>
    public static IReadOnlyList<ProjectKnowledgeEntityDefinition> Entities() =>
    [
        new(
            "blind_spot_signal",
            ProjectKnowledgeLocalization.BlindSpotSignals,
            [
                Field("id", ProjectKnowledgeLocalization.Id, ProjectKnowledgeFieldType.String),
                Field("contextId", ProjectKnowledgeLocalization.ReleaseRiskContextId, ProjectKnowledgeFieldType.String),
                Field("contextTitle", ProjectKnowledgeLocalization.ReleaseRiskContextTitle, ProjectKnowledgeFieldType.String),
                Field("hasExplicitContext", ProjectKnowledgeLocalization.ReleaseRiskHasExplicitContext, ProjectKnowledgeFieldType.Boolean),
                Field("definitionVersion", ProjectKnowledgeLocalization.BlindSpotDefinitionVersion, ProjectKnowledgeFieldType.String),
                Field("signalId", ProjectKnowledgeLocalization.ReleaseRiskSignalId, ProjectKnowledgeFieldType.String),
                Field("signalOrder", ProjectKnowledgeLocalization.ReleaseRiskSignalOrder, ProjectKnowledgeFieldType.Integer),
                Field("title", ProjectKnowledgeLocalization.Title, ProjectKnowledgeFieldType.String),
                Field("statusCode", ProjectKnowledgeLocalization.BlindSpotStatusCode, ProjectKnowledgeFieldType.String),
                Field("status", ProjectKnowledgeLocalization.BlindSpotStatus, ProjectKnowledgeFieldType.String),
                Field("priorityCode", ProjectKnowledgeLocalization.BlindSpotPriorityCode, ProjectKnowledgeFieldType.String),
                Field("priority", ProjectKnowledgeLocalization.BlindSpotPriority, ProjectKnowledgeFieldType.String),
                Field("canAssess", ProjectKnowledgeLocalization.ReleaseRiskCanAssess, ProjectKnowledgeFieldType.Boolean),
                Field("affectedCount", ProjectKnowledgeLocalization.ReleaseRiskAffectedCount, ProjectKnowledgeFieldType.Integer),
                Field("totalCount", ProjectKnowledgeLocalization.ReleaseRiskTotalCount, ProjectKnowledgeFieldType.Integer),
                Field("observedValue", ProjectKnowledgeLocalization.ReleaseRiskObservedValue, ProjectKnowledgeFieldType.String),
                Field("observedPercent", ProjectKnowledgeLocalization.ReleaseRiskObservedPercent, ProjectKnowledgeFieldType.Decimal),
                Field("thresholdCode", ProjectKnowledgeLocalization.BlindSpotThresholdCode, ProjectKnowledgeFieldType.String),
                Field("thresholdValue", ProjectKnowledgeLocalization.BlindSpotThresholdValue, ProjectKnowledgeFieldType.Decimal),
                Field("threshold", ProjectKnowledgeLocalization.BlindSpotThreshold, ProjectKnowledgeFieldType.String),
                Field("dataQualityCode", ProjectKnowledgeLocalization.ReleaseRiskDataQualityCode, ProjectKnowledgeFieldType.String),
                Field("dataQuality", ProjectKnowledgeLocalization.ReleaseRiskDataQuality, ProjectKnowledgeFieldType.String),
                Field("limitationCode", ProjectKnowledgeLocalization.BlindSpotLimitationCode, ProjectKnowledgeFieldType.String),
                Field("limitation", ProjectKnowledgeLocalization.ReleaseRiskLimitation, ProjectKnowledgeFieldType.String),
                Field("nextCheckCode", ProjectKnowledgeLocalization.BlindSpotNextCheckCode, ProjectKnowledgeFieldType.String),
                Field("nextCheck", ProjectKnowledgeLocalization.BlindSpotNextCheck, ProjectKnowledgeFieldType.String),
                Field("dataAsOfUtc", ProjectKnowledgeLocalization.ReleaseRiskDataAsOf, ProjectKnowledgeFieldType.DateTime),
                Field("driverType", ProjectKnowledgeLocalization.ReleaseRiskDriverType, ProjectKnowledgeFieldType.String),
                Field("driverId", ProjectKnowledgeLocalization.ReleaseRiskDriverId, ProjectKnowledgeFieldType.String),
                Field("driverTitle", ProjectKnowledgeLocalization.ReleaseRiskDriver, ProjectKnowledgeFieldType.String),
                Field("driverDetailCode", ProjectKnowledgeLocalization.BlindSpotDriverDetailCode, ProjectKnowledgeFieldType.String),
                Field("driverDetail", ProjectKnowledgeLocalization.ReleaseRiskDriverDetail, ProjectKnowledgeFieldType.String),
                Field("driverUrl", ProjectKnowledgeLocalization.ReleaseRiskDriverUrl, ProjectKnowledgeFieldType.String),
                Field("displayedDriverCount", ProjectKnowledgeLocalization.ReleaseRiskDisplayedDrivers, ProjectKnowledgeFieldType.Integer),
                Field("driversTruncated", ProjectKnowledgeLocalization.ReleaseRiskDriversTruncated, ProjectKnowledgeFieldType.Boolean),
                Field("sourceUrl", ProjectKnowledgeLocalization.SourceUrl, ProjectKnowledgeFieldType.String)
            ],
            [ProjectKnowledgeOperation.List],
            [],
            AiSensitivity.Sensitive
        )
    ];

    /// <summary>
    /// Every field in this catalog gets the same four fixed flag values (true, true, false, false),
    /// so a field needing different settings must be built with the full constructor instead of
    /// this helper.
    /// </summary>
    private static ProjectKnowledgeFieldDefinition Field(
        string name,
        string displayName,
        ProjectKnowledgeFieldType type
    ) => new(name, displayName, type, true, true, false, false);
}

/// <summary>Compares model entity and relationship declarations with centrally registered adapters.</summary>
public static class ProjectKnowledgeCapabilityCoverage
{
    /// <summary>Audits whether every declared capability is backed by a registered adapter.</summary>
    public static ProjectKnowledgeCapabilityCoverageResult Audit(
        ProjectKnowledgeCatalog catalog,
        IReadOnlyCollection<string> registeredEntities,
        IReadOnlyCollection<ProjectKnowledgeRelationshipKey> registeredRelationships
    )
    {
        // All three arguments are checked before any set is built, so a null input throws
        // ArgumentNullException rather than returning a partial result.
        ArgumentNullException.ThrowIfNull(catalog);
        ArgumentNullException.ThrowIfNull(registeredEntities);
        ArgumentNullException.ThrowIfNull(registeredRelationships);

        // Uses a case-insensitive set, so schema names that differ only in case, such as "Task"
        // and "task", collapse into one entry, and the first one added is kept.
        var declaredEntities = catalog.Schema.Entities
            .Select(entity => entity.Name)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        // Registered names are normalized the same way, so an adapter registered as "TASK" covers
        // a declared "Task".
        var adapterEntities = registeredEntities.ToHashSet(StringComparer.OrdinalIgnoreCase);

        // Flattens each entity's relationship targets into keys oriented from the declaring
        // entity. For example, entity "release" with target "blind_spot_signal" gives
        // "release->blind_spot_signal".
        var declaredRelationships = catalog.Schema.Entities
            .SelectMany(entity => entity.Relationships
                .Select(target => ProjectKnowledgeRelationshipKey.Create(entity.Name, target)))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        // Registered relationships are reduced to their Key strings, which lets them be compared
        // with the declared keys through one case-insensitive set comparison.
        var adapterRelationships = registeredRelationships
            .Select(relationship => relationship.Key)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        // Each list is a case-insensitive set difference, then sorted with ordinal comparison so
        // the output is stable. Under ordinal order, uppercase names sort before lowercase ones.
        // For example, declared {"Task", "blind_spot_signal"} against registered {"task",
        // "Sprint"} gives missing ["blind_spot_signal"] and unknown ["Sprint"]. Missing lists hold
        // declarations without an adapter, and unknown lists hold adapters without a declaration.
        return new ProjectKnowledgeCapabilityCoverageResult(
            declaredEntities.Except(adapterEntities, StringComparer.OrdinalIgnoreCase).Order(StringComparer.Ordinal).ToArray(),
            adapterEntities.Except(declaredEntities, StringComparer.OrdinalIgnoreCase).Order(StringComparer.Ordinal).ToArray(),
            declaredRelationships.Except(adapterRelationships, StringComparer.OrdinalIgnoreCase).Order(StringComparer.Ordinal).ToArray(),
            adapterRelationships.Except(declaredRelationships, StringComparer.OrdinalIgnoreCase).Order(StringComparer.Ordinal).ToArray()
        );
    }
}

/// <summary>Represents a relationship by source and target entity names.</summary>
public sealed record ProjectKnowledgeRelationshipKey(string SourceEntity, string TargetEntity)
{
    /// <summary>Stable relationship key in the same orientation as <see cref="ProjectKnowledgeEntityDefinition.Relationships"/>.</summary>
    public string Key => Create(SourceEntity, TargetEntity);

    /// <summary>Creates the canonical relationship key.</summary>
    public static string Create(string sourceEntity, string targetEntity) => sourceEntity + "->" + targetEntity;
}

/// <summary>Result from comparing declared domain capabilities with registered adapters.</summary>
public sealed record ProjectKnowledgeCapabilityCoverageResult(
    IReadOnlyList<string> MissingEntityAdapters,
    IReadOnlyList<string> UnknownEntityAdapters,
    IReadOnlyList<string> MissingRelationshipAdapters,
    IReadOnlyList<string> UnknownRelationshipAdapters
)
{
    /// <summary>True when model declarations and adapter registrations are identical.</summary>
    public bool IsComplete =>
        MissingEntityAdapters.Count == 0
        && UnknownEntityAdapters.Count == 0
        && MissingRelationshipAdapters.Count == 0
        && UnknownRelationshipAdapters.Count == 0;
}
