/*
 * Validates and applies a wholesale replacement of one test case variant's quick rows from posted
 * row and cell input. Validate checks edit rights, the quick style, the variant, an optional row
 * limit and the consistency of posted row and field ids. It then counts added, changed and removed
 * rows into a plan without writing anything. Replace runs Validate, deletes stored rows that were
 * not posted, then creates or rewrites each posted row in posted order. Matches is the shared
 * comparison both methods use to decide whether an existing row actually changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// A null or non-positive Id marks a new row, and a positive Id must name an existing row of the
/// variant.
/// </summary>
public sealed record TestLibraryQuickRowInput(int? Id, IReadOnlyList<TestLibraryQuickCellInput> Cells);

public sealed record TestLibraryQuickCellInput(int QuickStyleFieldId, string Value);

public sealed class TestLibraryQuickRowsService
{
	private static readonly TestLibraryVariantService VariantService = new();

	/// <summary>
	/// Checks run in order and the first failure is returned. An absoluteLimit of zero or less
	/// disables the row-count check, so a limit of 50 with 51 posted rows fails with
	/// TooManyQuickRows carrying 50.
	/// </summary>
	public TestLibraryQuickRowsReplacePlan Validate(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, TestCase testCase, int variantId, IReadOnlyList<TestLibraryQuickRowInput> rows, int absoluteLimit = 0)
	{
		if (!VariantService.CanEdit(project, user, testCase)) return TestLibraryQuickRowsReplacePlan.Failed(TestLibraryVariantCode.Denied);
		if (!testCase.IsQuick) return TestLibraryQuickRowsReplacePlan.Failed(TestLibraryVariantCode.NotQuick);
		if (testCase.QuickStyle is null) return TestLibraryQuickRowsReplacePlan.Failed(TestLibraryVariantCode.QuickStyleMissing);
		TestCaseVariant? variant = TestLibraryVariantService.ResolveVariant(testCase, variantId);
		if (variant is null) return TestLibraryQuickRowsReplacePlan.Failed(TestLibraryVariantCode.VariantNotFound);
		// A null list is treated as empty, which plans the removal of every existing row.
		rows ??= [];
		if (absoluteLimit > 0 && rows.Count > absoluteLimit) return TestLibraryQuickRowsReplacePlan.Failed(TestLibraryVariantCode.TooManyQuickRows, absoluteLimit);
		List<QuickStyleField> fields = TestLibraryQuickRowsViewModelHelper.GetInputFields(testCase.QuickStyle).ToList();
		Dictionary<int, QuickStyleField> fieldsById = fields.ToDictionary(field => field.ID);
		List<TestCaseQuickRow> existingRows = variant.QuickRows.ToList();
		Dictionary<int, TestCaseQuickRow> existingById = existingRows.ToDictionary(row => row.ID);
		HashSet<int> postedIds = [];
		foreach (TestLibraryQuickRowInput row in rows)
		{
			int rowId = row.Id.GetValueOrDefault();
			// Only positive ids are tracked, so any number of new rows is allowed, but the same
			// existing id posted twice fails.
			if (rowId > 0 && !postedIds.Add(rowId)) return TestLibraryQuickRowsReplacePlan.Failed(TestLibraryVariantCode.DuplicateQuickRowId);
			if (rowId > 0 && !existingById.ContainsKey(rowId)) return TestLibraryQuickRowsReplacePlan.Failed(TestLibraryVariantCode.QuickRowNotFound);
			HashSet<int> postedFieldIds = [];
			foreach (TestLibraryQuickCellInput cell in row.Cells ?? [])
			{
				if (!postedFieldIds.Add(cell.QuickStyleFieldId)) return TestLibraryQuickRowsReplacePlan.Failed(TestLibraryVariantCode.DuplicateQuickFieldId);
				if (!fieldsById.ContainsKey(cell.QuickStyleFieldId)) return TestLibraryQuickRowsReplacePlan.Failed(TestLibraryVariantCode.QuickFieldNotFound);
			}
		}
		int added = rows.Count(row => row.Id.GetValueOrDefault() <= 0);
		// An existing row counts as updated when its stored position differs from its posted index
		// or any cell differs. If rows 7 and 3 were stored at positions 0 and 1 and are posted in
		// swapped order, both count as updated.
		int updated = rows.Select((input, index) => new { Input = input, Index = index }).Count(entry => entry.Input.Id.GetValueOrDefault() > 0 && !Matches(existingById[entry.Input.Id!.Value], entry.Input, entry.Index, fields));
		// The removed count is the number of existing rows whose id was not posted.
		return TestLibraryQuickRowsReplacePlan.Succeeded(variant, rows, fields, added, updated, existingRows.Count(row => !postedIds.Contains(row.ID)));
	}

	public TestLibraryQuickRowsReplaceResult Replace(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, TestCase testCase, int variantId, IReadOnlyList<TestLibraryQuickRowInput> rows, int absoluteLimit = 0)
	{
		TestLibraryQuickRowsReplacePlan plan = Validate(project, user, testCase, variantId, rows, absoluteLimit);
		if (!plan.IsSuccess || plan.Variant is null) return TestLibraryQuickRowsReplaceResult.Failed(plan.Code, plan.EffectiveLimit);
		TestCaseVariant variant = plan.Variant;
		List<TestCaseQuickRow> existingRows = variant.QuickRows.ToList();
		Dictionary<int, TestCaseQuickRow> existingById = existingRows.ToDictionary(row => row.ID);
		// Validate confirmed that each positive id was among the variant's rows, so the indexer
		// lookup further down finds it.
		HashSet<int> retainedIds = plan.Rows.Where(row => row.Id.GetValueOrDefault() > 0).Select(row => row.Id!.Value).ToHashSet();
		// Stored rows that were not posted are deleted before any posted row is written.
		foreach (TestCaseQuickRow removed in existingRows.Where(row => !retainedIds.Contains(row.ID))) removed.Delete();
		for (int index = 0; index < plan.Rows.Count; index++)
		{
			TestLibraryQuickRowInput input = plan.Rows[index];
			int rowId = input.Id.GetValueOrDefault();
			TestCaseQuickRow row = rowId > 0 ? existingById[rowId] : project.TestCaseManager.CreateNewTestCaseQuickRow();
			// Existing rows that already match are skipped entirely, so nothing is stored for
			// them.
			if (rowId > 0 && Matches(row, input, index, plan.Fields)) continue;
			row.Variant = variant;
			row.StoreIfEmpty();
			row.EnsureCells();
			foreach (QuickStyleField field in plan.Fields)
			{
				TestCaseQuickCell? cell = row.Cells.GetCellForStyleField(field);
				// A cell missing for a field is created with the field's order position and stored
				// before its value is set.
				if (cell is null)
				{
					cell = project.TestCaseManager.CreateNewTestCaseQuickCell();
					cell.QuickRow = row;
					cell.QuickStyleField = field;
					cell.OrderPosition = field.OrderPosition;
					cell.Store();
				}
				// Fields without a posted cell are normalized from null and overwritten rather
				// than left as they were.
				string posted = TestLibraryQuickRowsViewModelHelper.NormalizePostedValue(field, input.Cells?.FirstOrDefault(item => item.QuickStyleFieldId == field.ID)?.Value);
				cell.ValueRaw = posted;
				// ValueRaw keeps the normalized text, which Matches compares against. Value holds
				// HTML converted from markdown when the field allows markdown, otherwise the same
				// text.
				cell.Value = field.FieldInfo.AllowMarkdown ? SybeNix.Runtime.Code.Helper.MarkdownToHtmlConverter.Convert(posted) : posted;
				cell.Store();
			}
			// The posted index becomes the row's order position, which Matches checks first on the
			// next save.
			row.OrderPosition = index;
			row.Store();
		}
		return TestLibraryQuickRowsReplaceResult.Succeeded(variant, plan.AddedCount, plan.UpdatedCount, plan.RemovedCount);
	}

	/// <summary>
	/// Compares position, then each given field's stored raw value, treating a missing cell as
	/// empty, with an ordinal comparison against the normalized posted value.
	/// </summary>
	private static bool Matches(TestCaseQuickRow row, TestLibraryQuickRowInput input, int orderPosition, IReadOnlyList<QuickStyleField> fields)
	{
		if (row.OrderPosition != orderPosition) return false;
		foreach (QuickStyleField field in fields)
		{
			string? posted = input.Cells?.FirstOrDefault(cell => cell.QuickStyleFieldId == field.ID)?.Value;
			string expected = TestLibraryQuickRowsViewModelHelper.NormalizePostedValue(field, posted);
			if (!string.Equals(row.Cells.GetCellForStyleField(field)?.ValueRaw ?? string.Empty, expected, StringComparison.Ordinal)) return false;
		}
		return true;
	}
}
