namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;

/// <summary>Bind types of the test-library-template-page-attempt assignment, isolated for the report builder.</summary>
internal static class TestLibraryHtmlTemplateReportKinds
{
	/// <summary>
	/// The values are lowercase names of the bound object; keep them stable once they are in use.
	/// </summary>
	internal const string TestUnit = "testunit";
	internal const string TestCase = "testcase";
	internal const string TestCaseVariant = "testcasevariant";
}
