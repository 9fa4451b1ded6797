namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports;

/// <summary>Represents one automation import item in the inbox.</summary>
public sealed record AutomationImportInboxItem(
    string Source,
    int EnvironmentId,
    string EnvironmentTitle,
    string StableId,
    int LastRunId,
    string LastRunTitle,
    DateTime LastSeenUtc,
    bool CanImportToLastRun
);

/// <summary>Represents one inbox page of automation import items.</summary>
public sealed record AutomationImportInboxPage(
    IReadOnlyList<AutomationImportInboxItem> Items,
    int Page,
    bool HasNextPage
);
