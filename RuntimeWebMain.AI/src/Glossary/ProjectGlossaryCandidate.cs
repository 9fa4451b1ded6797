using System;

namespace RuntimeWebMain.AI.Glossary
{
    /// <summary>
    /// Secret-free read projection of one scoped glossary row.
    /// </summary>
    public sealed record ProjectGlossaryCandidate(
        Guid Id,
        ProjectGlossaryResolutionScope ScopeKind,
        int ContentVersion,
        ProjectGlossaryResolutionKind Kind,
        string Locale,
        string Alias,
        string CanonicalTerm,
        string? Description,
        int Priority,
        bool IsActive,
        DateTime UpdatedUtc);
}
