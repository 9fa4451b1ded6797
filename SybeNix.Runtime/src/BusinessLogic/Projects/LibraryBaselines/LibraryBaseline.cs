namespace SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;

using System;

public sealed record LibraryBaselineSummary(Guid ID, string Name, string Reason, int CreatedByUserID, string CreatedByName, DateTime CreatedUtc, LibraryBaselineScope Scope, int RequirementCount, int TestUnitCount, int TestCaseCount, string ContentHash);

public sealed record LibraryBaseline(LibraryBaselineSummary Summary, int FormatVersion, LibraryBaselineItem[] Items)
{
    /// <summary>
    /// Sources defaults to an empty array, so a baseline built without an initializer never exposes
    /// null here.
    /// </summary>
    readonly LibraryBaselineSource[] _sources = Array.Empty<LibraryBaselineSource>();

    public Guid ProjectID { get; init; }
    /// <summary>
    /// An explicit init of null still stores null; the default only covers omission.
    /// </summary>
    public LibraryBaselineSource[] Sources { get => _sources; init => _sources = value; }
}

public sealed record LibraryBaselineSource(string ObjectType, int ObjectID)
{
    /// <summary>
    /// ReferenceID defaults to an empty string when no initializer sets it.
    /// </summary>
    readonly string _ReferenceID = "";

    public string ReferenceID { get => _ReferenceID; init => _ReferenceID = value; }

    /// <summary>
    /// The identity of an adopted copy: the source object (unique ID and ID) and the target object
    /// with the revision applied to it; the standards import looks origins up by them.
    /// </summary>
    public Guid SourceObject { get; init; }
    public int SourceId { get; init; }
    public Guid TargetObject { get; init; }
    public string Revision { get; init; }
}
