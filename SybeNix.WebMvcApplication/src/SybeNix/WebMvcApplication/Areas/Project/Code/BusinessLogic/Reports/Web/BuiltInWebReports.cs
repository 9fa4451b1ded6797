/*
 * Supplies localized UI labels for the built-in web reports and registers the built-in report
 * providers with a report central. Each text property reads its WebUiRes entry on every access
 * instead of storing a copy. Registration adds two standard providers and two comparison
 * providers.
 */
using SybeNix.PlugInConnector.Specific.Reporting.Web;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reports.Web;

internal static class BuiltInWebReportText
{
    public static string StandardReport => WebUiRes.UiWebReportStandard_Manual;

    public static string CompareTestRuns => WebUiRes.UiWebReportCompareTestRuns_Manual;

    public static string CompareTestPlans => WebUiRes.UiWebReportCompareTestPlans_Manual;

    public static string Results => WebUiRes.UiTestResults_277FE25D;

    public static string Result => WebUiRes.UiResult_55B76C55;

    public static string Columns => WebUiRes.UiColumns_CD4D0A85;

    public static string SortBy => WebUiRes.UiWebReportSortBy_Manual;

    public static string Descending => WebUiRes.UiWebReportDescending_Manual;

    public static string FilterText => WebUiRes.UiFilter_Manual;

    public static string HideEmptyRows => WebUiRes.UiWebReportHideRowsWithoutValues_Manual;

    public static string TestRuns => WebUiRes.UiTestRuns_A44BDBD8;

    public static string TestPlans => WebUiRes.UiTestPlans_8675F299;

    public static string Date => WebUiRes.UiDate_1675B89B;

    public static string Environment => WebUiRes.UiEnvironment_BDF4469D;

    public static string Path => WebUiRes.UiPath_040A3F7E;

    public static string TestCase => WebUiRes.UiTestCase_926CE325;

    public static string Variant => WebUiRes.UiVariant_BCEB847A;

    public static string Description => WebUiRes.UiDescription_076F651B;

    public static string BugTrackerId => WebUiRes.UiBugTrackerId_3994C065;

    public static string Duration => WebUiRes.UiDuration_2CC28C18;

    public static string Tester => WebUiRes.UiTester_5079AEF8;

    public static string Count => WebUiRes.UiCount_42B6BD81;

    public static string Percent => WebUiRes.UiPercent_3BE74C9B;

    public static string Total => WebUiRes.UiWebReportTotal_Manual;

    public static string Generated => WebUiRes.UiWebReportGenerated_Manual;

    public static string NoResult => WebUiRes.UiWebReportNoResult_Manual;

    public static string SelectAtLeastTwo => WebUiRes.UiWebReportSelectAtLeastTwo_Manual;
}

internal static class BuiltInWebReportProviderRegistration
{
    /// <summary>
    /// With WebReportProviderCentral every key must be new, so these built-in keys are taken before
    /// any plug-in gets to register, and a plug-in reusing one is rejected.
    /// </summary>
    public static void AddTo(IWebReportCentral central)
    {
        // The two standard providers share one type and differ only in their key and the second
        // argument passed in.
        central.Add(new BuiltInStandardWebReportProvider("builtin.test-run.standard", "TestRun"));
        central.Add(new BuiltInStandardWebReportProvider("builtin.test-plan.standard", "TestPlan"));
        central.Add(new BuiltInTestPlanRunComparisonWebReportProvider());
        central.Add(new BuiltInTestContainerPlanComparisonWebReportProvider());
    }
}
