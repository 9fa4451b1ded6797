namespace RuntimeWebMain.AI.ProjectKnowledge;

/// <summary>
/// Repräsentiert das Ergebnis einer Prüfung gegen den statischen Projektdatenkatalog.
/// </summary>
/// <param name="IsValid">
/// Gibt an, ob der geprüfte Plan oder Wert zulässig ist.
/// </param>
/// <param name="Errors">
/// Enthält die Fehlermeldungen der nach Prüffolge geordneten Verletzungen.
/// </param>
public sealed record ProjectKnowledgeValidationResult(bool IsValid, IReadOnlyList<string> Errors)
{
    /// <summary>
    /// Valid results carry an empty error list, never null.
    /// </summary>
    public static ProjectKnowledgeValidationResult Valid() => new(true, Array.Empty<string>());
    public static ProjectKnowledgeValidationResult Invalid(string error) => new(false, [error]);
}

public static class ProjectKnowledgeContract
{
    /// <summary>
    /// Version strings compare ordinally, so case and spacing must match exactly.
    /// </summary>
    public const string QueryVersion = "project-knowledge-query/v1";
    public const string QueryVersionV2 = "project-knowledge-query/v2";
    /// <summary>
    /// Limits the validator enforces; relations count per step, rows per step bound each step's
    /// Limit.
    /// </summary>
    public const int MaximumSteps = 4;
    public const int MaximumRowsPerStep = 200;
    public const int MaximumSearchTextLength = 500;
    /// <summary>
    /// Each step may reference at most two distinct target entities.
    /// </summary>
    public const int MaximumRelationsPerStep = 2;

    /// <summary>
    /// Prüft, ob eine Versionskennung von diesem Vertrag unterstützt wird.
    /// </summary>
    /// <param name="version">
    /// Identifiziert die Plan-Version des anliegenden Abfragedokuments.
    /// </param>
    /// <returns>
    /// Gibt an, ob die Version in den unterstützten Versionen dieses Vertrags enthalten ist.
    /// </returns>
    public static bool IsSupportedVersion(string version)
        => string.Equals(version, QueryVersion, StringComparison.Ordinal)
        || string.Equals(version, QueryVersionV2, StringComparison.Ordinal);
}

/// <summary>
/// Enthält eine versionierte Menge sequentieller Lesebefehle.
/// </summary>
/// <param name="Version">
/// Enthält die Versionskennung des Plans.
/// </param>
/// <param name="Steps">
/// Enthält die durch den Plan angeforderten Lesebefehle.
/// </param>
public sealed record ProjectKnowledgeQueryPlan(string Version, IReadOnlyList<ProjectKnowledgeQueryStep> Steps);
