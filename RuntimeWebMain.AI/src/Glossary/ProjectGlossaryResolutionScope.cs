namespace RuntimeWebMain.AI.Glossary;

/// <summary>Scope of an approved definition.</summary>
public enum ProjectGlossaryResolutionScope
{
    /// <summary>Shared definition across all projects; maintained only from the administration context.</summary>
    Global = 1,
    /// <summary>Project-scoped definition. An equally named global approved definition may not exist.</summary>
    Project = 2
}
