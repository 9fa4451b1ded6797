/*
 * Immutable records with value equality that carry quick-test data: a result target, field
 * definitions with options, and input and output cells that point to a field by its id.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests
{
	public sealed record QuickTestResultTarget(
		int Id,
		string Title,
		string Path,
		int TestRunId,
		int ResultItemId);

	public sealed record QuickTestOptionContext(
		string Value,
		string Title);

	public sealed record QuickTestFieldContext(
		int Id,
		string Title,
		string MainType,
		string FieldType,
		string ValueKind,
		bool IsRequired,
		bool AllowMarkdown,
		bool AllowCustomValue,
		int? Minimum,
		int? Maximum,
		IReadOnlyList<QuickTestOptionContext> Options);

	public sealed record QuickTestInputCellContext(
		int FieldId,
		string Title,
		string Value);

	/// <summary>
	/// Value is a nullable object, so an output cell can hold any type or null, while an input cell
	/// holds a string.
	/// </summary>
	public sealed record QuickTestOutputCellContext(
		int FieldId,
		object? Value);
}
