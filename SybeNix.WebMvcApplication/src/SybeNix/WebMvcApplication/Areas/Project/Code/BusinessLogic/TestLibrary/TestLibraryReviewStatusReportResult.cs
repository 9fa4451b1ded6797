using System.Collections.Generic;
using System.Data;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Ergebnis eines Review-/Status-Berichts für eine Testbibliothek.
/// </summary>
public sealed record TestLibraryReviewStatusReportResult(
    DataTable Table,
    string Title,
    int TestUnitCount,
    int TestCaseCount,
    IReadOnlyList<TestLibraryReviewStatusReportStateSummary> StateSummaries,
    IReadOnlyList<TestLibraryReviewStatusReportGroupSummary> GroupSummaries
);

/// <summary>
/// Zusammenfassung aller Testfälle in einem Status-Schlüssel.
/// </summary>
public sealed record TestLibraryReviewStatusReportStateSummary(
    string Key,
    string Caption,
    int Count
);

/// <summary>
/// Zusammenfassung aller Testfälle in einer Gruppe.
/// </summary>
public sealed record TestLibraryReviewStatusReportGroupSummary(
    string Name,
    int Count
);
