namespace RuntimeWebMain.AI.TestDesign;

/// <summary>Exact inputs and deterministic limits of the test-design data contract.</summary>
public static class TestDesignContract
{
    /// <summary>Deterministic validation scenario.</summary>
    public const string ScenarioId = "design/test-data-v1";
    /// <summary>WebServer acceptance marker.</summary>
    public const string Version = "test-design-data/v1";
    /// <summary>Deliverable format ID written by the matching writer.</summary>
    public const string SchemaId = "garravio-test-design-data";
    /// <summary>Maximum variable count in one proposal.</summary>
    public const int MaximumVariables = 8;
    /// <summary>Maximum cumulative classification count.</summary>
    public const int MaximumClasses = 48;
    /// <summary>Maximum classifications per variable.</summary>
    public const int MaximumClassesPerVariable = 12;
    /// <summary>Maximum cumulative valid/invalid data-sets.</summary>
    public const int MaximumDataSets = 24;
    /// <summary>Maximum concrete values per textual classification.</summary>
    public const int MaximumValuesPerClass = 8;
    /// <summary>Maximum existing source references bound to one advisory turn.</summary>
    public const int MaximumSources = 12;
    /// <summary>Maximum confirmed references that may influence a proposal.</summary>
    public const int MaximumSourceReferences = 6;
    /// <summary>Maximum transmitted value length of one governed source after classification.</summary>
    public const int MaximumSourceContentCharacters = 16000;
}

/// <summary>Validity label of an equivalence class only.</summary>
public enum TestDesignClassKind
{
    /// <summary>
    /// Labels an equivalence class, whereas TestDesignExpectedValidity labels a data-set; the two
    /// are kept as separate types even though the values match.
    /// </summary>
    Valid = 1,
    Invalid = 2
}

/// <summary>Authoritative classification label of a data-set produced by the matching classes.</summary>
public enum TestDesignExpectedValidity
{
    /// <summary>
    /// Must agree with the kinds of the classes that produce the data-set; the shared numbering
    /// does not make the two enums interchangeable.
    /// </summary>
    Valid = 1,
    Invalid = 2
}

/// <summary>Primary design technique. A boundary value is not also claimed as an equivalence class.</summary>
public enum TestDesignTechnique
{
    /// <summary>
    /// A variable uses one primary technique, so a boundary value is never counted again as a
    /// partition.
    /// </summary>
    BoundaryValue = 1,
    EquivalencePartition = 2
}

/// <summary>Closed domain of one proposed variable.</summary>
public enum TestDesignDataType
{
    /// <summary>
    /// Closed domain: values start at 1, and no other data type is accepted for a proposed
    /// variable.
    /// </summary>
    Integer = 1,
    Decimal = 2,
    Date = 3,
    Text = 4,
    Boolean = 5,
    Enumeration = 6
}
