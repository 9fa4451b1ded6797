using System;
using System.Collections.Generic;

namespace RuntimeWebMain.QualityReports;

/// <summary>
/// Represents query parameters for library health analysis including pagination and filtering options.
/// </summary>
public sealed class LibraryHealthQuery
{
    /// <summary>
    /// Age threshold in days for judging content old; 180 is roughly six months.
    /// </summary>
    public int AgeDays { get; set; } = 180;
    /// <summary>
    /// Null means no filter on this field.
    /// </summary>
    public int? UnitId { get; set; }
    public int? CaseId { get; set; }
    public string Reason { get; set; }
    /// <summary>
    /// Page numbers start at 1, so Page 1 with PageSize 50 covers items 1 to 50 and Page 2 covers
    /// 51 to 100.
    /// </summary>
    public int Page { get; set; } = 1;
    public int PageSize { get; set; } = 50;
}

/// <summary>
/// Represents one test script variant and its available content blocks.
/// </summary>
public sealed record LibraryHealthVariant(bool HasSteps, bool HasExpectedResults, bool HasQuickContent);

/// <summary>
/// Represents test case data containing usage statistics and variant information.
/// </summary>
public sealed record LibraryHealthCase(
    int TestCaseId,
    int TestUnitId,
    string Title,
    bool IsQuick,
    DateTime? DateModified,
    int VisibleUsageCount,
    bool HasVisibleExecution,
    DateTime? LastVisibleExecution,
    IReadOnlyList<LibraryHealthVariant> Variants,
    bool ContentComplete = true);
