
/*
 * Holds the data of a generated test design as init-only objects: variables with their
 * constraints, equivalence classes per variable, and data sets whose values point to a variable
 * and a class by string id, with SourceIds tying items to their sources. A validation result pairs
 * a TestDesignModelResult with warnings, and a dedicated exception type carries a message and
 * optional inner exception.
 */
namespace RuntimeWebMain.AI.TestDesign;

public sealed class TestDesignVariable
{
    public required string VariableId { get; init; }
    public required string Name { get; init; }
    public required string Description { get; init; }
    /// <summary>
    /// DataType is not required, so an initializer that omits it leaves the enum's zero value.
    /// </summary>
    public TestDesignDataType DataType { get; init; }
    /// <summary>
    /// Constraints is required, so every variable carries a constraints object even when all its
    /// bounds are null.
    /// </summary>
    public required TestDesignConstraints Constraints { get; init; }
    public required IReadOnlyList<string> SourceIds { get; init; }
}

public sealed class TestDesignConstraints
{
    /// <summary>
    /// Bounds are strings, letting one shape hold integer, decimal or date limits; null means no
    /// bound on that side.
    /// </summary>
    public string? Minimum { get; init; }
    public string? Maximum { get; init; }
    /// <summary>
    /// Both inclusivity flags default to true when an initializer leaves them out, so an omitted
    /// flag reads as a closed bound.
    /// </summary>
    public bool MinimumInclusive { get; init; } = true;
    public bool MaximumInclusive { get; init; } = true;
    public int? MinimumLength { get; init; }
    public int? MaximumLength { get; init; }
    public required IReadOnlyList<string> AllowedValues { get; init; }
}

public sealed class TestDesignEquivalenceClass
{
    public required string ClassId { get; init; }
    public required string VariableId { get; init; }
    public TestDesignClassKind Kind { get; init; }
    public required string Label { get; init; }
    public required string Rationale { get; init; }
    public required IReadOnlyList<string> RepresentativeValues { get; init; }
    public required IReadOnlyList<string> SourceIds { get; init; }
}

public sealed class TestDesignDataSet
{
    public required string DataSetId { get; init; }
    public TestDesignExpectedValidity ExpectedValidity { get; init; }
    public required IReadOnlyList<TestDesignTechnique> Techniques { get; init; }
    public required string Rationale { get; init; }
    public required IReadOnlyList<TestDesignDataSetValue> Values { get; init; }
    public required IReadOnlyList<string> SourceIds { get; init; }
}

public sealed class TestDesignDataSetValue
{
    /// <summary>
    /// VariableId and ClassId refer by id to a TestDesignVariable and a TestDesignEquivalenceClass;
    /// this type holds only the ids.
    /// </summary>
    public required string VariableId { get; init; }
    public required string ClassId { get; init; }
    public required string Value { get; init; }
}

public sealed class TestDesignValidationResult
{
    public required TestDesignModelResult Result { get; init; }
    public required IReadOnlyList<TestDesignValidationWarning> Warnings { get; init; }
}

public sealed class TestDesignValidationWarning
{
    /// <summary>
    /// Code is a string of the kind TestDesignLocalization.Warning turns into text; VariableId and
    /// DataSetId are optional and name the item the warning concerns.
    /// </summary>
    public required string Code { get; init; }
    public string? VariableId { get; init; }
    public string? DataSetId { get; init; }
}

public sealed class TestDesignResponseException : Exception
{
    public TestDesignResponseException(string message, Exception? innerException = null)
        : base(message, innerException)
    {
    }
}
