namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;

/// <summary>
/// Bind types of the performed-tests template-page-attempt assignment, isolated for the report builder.
/// </summary>
internal static class PerformedTestsHtmlTemplateReportKinds
{
	/// <summary>
	/// These bind types cover the planning hierarchy from container down to planned variant.
	/// </summary>
	internal const string TestContainer = "testcontainer";
	internal const string TestPlan = "testplan";
	internal const string TestTemplate = "testtemplate";
	internal const string TestEnvironment = "testenvironment";
	/// <summary>
	/// Same string as TestRunHtmlTemplateReportKinds.TestRun, so both bind the same type.
	/// </summary>
	internal const string TestRun = "testrun";
	internal const string PlannedTestUnit = "plannedtestunit";
	internal const string PlannedTestCase = "plannedtestcase";
	internal const string PlannedTestCaseVariant = "plannedtestcasevariant";
}
