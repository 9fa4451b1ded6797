/*
 * Immutable result that carries a DataTable and a title alongside counts of test units, test
 * cases, links and bug tracker items.
 */
using System.Data;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Record equality compares Table by reference, so results holding separate but identical tables
/// are unequal.
/// </summary>
public sealed record TestLibraryBugTrackerReportResult(
    DataTable Table, string Title,
    int TestUnitCount, int TestCaseCount, int LinkedTestCaseCount, int BugTrackerItemCount, int UnlinkedTestCaseCount);
