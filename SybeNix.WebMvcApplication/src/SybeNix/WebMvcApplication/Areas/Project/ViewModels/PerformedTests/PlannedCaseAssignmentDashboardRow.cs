/*
 * One dashboard row pairing a planned test case and run with its assignment and assignee name.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed record PlannedCaseAssignmentDashboardRow(
	int CaseId,
	int RunId,
	string Title,
	string Path,
	PlannedCaseAssignment Assignment,
	string AssignedName);
