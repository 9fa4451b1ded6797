/*
 * Bundles a dependency report's table, title and its unit, case and dependency counts.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed record TestLibraryDependencyReportResult(System.Data.DataTable Table, string Title,
    int TestUnitCount,
    int TestCaseCount,
    int DependencyCount,
    int HiddenOrMissingDependencyCount);
