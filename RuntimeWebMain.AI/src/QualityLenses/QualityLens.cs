namespace RuntimeWebMain.AI.QualityLenses;

/// <summary>Stable contract facts for persisted questions and on-demand evidence-backed evaluation.</summary>
public static class QualityLensContract
{
    /// <summary>Version embedded in the durable payload.</summary>
    public const string Version = "quality-lens/v1";
    /// <summary>Maximum user-provided title length.</summary>
    public const int MaximumTitleLength = 120;
    /// <summary>Generous bounded ceiling; no automatic background fanout exists.</summary>
    public const int MaximumLensesPerProject = 100;
}

/// <summary>Rendering intent. The server-authored payload remains language-neutral.</summary>
public enum QualityLensDisplayMode
{
    /// <summary>Let project chat choose the most useful bounded rendering.</summary>
    Automatic = 1,
    /// <summary>A single authoritative number.</summary>
    Metric = 2,
    /// <summary>Matching rows from one allowlisted entity.</summary>
    Table = 3,
    /// <summary>A grouped distribution.</summary>
    Chart = 4,
    ObjectList = 5
}

/// <summary>Visibility inside one project. All project qualifications are readable by project users; mutation remains owner-scoped.</summary>
public enum QualityLensVisibility
{
    /// <summary>Saved for the creator in the current project.</summary>
    Personal = 1,
    /// <summary>Shared with all users of the current project.</summary>
    Project = 2
}

/// <summary>Deterministic result of comparing the newest two current findings.</summary>
public enum QualityLensDiffKind
{
    /// <summary>Only one current finding exists.</summary>
    FirstEvaluation = 1,
    /// <summary>All authoritative rows match.</summary>
    Unchanged = 2,
    /// <summary>The bounded normalized canonical result changed.</summary>
    Changed = 3,
    /// <summary>A newly accessible baseline replaced the old finding line.</summary>
    BaselineReset = 4,
    DefinitionChanged = 5,
    FirstSnapshot = 6
}
