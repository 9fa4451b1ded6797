/*
 * Immutable result types describing how a piece of text maps onto glossary entries: a single alias
 * match, an alias with several candidate entries, and a resolution that bundles both lists with
 * the original and canonical text. No logic runs here, and since every property is init-only,
 * values change only through with-expressions.
 */
using System;
using System.Collections.Generic;

namespace RuntimeWebMain.AI.Glossary;

public sealed record ProjectGlossaryMatch(
    Guid EntryId,
    ProjectGlossaryResolutionScope ScopeKind,
    ProjectGlossaryResolutionKind Kind,
    string Alias,
    string CanonicalTerm,
    string Description,
    int ContentVersion,
    string? SourceId)
{
    /// <summary>
    /// Declaring the property explicitly and seeding it from the same-named parameter keeps
    /// positional construction and Deconstruct working.
    /// </summary>
    public Guid EntryId { get; init; } = EntryId;

    public ProjectGlossaryResolutionScope ScopeKind { get; init; } = ScopeKind;

    public ProjectGlossaryResolutionKind Kind { get; init; } = Kind;

    public string Alias { get; init; } = Alias;

    public string CanonicalTerm { get; init; } = CanonicalTerm;

    public string Description { get; init; } = Description;

    public int ContentVersion { get; init; } = ContentVersion;

    public string? SourceId { get; init; } = SourceId;
}

public sealed record ProjectGlossaryAmbiguity(
    string Alias,
    IReadOnlyList<string> CanonicalTerms,
    IReadOnlyList<Guid> EntryIds)
{
    public string Alias { get; init; } = Alias;

    /// <summary>
    /// Record equality compares these list properties by reference, so two instances with equal
    /// list contents but distinct list objects are unequal.
    /// </summary>
    public IReadOnlyList<string> CanonicalTerms { get; init; } = CanonicalTerms;

    public IReadOnlyList<Guid> EntryIds { get; init; } = EntryIds;
}

public sealed record ProjectGlossaryResolution(
    string OriginalText,
    string CanonicalText,
    IReadOnlyList<ProjectGlossaryMatch> Matches,
    IReadOnlyList<ProjectGlossaryAmbiguity> Ambiguities,
    bool IsTruncated)
{
    public string OriginalText { get; init; } = OriginalText;

    public string CanonicalText { get; init; } = CanonicalText;

    /// <summary>
    /// The same reference-based equality applies to Matches and Ambiguities when two resolutions
    /// are compared.
    /// </summary>
    public IReadOnlyList<ProjectGlossaryMatch> Matches { get; init; } = Matches;

    public IReadOnlyList<ProjectGlossaryAmbiguity> Ambiguities { get; init; } = Ambiguities;

    public bool IsTruncated { get; init; } = IsTruncated;
}
