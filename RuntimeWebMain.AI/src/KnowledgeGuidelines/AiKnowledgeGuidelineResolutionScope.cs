namespace RuntimeWebMain.AI.KnowledgeGuidelines;

/// <summary>Scope under which an approved guideline is effective.</summary>
public enum AiKnowledgeGuidelineResolutionScope
{
    /// <summary>Global applicability only; no project-specific approved guideline ID is selected.</summary>
    Global = 1,
    /// <summary>Project applicability. A new project version supersedes the older project version.</summary>
    Project = 2,
    GlobalDefault = Global
}
