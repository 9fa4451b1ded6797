namespace RuntimeWebMain.AI.QualityLenses;

/// <summary>Stable facts for automatic comparison of one persisted question without an explicit snapshot action.</summary>
public static class QualityFlightRecorderContract
{
    /// <summary>Version of the server-authored milestone payload.</summary>
    public const string Version = "quality-flight-recorder/v1";
    /// <summary>Maximum length of a user-provided milestone name.</summary>
    public const int MaximumMilestoneNameLength = 120;
    /// <summary>Maximum number of snapshots per viewer and lens.</summary>
    public const int MaximumSnapshotsPerViewerAndLens = 100;
}

/// <summary>Why the bounded server-side scheduler created the recording.</summary>
public enum QualityFlightTriggerKind
{
    /// <summary>The user directly enabled recording and received its initial diff baseline.</summary>
    Manual = 1,
    /// <summary>A release context status change triggered the recording.</summary>
    ReleaseContextStatus = 2
}

/// <summary>Semantic labels for compatible project automation. The recorder never stores transactional synchronization state.</summary>
public enum QualityFlightMilestone
{
    /// <summary>Recording start.</summary>
    Baseline = 1,
    /// <summary>Test start.</summary>
    TestStart = 2,
    /// <summary>Freeze.</summary>
    Freeze = 3,
    /// <summary>Completion.</summary>
    Completion = 4,
    /// <summary>Individual user-provided milestone name.</summary>
    Custom = 5
}

/// <summary>Automatic comparison within one viewer-defined technical lens.</summary>
public enum QualityFlightDiffKind
{
    /// <summary>Only one authorized execution and semantic snapshot exists.</summary>
    FirstSnapshot = 1,
    /// <summary>Execution state, authoritative subscription scope, and bounded effective answer are identical.</summary>
    Unchanged = 2,
    /// <summary>The authoritative execution state or bounded effective answer changed.</summary>
    Changed = 3,
    /// <summary>The qualified question, bounded execution limit, or technical lens definition changed.</summary>
    DefinitionChanged = 4,
    /// <summary>The authoritative project/admin subscription projection changed while the qualified answer and evidence remained identical.</summary>
    PermissionChanged = 5
}
