/*
 * Immutable records passed around by planned-test content operations: a plan with an optional
 * parent unit, a generic outcome holding a code, the item and a change flag, and per-kind counts
 * of affected objects.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests {
	public sealed record PlannedTestUnitTarget(TestPlan Plan, PlannedTestUnit? Parent);

	public sealed record PlannedTestContentResult<T>(
		PlannedTestContentCode Code,
		T? Item,
		bool WasChanged
	) where T : DBObjectBase {
		/// <summary>
		/// Changed defaults to true, so a caller must pass false to report success without
		/// modification.
		/// </summary>
		public static PlannedTestContentResult<T> Success(T item, bool changed = true) {
			return new PlannedTestContentResult<T>(
				PlannedTestContentCode.Succeeded,
				item,
				changed
			);
		}

		/// <summary>
		/// A failure always has a null Item and a false WasChanged, so Item is non-null only
		/// through Success.
		/// </summary>
		public static PlannedTestContentResult<T> Failure(PlannedTestContentCode code) {
			return new PlannedTestContentResult<T>(code, null, false);
		}
	}

	public sealed record PlannedTestContentImpact(
		int UnitCount,
		int CaseCount,
		int VariantCount,
		int ResultItemCount,
		int ResultDetailCount,
		int QuickRowCount,
		int QuickCellCount,
		int AttachmentCount,
		int BugReferenceCount
	) {
		/// <summary>
		/// Sums all nine counts; for example, 1 unit, 3 cases and 2 attachments give 6.
		/// </summary>
		public int AffectedObjectCount =>
			UnitCount
			+ CaseCount
			+ VariantCount
			+ ResultItemCount
			+ ResultDetailCount
			+ QuickRowCount
			+ QuickCellCount
			+ AttachmentCount
			+ BugReferenceCount;
	}
}
