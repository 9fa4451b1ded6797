namespace RuntimeWebMain.AI.TestCaseReview;

/// <summary>Authoritative inputs and bounds of the reviewed contract. Scenario and format have no derivation relation.</summary>
public static class TestCaseReviewContract
{
    /// <summary>Fixed scenario identifier; never derived from the assured-document format identifier.</summary>
    public const string ScenarioId = "review/tests-v1";
    /// <summary>Fixed WebServer acceptance version of the finding payload.</summary>
    public const string Version = "test-case-review/v1";
    /// <summary>Deliverable format ID written by the matching writer.</summary>
    public const string SchemaId = "garravio-test-case-review";
    /// <summary>Maximum finding count accepted by WebServer.</summary>
    public const int MaximumFindings = 20;
    /// <summary>Maximum evidence sources bound to one test review turn.</summary>
    public const int MaximumSources = 16;
    /// <summary>Maximum traceable source references of one finding after definite authorization.</summary>
    public const int MaximumSourceReferencesPerFinding = 8;
    /// <summary>Maximum transmitted length of one review source value after value-specific classification.</summary>
    public const int MaximumDescriptionCharacters = 8000;
    /// <summary>Maximum owned content excerpt of one review source after value-specific classification.</summary>
    public const int MaximumSourceContentCharacters = 16000;
    /// <summary>Maximum aggregate transmitted evidence value during classification.</summary>
    public const int MaximumInputCharacters = 64000;
}

/// <summary>Reviewed test-quality finding classes. Category is decoupled from the English source's localized lens label.</summary>
public enum TestCaseReviewCategory
{
    /// <summary>
    /// Mirrors the schema category list in the same order and camelCase spelling, for example
    /// DuplicateSimilarity as duplicateSimilarity; add new members in both places.
    /// </summary>
    Clarity = 1,
    Preconditions = 2,
    Steps = 3,
    ExpectedResults = 4,
    TestData = 5,
    EdgeCase = 6,
    VariantCoverage = 7,
    Traceability = 8,
    Dependencies = 9,
    Maintainability = 10,
    DuplicateSimilarity = 11,
    Staleness = 12,
    RegressionSuitability = 13,
    Reuse = 14,
    AutomationReadiness = 15
}

/// <summary>Impact severity of a reviewed finding, not an authorization claim by the acting user.</summary>
public enum TestCaseReviewSeverity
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
