namespace RuntimeWebMain.AI.RequirementReview;

/// <summary>Authoritative facts of the reviewed requirement-quality contract.</summary>
public static class RequirementReviewContract
{
    /// <summary>Scenario and assured document format are intentionally distinct and not derived from each other.</summary>
    public const string ScenarioId = "review/requirements-v1";
    /// <summary>WebServer acceptance marker that is never redefined by a model provider.</summary>
    public const string Version = "requirement-review/v1";
    /// <summary>Schema marker owned by the deliverable writer.</summary>
    public const string SchemaId = "garravio-requirement-review";
    /// <summary>Maximum finding count accepted and stored by WebServer.</summary>
    public const int MaximumFindings = 20;
    /// <summary>Maximum evidence sources bound to one bounded AI turn.</summary>
    public const int MaximumSources = 12;
    /// <summary>Maximum traceable source references of one finding after definite authorization.</summary>
    public const int MaximumSourceReferencesPerFinding = 6;
    /// <summary>Maximum transmitted length of one reviewed source value after value-specific classification.</summary>
    public const int MaximumDescriptionCharacters = 16000;
    /// <summary>Maximum owned content excerpt of one source after value-specific classification.</summary>
    public const int MaximumSourceContentCharacters = 16000;
}

/// <summary>Reviewed requirement finding classes. Category is decoupled from the English source's localized lens label.</summary>
public enum RequirementReviewCategory
{
    /// <summary>
    /// The schema sends these as camelCase strings in the same order, for example
    /// AcceptanceCriteria as acceptanceCriteria; a member added here must also be added to the
    /// schema enum list, or the provider can never return it.
    /// </summary>
    Clarity = 1,
    AcceptanceCriteria = 2,
    Preconditions = 3,
    ActorsAndRights = 4,
    ErrorHandling = 5,
    EdgeCase = 6,
    Testability = 7,
    Consistency = 8,
    Traceability = 9
}

/// <summary>Impact severity of a reviewed finding, not the authenticated acting user's authority.</summary>
public enum RequirementReviewSeverity
{
    /// <summary>Informational observation.</summary>
    Info = 1,
    /// <summary>Low material risk.</summary>
    Low = 2,
    /// <summary>Medium material risk.</summary>
    Medium = 3,
    /// <summary>High material risk requiring a human decision.</summary>
    High = 4
}
