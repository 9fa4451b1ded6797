namespace RuntimeWebMain.AI.Investigations;

/// <summary>Stable, machine-readable validation code. Messages are localized; interpolate explicit context values as they stand, never translated values or culture-specific formats.</summary>
public enum AiInvestigationValidationCode
{
    /// <summary>
    /// Numeric values are part of the machine-readable contract; renumbering or reusing one changes
    /// what stored or transmitted codes mean.
    /// </summary>
    MissingPlan = 1,
    UnsupportedVersion = 2,
    InvalidQuestion = 3,
    InvalidStepCount = 4,
    InvalidBudget = 5,
    InvalidStepId = 6,
    ExternalSourceNotAllowed = 7,
    InvalidQueryPlan = 8,
    RowBudgetExceeded = 9,
    SourceBudgetExceeded = 10,
    InvalidDependency = 11,
    CircularDependency = 12
}
