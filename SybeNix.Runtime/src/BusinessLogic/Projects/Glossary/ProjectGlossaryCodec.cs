/*
 * Defines immutable glossary records and a decode outcome that holds either a document with no
 * issues or a list of issues with no document.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Glossary;

public sealed record ProjectGlossaryEntry(
    Guid Id,
    ProjectGlossaryScopeKind ScopeKind,
    int ContentVersion,
    ProjectGlossaryTermKind Kind,
    string Locale,
    string Alias,
    string CanonicalTerm,
    string Description,
    int Priority,
    bool IsActive,
    DateTime CreatedUtc,
    DateTime UpdatedUtc);

public sealed record ProjectGlossaryDocument(
    int Version,
    long Revision,
    IReadOnlyList<ProjectGlossaryEntry> Entries)
{
    /// <summary>
    /// Each access builds a new instance at version 1, revision 0, with no entries; the empty array
    /// itself is shared.
    /// </summary>
    public static ProjectGlossaryDocument Empty =>
        new(1, 0, Array.Empty<ProjectGlossaryEntry>());
}

public sealed record ProjectGlossaryValidationIssue(
    string Code,
    string Path);

public sealed record ProjectGlossaryDecodeResult(
    bool IsValid,
    ProjectGlossaryDocument? Document,
    IReadOnlyList<ProjectGlossaryValidationIssue> Issues)
{
    public static ProjectGlossaryDecodeResult Valid(ProjectGlossaryDocument document)
    {
        return new ProjectGlossaryDecodeResult(true, document, Array.Empty<ProjectGlossaryValidationIssue>());
    }

    /// <summary>
    /// Leaves Document null and stores the given issue list as it is, so callers read Document only
    /// when IsValid is true.
    /// </summary>
    public static ProjectGlossaryDecodeResult Invalid(IReadOnlyList<ProjectGlossaryValidationIssue> issues)
    {
        return new ProjectGlossaryDecodeResult(false, null, issues);
    }
}
