using System;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Summary of a duplicate cleanup.
/// </summary>
public sealed record LibraryDuplicateMergeResult(
    string Code,
    string? Fingerprint = null,
    int RequirementLinks = 0,
    int TicketLinks = 0,
    int Comments = 0,
    int Variants = 0,
    int PlannedCases = 0,
    int PreservedCases = 0,
    string? Disposition = null,
    LibraryDuplicateArchiveOption[]? Archives = null,
    Guid? TrashEntryId = null);
