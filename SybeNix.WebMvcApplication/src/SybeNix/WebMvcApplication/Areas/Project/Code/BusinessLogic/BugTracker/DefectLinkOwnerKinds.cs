namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;

/// <summary>
/// The kinds of objects a defect can be linked to, as the web API and the AI actions name them.
/// </summary>
public static class DefectLinkOwnerKinds
{
	public const string TestCase = "test-case";
	public const string PlannedTestCase = "planned-test-case";
	public const string TestResult = "test-result";
	public const string RequirementChapter = "requirement-chapter";

	/// <summary>
	/// Maps a kind in any casing, or one of its short names, to its normal form; null when unknown.
	/// </summary>
	public static string? Normalize(string? kind) => kind?.Trim().ToLowerInvariant() switch
	{
		TestCase or "testcase" or "case" => TestCase,
		PlannedTestCase or "plannedtestcase" or "planned-case" => PlannedTestCase,
		TestResult or "testresult" or "result" => TestResult,
		RequirementChapter or "requirementchapter" or "requirement" or "chapter" => RequirementChapter,
		_ => null
	};
}

/// <summary>
/// The input types of the fields of a defect form.
/// </summary>
public static class DefectFieldTypes
{
	public const string Title = "title";
	public const string Description = "description";
	public const string Text = "text";
	public const string Select = "select";
	public const string MultiSelect = "multiselect";
	public const string DateTime = "datetime";
	public const string Attachments = "attachments";
}
