/*
 * Holds the result table, its title, and the counts of test units, test cases, requirement links,
 * unlinked cases and hidden links.
 */
using System.Data;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed record TestLibraryRequirementLinkReportResult(
    DataTable Table,
    string Title,
    int TestUnitCount,
    int TestCaseCount,
    int LinkedTestCaseCount,
    int RequirementLinkCount,
    int UnlinkedTestCaseCount,
    int HiddenRequirementLinkCount);
