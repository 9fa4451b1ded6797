/*
 * Gives desktop Razor views a typed model and shared text and HTML helpers. DesktopRenderModel
 * carries the project, user and tree selection; DesktopRazorPage resolves localized texts and
 * state names with the current UI culture, falling back to the key or enum name, and chooses
 * between HTML encoding and sanitizing for output.
 */
using System.Globalization;
using System.Net;
using Microsoft.AspNetCore.Mvc.Razor;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Properties;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.MainHtmlRendering;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.DesktopViews;

using TestCase = SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase;
using TestRun = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun;
using PlannedTestCase = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCase;
using Resources = SybeNix.Runtime.Properties.Resources;

public abstract class DesktopRazorPage : RazorPage<DesktopRenderModel>
{
    /// <summary>
    /// TX looks its keys up here; a missing resource makes the key itself the format string, so
    /// TX("Count", 3) with no resource returns "Count".
    /// </summary>
    private static readonly System.Resources.ResourceManager Texts = new("SybeNix.WebMvcApplication.Localization.DesktopViewsRes", typeof(DesktopRazorPage).Assembly);
    /// <summary>Resolves a view text with the current UI culture.</summary>
    public string TX(string key, params object?[] args) =>
        string.Format(CultureInfo.CurrentCulture, Texts.GetString(key, CultureInfo.CurrentUICulture) ?? key, args);
    /// <summary>
    /// The resource name is a prefix plus the enum's declared name; with no resource for the UI
    /// culture the declared name is shown. Review states use their own prefix.
    /// </summary>
    public static string StateText(TestRunState state) => Resources.ResourceManager.GetString("SR_TestRunState_" + state.DeclaredName(), CultureInfo.CurrentUICulture) ?? state.DeclaredName();
    public static string StateText(ReviewItemState state) => Resources.ResourceManager.GetString("SR_ReviewEditState_" + state.DeclaredName(), CultureInfo.CurrentUICulture) ?? state.DeclaredName();
    public static string he(string? value) => WebUtility.HtmlEncode(value);
    /// <summary>
    /// Unlike he, keeps markup and passes it through the sanitizer.
    /// </summary>
    public static string xss(string? value) => DesktopHtmlSanitizer.Sanitize(value);
    /// <summary>
    /// Null or empty input is returned unchanged. Any '&lt;' sends the whole value to the sanitizer
    /// with no break conversion; otherwise it is encoded and CRLF reduced to LF so each break gives
    /// one tag, e.g. "a\r\nb &amp; c" becomes "a&lt;br /&gt;b &amp;amp; c".
    /// </summary>
    public static string nl2br(string? value) => string.IsNullOrEmpty(value) ? value! : value.Contains('<') ? DesktopHtmlSanitizer.Sanitize(value) : WebUtility.HtmlEncode(value).Replace("\r\n", "\n").Replace("\n", "<br />");
}

/// <summary>
/// Read-only: the three constructor values are exposed as given and everything else is derived from
/// them.
/// </summary>
public sealed class DesktopRenderModel(Runtime.Code.BusinessLogic.Projects.Project? project, User? user, DBObjectBase? item)
{
    public Runtime.Code.BusinessLogic.Projects.Project? CurrentProject { get; } = project;
    public User? CurrentUser { get; } = user;
    public DBObjectBase? CurrentSelectedTreeObject { get; } = item;
    /// <summary>
    /// Checks visibility with the project and user given to the constructor, the same context as
    /// CurrentProject and CurrentUser.
    /// </summary>
    public bool CanView(DBObjectBase? value) => DesktopViewAccess.CanViewObject(project, user, value);
    /// <summary>
    /// Each typed view is null unless the selection is of that type; as one is an interface, an
    /// object may satisfy it as well as a class.
    /// </summary>
    public ReqFolder? CurrentReqFolder => CurrentSelectedTreeObject as ReqFolder;
    public ReqDocument? CurrentReqDocument => CurrentSelectedTreeObject as ReqDocument;
    public ReqChapter? CurrentReqChapter => CurrentSelectedTreeObject as ReqChapter;
    public TestPlan? CurrentTestPlan => CurrentSelectedTreeObject as TestPlan;
    public TestContainer? CurrentTestContainer => CurrentSelectedTreeObject as TestContainer;
    public TestUnit? CurrentTestUnit => CurrentSelectedTreeObject as TestUnit;
    public TestCase? CurrentTestCase => CurrentSelectedTreeObject as TestCase;
    public TestRun? CurrentTestRun => CurrentSelectedTreeObject as TestRun;
    public TestEnvironment? CurrentTestEnvironment => CurrentSelectedTreeObject as TestEnvironment;
    public PlannedTestCase? CurrentPlannedTestCase => CurrentSelectedTreeObject as PlannedTestCase;
    public IPlannedTestDescriptions? CurrentPlannedTestDescription => CurrentSelectedTreeObject as IPlannedTestDescriptions;
    public PlannedTestCaseVariant? CurrentPlannedTestCaseVariant => CurrentSelectedTreeObject as PlannedTestCaseVariant;
    public TestCaseVariant? CurrentTestCaseVariant => CurrentSelectedTreeObject as TestCaseVariant;
    public PlannedTestCaseResultItem? CurrentPlannedTestCaseResultItem => CurrentSelectedTreeObject as PlannedTestCaseResultItem;
    public PlannedTestUnit? CurrentPlannedTestUnit => CurrentSelectedTreeObject as PlannedTestUnit;
    /// <summary>
    /// Dates that SybeNixDateTimeHelper does not accept as valid are shown as a dash.
    /// </summary>
    public string GetDateStringOrEmptyPlaceholder(DateTime date) => SybeNixDateTimeHelper.IsDateValid(date) ? date.ToShortDateString() : "–";
}
