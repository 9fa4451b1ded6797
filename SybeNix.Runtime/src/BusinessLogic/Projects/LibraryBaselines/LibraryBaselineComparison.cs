/*
 * Records hold a baseline comparison result: per-kind counts, per-item differences and per-field
 * before and after values.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;

public sealed record LibraryBaselineComparison(
    Guid BaselineID,
    DateTime ComparedUtc,
    int AddedCount,
    int RemovedCount,
    int ChangedCount,
    int UnchangedCount,
    LibraryBaselineItemDifference[] Items)
{
    /// <summary>
    /// Defaults to an empty array, so readers need no null check when no roots are listed.
    /// </summary>
    public LibraryBaselineSource[] MissingScopeRoots { get; init; } = [];
}

public sealed record LibraryBaselineItemDifference(
    string ChangeKind,
    string ObjectType,
    int ObjectID,
    string Title,
    LibraryBaselineFieldDifference[] Fields);

/// <summary>
/// The Exists flags let an absent value be told apart from an empty string.
/// </summary>
public sealed record LibraryBaselineFieldDifference(
    string Field,
    string Before,
    string After,
    bool BeforeExists,
    bool AfterExists);
