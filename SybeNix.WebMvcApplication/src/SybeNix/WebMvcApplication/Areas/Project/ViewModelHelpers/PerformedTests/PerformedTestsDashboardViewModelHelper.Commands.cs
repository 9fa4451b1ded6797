/*
 * Builds the per-case assignment rows shown on a test run dashboard. It narrows the given planned
 * cases to the saved cases of that run and reads their stored assignments in one batch. It
 * resolves each assigned user's display name once, then writes the rows onto the model together
 * with the assign permission flag and the acting user and run IDs. CreateRunDashboard passes in
 * cases already filtered by visibility, so only cases the user may view become rows.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids.Filler;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests
{
	using TestRun = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun;

	public sealed partial class PerformedTestsDashboardViewModelHelper
	{
		private void AddAssignmentCases(
			PerformedTestsDashboardViewModel model,
			TestRun run,
			PlannedTestCaseCollection testCases)
		{
			// Cases with an ID of zero or less, or that belong to another run, are dropped.
			// Duplicates by ID collapse to the first one, so each row maps to one stored case.
			PlannedTestCase[] cases = testCases
				.Where(item => item.ID > 0 && item.TestRunID == run.ID)
				.DistinctBy(item => item.ID)
				.ToArray();
			IReadOnlyDictionary<int, PlannedCaseAssignment> assignments =
				PlannedCaseAssignments.ReadAssignments(_project, cases.Select(item => item.ID));
			// Names are looked up once per distinct user, so a user assigned to 20 cases costs one
			// lookup. A user the manager cannot find maps to null, and that null becomes the row's
			// assignee name.
			Dictionary<int, string> names = assignments.Values
				.Select(item => item.UserId)
				.Distinct()
				.ToDictionary(id => id, id => _project.UserManager.GetUserByID(id)?.NameIntelli);

			model.CanAssignCases = PlannedCaseAssignments.CanAssign(_project, _user, run);
			model.AssignmentActorId = _user.ID;
			model.AssignmentRunId = run.ID;
			model.AssignmentCases = cases
				.Select(item =>
				{
					// A case without a stored assignment yields null here and gets no assignee
					// name. For an assigned case the key is always present in names, because names
					// was built from the same assignment values.
					PlannedCaseAssignment? assignment = assignments.GetValueOrDefault(item.ID);
					return new PlannedCaseAssignmentDashboardRow(
						item.ID,
						run.ID,
						item.TitleIntelligent,
						item.PlannedTestUnitNumberedFullVisualPath ?? string.Empty,
						assignment,
						assignment == null ? null : names[assignment.UserId]);
				})
				.ToArray();
		}
	}
}
