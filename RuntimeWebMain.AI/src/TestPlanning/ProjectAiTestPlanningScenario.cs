namespace RuntimeWebMain.AI.TestPlanning;

/// <summary>Stable scenario and closed evidence-reference identifiers shared by WebServer and the deterministic assembler.</summary>
public static class ProjectAiTestPlanningScenario
{
    /// <summary>Project AI test-plan scenario ID.</summary>
    public const string Id = "test-planning";
    /// <summary>Maximum distinct evidence-catalog entries emitted by the deterministic assembler.</summary>
    public const int MaximumSources = 1000;
    /// <summary>Maximum in-scope test plans summarized in one answer.</summary>
    public const int MaximumTestPlans = 100;
}

/// <summary>Kind of an evidence reference.</summary>
public enum ProjectAiTestPlanEvidenceKind
{
    /// <summary>A requirement.</summary>
    Requirement = 1,
    /// <summary>A test plan or test execution batch.</summary>
    TestPlan = 2,
    /// <summary>An execution result.</summary>
    TestRun = 3,
    /// <summary>A release-risk finding.</summary>
    ReleaseRisk = 4,
    /// <summary>A change manifest or change mapping.</summary>
    ChangeManifest = 5,
    /// <summary>An approved Project AI knowledge reference.</summary>
    KnowledgeGuideline = 6
}
