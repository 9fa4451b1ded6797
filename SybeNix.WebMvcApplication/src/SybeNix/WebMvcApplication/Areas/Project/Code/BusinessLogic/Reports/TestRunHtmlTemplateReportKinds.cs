namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports;

/// <summary>Bind-Type der Testlauf-Seitenversuch-Zuordnung, isoliert für den Report-Builder.</summary>
internal static class TestRunHtmlTemplateReportKinds
{
	/// <summary>
	/// Keep this value equal to PerformedTestsHtmlTemplateReportKinds.TestRun.
	/// </summary>
	internal const string TestRun = "testrun";
}
