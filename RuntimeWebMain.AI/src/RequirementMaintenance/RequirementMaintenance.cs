namespace RuntimeWebMain.AI.RequirementMaintenance;

/// <summary>Exact inputs of the shared contract.</summary>
public static class RequirementMaintenanceContract
{
    /// <summary>Read-only maintenance proposal scenario.</summary>
    public const string ScenarioId = "requirement-maintenance";
    /// <summary>Document version accepted by WebServer.</summary>
    public const string Version = "requirement-maintenance/v1";
    /// <summary>Per-requirement field ceiling.</summary>
    public const int MaximumFields = 50;
    /// <summary>Per-field text ceiling.</summary>
    public const int MaximumFieldValueCharacters = 32000;
    /// <summary>Linked-case ceiling per side.</summary>
    public const int MaximumLinkedTestCases = 1000;
}

/// <summary>Lifecycle of the committed requirement before the actual update.</summary>
public enum RequirementMaintenanceChangeKind
{
    /// <summary>
    /// Values start at 1, so an unset zero is not mistaken for Added.
    /// </summary>
    Added = 1,
    Modified = 2,
    Removed = 3,
    Changed = 4
}

/// <summary>Exact reason attached to a derived impact candidate.</summary>
public enum RequirementMaintenanceImpactReason
{
    /// <summary>
    /// Each impact candidate carries exactly one of these reasons; the numbers are stable contract
    /// values.
    /// </summary>
    RequirementFieldsChanged = 1,
    LinkAdded = 2,
    LinkRemoved = 3
}
