/*
 * Builds a review-status report for test cases. The output is a DataTable with one row per visible
 * test case, plus counts per review state and per review group. The three public entry points
 * choose the cases: every root unit, one unit, or one case. CreateForUnits walks the unit tree
 * through the unit controller's visibility check and keeps the cases the case controller allows.
 * CreateReport then fills the rows and tallies both counters in a single pass. Both controllers
 * are built once from the same project and user, so every visibility check made by one builder
 * instance applies to that user.
 */
using System.Data;
using System.Globalization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed class TestLibraryReviewStatusReportBuilder
{
	private SybeNix.Runtime.Code.BusinessLogic.Projects.Project
		_project;

	/// <summary>
	/// Decides which units the user may see; a unit it rejects hides its whole subtree, because
	/// EnumerateVisibleUnits stops descending there.
	/// </summary>
	private readonly SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers.TestUnitTreeController 
		_unitTreeController;

	private readonly SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers.TestCaseTreeController 
		_caseTreeController;

	public TestLibraryReviewStatusReportBuilder(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user)
	{
		_project = project;
        _unitTreeController = new(
			_project, 
            user
        );
		_caseTreeController = new(
			_project, 
			user
		);
	}

	/// <summary>
	/// Root units are sorted by the TestUnit type's own comparison before walking, so the unit
	/// order does not depend on the manager's return order.
	/// </summary>
	public TestLibraryReviewStatusReportResult CreateForRoot(
		bool includeChildUnits
	)
		=> CreateForUnits(
			rootUnits: _project.TestUnitManager.GetRootTestUnits()
				.OrderBy(
					static x => x
				), 
			includeChildUnits: includeChildUnits, 
            title: SybeNix.WebMvcApplication.Localization.WebUiRes.
				UiReviewStatusForTestLibrary_07303D9E
        );

	/// <summary>
	/// If rootUnit itself is not visible, the walk yields nothing and the report is empty with a
	/// unit count of 0.
	/// </summary>
	public TestLibraryReviewStatusReportResult CreateForUnit(
		SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit rootUnit, 
		bool includeChildUnits
	)
		=> CreateForUnits(
			rootUnits: new[] { rootUnit }, 
			includeChildUnits: includeChildUnits, 
			title: string.Format(
				CultureInfo.CurrentCulture, 
				SybeNix.WebMvcApplication.Localization.WebUiRes.
					UiReviewStatusFor0_2D559B12,
				rootUnit.TitleIntelligent
			)
		);

	/// <summary>
	/// The unit count is 1 when the case has a parent unit and 0 otherwise; the parent unit's
	/// visibility is not checked here.
	/// </summary>
	public TestLibraryReviewStatusReportResult CreateForCase(
		SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase testCase
	)
	{
		var title = string.Format(
			CultureInfo.CurrentCulture, 
            SybeNix.WebMvcApplication.Localization.WebUiRes.
				UiReviewStatusFor0_2D559B12,
            testCase.TitleIntelligent
        );

		var testUnitCount = testCase.TestUnit == null
			? 0
			: 1;

		return CreateReport(
			testCases: new[] { testCase }, 
			testUnitCount: testUnitCount, 
			title: title
		);
	}

	private TestLibraryReviewStatusReportResult CreateForUnits(
		IEnumerable<SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit> rootUnits, 
		bool includeChildUnits, 
		string title
	)
	{
		// Deduplicates units by ID, keeping the first occurrence, so a unit reached twice (for
		// example, the same root passed twice) is counted once.
		var units = rootUnits
			.SelectMany(
				unit => EnumerateVisibleUnits(
					unit, 
					includeChildUnits
				)
			)
			.GroupBy(
				static unit => unit.ID
			)
			.Select(
				static group => group.First()
			)
			.ToList()
		;

		var testCases = units
			.SelectMany(unit => 
				unit.ChildTestCases
					.OrderBy(static x => x)
            )
			.Where(testCase => 
				_caseTreeController.CanViewTestCase(
					testCase
                )
			)
			.ToList()
		;

		// testUnitCount counts every visible unit, including units that contributed no visible
		// cases.
		return CreateReport(
			testCases: testCases, 
			testUnitCount: units.Count, 
			title: title
        );
	}

	private TestLibraryReviewStatusReportResult CreateReport(
		IEnumerable<SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase> testCases,
		int testUnitCount, 
		string title
	)
	{
		var table = CreateTable();
		var columns = CreateColumns(table);
		var testCaseCount = 0;
		var stateCounters = new Dictionary<
			SybeNix.Runtime.Code.BusinessLogic.Reviews.ReviewItemState, 
			ReviewStateCounter
		>();
		// Keys compare case-insensitively in the current culture, so "QA" and "qa" share one
		// counter, keyed by whichever spelling arrived first.
		var reviewUserGroupCounters = new Dictionary<
			string, 
			int>(
                StringComparer.CurrentCultureIgnoreCase
            )
		;

		// Cases are sorted again with their own comparison, so row order is the same whichever
		// entry point supplied them.
		foreach (var testCase in testCases
			.OrderBy(static x => x)
        )
		{
			// This check matters for CreateForCase, which passes its single case without
			// filtering; a hidden case yields an empty table and a case count of 0.
			if (!_caseTreeController.CanViewTestCase(testCase))
				continue;

			SybeNix.Runtime.Code.BusinessLogic.Reviews.IReviewable 
				reviewable = testCase
			;
			var reviewUserGroupName = GetEffectiveReviewUserGroupName(
				reviewable
			);

			var row = table.NewRow();
			FillRow(
				row,
				columns,
				testCase,
				reviewable,
				reviewUserGroupName
			);

			table.Rows.Add(row);
			testCaseCount++;
			
			// One counter per distinct ReviewState; the caption is taken from the first case seen
			// in that state.
			if (!stateCounters.TryGetValue(
				reviewable.ReviewState,
				out var stateCounter
			))
			{
				stateCounter = new(
					reviewable.ReviewState,
					reviewable.UserReadableReviewItemEditState
				);
				stateCounters.Add(
					reviewable.ReviewState,
					stateCounter
				);
			}

			stateCounter.Count++;

			// Blank group names are tallied under the localized "no review group" label, while the
			// row itself keeps the empty string.
			var groupKey = string.IsNullOrWhiteSpace(
				reviewUserGroupName
			)
				? SybeNix.WebMvcApplication.Localization.WebUiRes.
					UiNoReviewGroup_F658114D
				: reviewUserGroupName;

			reviewUserGroupCounters[
				groupKey
			] = reviewUserGroupCounters.GetValueOrDefault(groupKey) + 1;
		}

		// State summaries are ordered by the enum's numeric value, not by caption.
		var stateSummaries = stateCounters.Values
			.OrderBy(
				static counter => 
					(int)counter.State
			)
			.Select(counter => new 
				TestLibraryReviewStatusReportStateSummary(
					counter.State.DeclaredName(),
					counter.Caption,
					counter.Count
				)
			)
			.ToList()
		;

		// Group summaries are ordered alphabetically, case-insensitively, in the current culture.
		var reviewUserGroupSummaries = reviewUserGroupCounters
			.OrderBy(
				static pair => 
					pair.Key,
				StringComparer.CurrentCultureIgnoreCase
			)
			.Select(pair => new 
				TestLibraryReviewStatusReportGroupSummary(
					pair.Key,
					pair.Value
				)
			)
			.ToList()
		;

		return new TestLibraryReviewStatusReportResult(
			table,
			title,
			testUnitCount,
			testCaseCount,
			stateSummaries,
			reviewUserGroupSummaries
		);
	}

	/// <summary>
	/// Lazy pre-order depth-first walk: it yields the unit, then its sorted children, each
	/// recursively. A hidden unit ends its branch. The recursion always passes true, so
	/// includeChildUnits only matters at the top level.
	/// </summary>
	private IEnumerable<SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit> 
		EnumerateVisibleUnits(
		SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits.TestUnit unit,
		bool includeChildUnits
	)
	{
		if (!_unitTreeController.CanViewTestUnit(unit))
			yield break;

		yield return unit;

		if (!includeChildUnits)
			yield break;

		foreach (var childUnit in unit.ChildTestUnits
			.OrderBy(static x => x)
        )
		{
			foreach (var visibleUnit in EnumerateVisibleUnits(
				childUnit,
				true
			))
			{
				yield return visibleUnit;
			}
		}
	}

	/// <summary>
	/// The table is named with the review-status caption. Locale makes the DataTable's string
	/// comparisons follow the current culture.
	/// </summary>
	private static DataTable CreateTable() => new(
		SybeNix.WebMvcApplication.Localization.WebUiRes.
			UiReviewStatus_B0E9D733
    )
	{
		Locale = CultureInfo.CurrentCulture
	};

	/// <summary>
	/// Column names are localized captions, so they must differ within every culture, because
	/// DataColumnCollection.Add rejects a duplicate name. The record keeps the column objects, so
	/// FillRow indexes by column rather than by caption.
	/// </summary>
	private static ReviewReportColumns CreateColumns(
		DataTable table
	) => new(
		AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.
			UiTestUnit_1F225811, typeof(string)),
		AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.
			UiTestUnitPath_95E4240A, typeof(string)),
		AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.
			UiTestCaseId_7B4A3C25, typeof(int)),
		AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.
			UiTestCase_926CE325, typeof(string)),
		AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.
			UiTestCasePath_348C94BC, typeof(string)),
		AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.
			UiQuickTestCase_10C4686E, typeof(bool)),
		AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.
			UiReviewStatus_B0E9D733, typeof(string)),
		AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.
			UiReviewStatusKey_7EA6A29A, typeof(string)),
		AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.
			UiReviewUser_7098566D, typeof(string)),
		AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.
			UiReviewGroup_6D3AAAEC, typeof(string)),
		AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.
			UiLastReviewComment_4F65112B, typeof(string)),
		AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.
			UiCreatedOn_FD0499D7, typeof(DateTime)),
		AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.
			UiCreatedBy_5B9C8164, typeof(string)),
		AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.
			UiLastModifiedOn_52826207, typeof(DateTime)),
		AddColumn(table, SybeNix.WebMvcApplication.Localization.WebUiRes.
			UiLastModifiedBy_7C452C64, typeof(string))
	);

	private static DataColumn AddColumn(
		DataTable table, 
		string caption, 
		Type type
    ) => table.Columns.Add(caption, type);

	/// <summary>
	/// Each text cell takes the first non-blank candidate, so a case without a unit gets empty unit
	/// cells. An unknown review user ID leaves the user cell empty.
	/// </summary>
	private void FillRow(
		DataRow row,
		ReviewReportColumns columns,
		SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase testCase,
		SybeNix.Runtime.Code.BusinessLogic.Reviews.IReviewable reviewable,
		string reviewGroupName
	)
	{
		var testUnit = testCase.TestUnit;

		row[columns.TestUnit] = DecideText(
			testUnit?.TitleIntelligent,
			testUnit?.Title
		);
		row[columns.TestUnitPath] = DecideText(
			testUnit?.NumberedFullVisualPath,
			testUnit?.FullVisualPath
		);
		row[columns.TestCaseId] = testCase.ID;
		row[columns.TestCase] = DecideText(
			testCase.TitleIntelligent,
			testCase.Title
		);
		row[columns.TestCasePath] = DecideText(
			testCase.NumberedFullVisualPath,
			testCase.FullVisualPath
		);
		row[columns.IsQuick] = testCase.IsQuick;
		row[columns.ReviewStatus] = 
            reviewable.UserReadableReviewItemEditState;
		row[columns.ReviewStatusKey] = 
            reviewable.ReviewState.DeclaredName();
		row[columns.ReviewUser] = _project.UserManager
			.GetUserByID(
                reviewable.ReviewUserID
            )
            ?.NameIntelli
            ?? string.Empty;
		row[columns.ReviewGroup] = reviewGroupName;
		row[columns.LastReviewComment] = 
            reviewable.ReviewMostRecentComment ?? string.Empty;
		// A null or DateTime.MinValue date becomes DBNull, leaving the cell empty instead of
		// showing year 1.
		row[columns.CreatedOn] = DecideDate(
			testCase.DateCreated
		);
		row[columns.CreatedBy] = DecideText(
			testCase.UserSamNameCreated
		);
		row[columns.LastModifiedOn] = DecideDate(
			testCase.DateModified
		);
		// A case that was never modified falls back to its creator's name.
		row[columns.LastModifiedBy] = DecideText(
			testCase.UserSamNameModified,
			testCase.UserSamNameCreated
		);
	}

	/// <summary>
	/// Uses the item's own group ID when positive, otherwise the project default. It returns an
	/// empty string when neither is positive or the group is not found. With category "QA" and name
	/// "Core", the result is "QA / Core".
	/// </summary>
	private string GetEffectiveReviewUserGroupName(
		SybeNix.Runtime.Code.BusinessLogic.Reviews.IReviewable reviewable
	)
	{
		var groupId = reviewable.ReviewUserGroupID > 0
			? reviewable.ReviewUserGroupID
			: GetDefaultReviewUserGroupId();

		if (groupId <= 0)
			return string.Empty;

		var group = _project.UserManager.GetUserGroupByID(groupId);

		if (group == null)
			return string.Empty;

		if (!string.IsNullOrWhiteSpace(group.UICategoryName))
			return group.UICategoryName + @" / " + group.Name;

		return group.Name ?? string.Empty;
	}

	/// <summary>
	/// Reads the digits that directly follow "ID=" (case-insensitive) in the setting.
	/// "Name=Core;ID=42;" gives 42. With no marker, no digits after it, or a digit run too large
	/// for int, the empty or failing parse returns 0.
	/// </summary>
	private int GetDefaultReviewUserGroupId()
	{
		var settingValue = _project.Settings.ReviewSettings
			.DefaultReviewUserGroup;

		if (string.IsNullOrWhiteSpace(settingValue))
			return 0;

		const string marker = "ID=";

		var markerIndex = settingValue.IndexOf(
			marker,
			StringComparison.OrdinalIgnoreCase
		);

		if (markerIndex < 0)
			return 0;

		var digitsIndex = markerIndex + marker.Length;
		var index = digitsIndex;

		while (index < settingValue.Length 
            && char.IsDigit(settingValue[index]))
		{
			index++;
		}

		return int.TryParse(
			settingValue.Substring(
				digitsIndex,
				index - digitsIndex
			),
			NumberStyles.Integer,
			CultureInfo.InvariantCulture,
			out var groupId
		)
			? groupId
			: 0;
	}

	/// <summary>
	/// Returns object so that DBNull.Value can be stored when no candidate date is usable.
	/// </summary>
	private static object DecideDate(
		params DateTime?[] dates
	)
	{
		foreach (var date in dates)
		{
			if (date != null 
                && date.Value != DateTime.MinValue)
			{
				return date.Value;
			}
		}

		return DBNull.Value;
	}

	/// <summary>
	/// Returns the first candidate that is not null or whitespace, or an empty string when all are
	/// blank.
	/// </summary>
	private static string DecideText(
		params string?[] values
	)
	{
		foreach (var value in values)
		{
			if (!string.IsNullOrWhiteSpace(value))
				return value;
		}

		return string.Empty;
	}

	/// <summary>
	/// Holds the columns in the order CreateColumns adds them, which is also the table's column
	/// order.
	/// </summary>
	private sealed record ReviewReportColumns(
		DataColumn TestUnit,
		DataColumn TestUnitPath,
		DataColumn TestCaseId,
		DataColumn TestCase,
		DataColumn TestCasePath,
		DataColumn IsQuick,
		DataColumn ReviewStatus,
		DataColumn ReviewStatusKey,
		DataColumn ReviewUser,
		DataColumn ReviewGroup,
		DataColumn LastReviewComment,
		DataColumn CreatedOn,
		DataColumn CreatedBy,
		DataColumn LastModifiedOn,
		DataColumn LastModifiedBy
	);

	/// <summary>
	/// Mutable tally for one review state; Count is incremented once per case row in CreateReport.
	/// </summary>
	private sealed class ReviewStateCounter
	{
		public ReviewStateCounter(
			SybeNix.Runtime.Code.BusinessLogic.Reviews.ReviewItemState state,
			string caption
		)
		{
			State = state;
			Caption = caption;
		}

		public SybeNix.Runtime.Code.BusinessLogic.Reviews.ReviewItemState State { get; }

		public string Caption { get; }

		public int Count { get; set; }
	}
}
