/*
 * Tests bug filing and promoted attributes on the perform-tests page, a package's batch finish and
 * the test-runs grid's column layout. Most tests build page controls in process and call their
 * protected callback handlers with the JSON the client script would post. The bug dialog's
 * required field and the grid layout are driven instead through a real site served by SiteHost,
 * the first of them with a headless browser. Each test opens a WebFormsSession, signs in as admin
 * and builds its runs with TestRunWithResult. The two bug tests point the project at a local
 * tracker server through useMantis and read the filed issues back from that server.
 */
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BugTrackerApi.Common;
using DevExpress.Web;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Tests.Web;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.BusinessLogic;
using SybeNix.WebMain.Code.RepeaterItems.Attributes;
using SybeNix.WebMain.UI.Attributes;
using SybeNix.WebMain.UI.Bugtracker;
using SybeNix.WebMain.UI.MainWindow.Packages;
using Xunit;

namespace SybeNix.Tests.Net48.WebForms;

/// <summary>
/// The perform page's bugs and promoted attributes, the packages' "Finish selected" and the grids' toolbox.
/// </summary>
public class ResultBugsAndPackagesTests
{
    /// <summary>
    /// Flags for reaching the non-public instance members of System.Web that a request would
    /// normally set up.
    /// </summary>
    private const System.Reflection.BindingFlags Internal = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;

    /// <summary>A page of the site, handling the current request, with the master page's state bag.</summary>
    private sealed class SitePage : SybeNix.WebMain.Code.Base.AuthenticatedPageBase
    {
        public SitePage(params Control[] controls)
        {
            // The page gets the current HttpContext through Page's non-public SetContext, so its
            // Request, Response and Session read the context that WebFormsSession.Request
            // installed.
            typeof(Page).GetMethod("SetContext", Internal)!.Invoke(this, new object[] { HttpContext.Current });
            HttpContext.Current.Handler = this;
            // The value "page" matches the "page." prefix of the controller keys that these tests
            // pass to PerformTestController.
            var stateBag = new ASPxHiddenField { ID = "MainStateBag" };
            stateBag.Set("UniqueId", "page");
            Controls.Add(stateBag);
            // The given controls are added after the state bag, so they sit in the same control
            // tree as it and see this page as their Page.
            foreach (var control in controls)
                Controls.Add(control);
        }
    }

    /// <summary>The bug-tracker dialog's callback panel as the dialog's OK sends to it.</summary>
    private sealed class BugDialog : EditBugTrackerItemControl
    {
        /// <summary>
        /// Calls the protected callback handler directly, with the JSON the dialog's OK would post
        /// as the callback parameter.
        /// </summary>
        public void Send(string json) => OnDynamicContentPopUpCallbackPanelCallback(this, new CallbackEventArgsBase(json));
    }

    /// <summary>
    /// The bug is filed in two steps. The result callback leaves the controller's current result
    /// item, and the dialog's store command then files the bug against that item.
    /// </summary>
    [Fact]
    public void A_bug_added_to_a_failed_result_on_the_perform_page_is_filed_and_listed_in_its_grid()
    {
        using var tracker = new BugTrackerServer.TrackerServer();
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var data = new TestRunWithResult(project);
        useMantis(project, tracker);
        // Persists the tracker settings that useMantis set on the provider, before the controller
        // and the dialog read the project.
        project.Settings.Store();
        var failed = project.TestResultManager.CreateNewTestResult();
        failed.Name = "Failed";
        failed.ObjectID = "failure";
        failed.Store();
        var controller = new PerformTestController(project, data.Run.ID, "page.PerformTests.Controller");
        controller.Initialize();
        // Carries the failed result's ID with an empty attribute list. It gives the controller the
        // CurrentTestCaseResultItem that the dialog is bound to next.
        controller.HandleCallback(new CallbackEventArgs("{\"command\":6,\"data\":{\"ResultID\":" + failed.ID + ",\"Description\":\"<p>Wrong password accepted.</p>\",\"PromotedAttributeCollection\":[]}}"));

        // IsNew and Directly are true and IssueId is 0, so the store asks for a new issue with the
        // description given.
        new BugDialog { PlannedTestCaseResultItem = controller.CurrentTestCaseResultItem }
            .Send("{\"command\":\"store\",\"data\":{\"IsNew\":true,\"Directly\":true,\"IssueId\":0,\"Description\":\"<p>Wrong password accepted.</p>\"}}");

        var issue = Assert.Single(tracker.Issues("mantis"));
        // The description was sent as an HTML paragraph, and the test expects the issue to hold
        // only its text, without the <p> tags.
        Assert.Equal("Wrong password accepted.", issue.Description);
        // The result item's bug list must hold exactly one entry, and its IssueID is the tracker's
        // numeric ID written with the invariant culture.
        var listed = Assert.Single(MultiBugTrackerController.SelectBugTrackerItems(controller.CurrentTestCaseResultItem));
        Assert.Equal(issue.Id.ToString(System.Globalization.CultureInfo.InvariantCulture), listed.IssueID);
    }

    /// <summary>
    /// The summary is declared as a required entry field. OK with an empty summary must keep the
    /// dialog open and file nothing, and a second OK with both fields filled files exactly one
    /// issue.
    /// </summary>
    [Fact]
    public async Task The_bug_dialog_refuses_its_OK_while_the_required_summary_is_empty_and_files_the_issue_with_the_summary_and_description_entered()
    {
        using var tracker = new BugTrackerServer.TrackerServer();
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var data = new TestRunWithResult(project);
        var settings = useMantis(project, tracker);
        // A chained assignment: both settings become true, so "Add bug" opens the entry form and a
        // test case may carry more than one bug.
        settings.BugTrackerUseFormToEnterBug = settings.AllowMultipleBugsPerTestCase = true;
        var fields = settings.BugEnteringFieldInfos;
        fields.Add(new ConfigureBugEnteringFieldInfo(false) { FieldType = FieldType.Summary, Name = "Summary", InputRequired = true });
        fields.Add(new ConfigureBugEnteringFieldInfo(false) { FieldType = FieldType.Description, Name = "Description" });
        // The extended list is assigned back, so the provider's setter receives both new fields
        // before the settings are stored.
        settings.BugEnteringFieldInfos = fields;
        project.Settings.Store();
        using var site = new SiteHost(session, "admin");
        using var browser = await HeadlessBrowser.StartAsync();
        await browser.OpenAsync(new Uri(site.Address, "/testrun/run?run=" + data.Run.ID));

        // "Add bug" opens the dialog with the entry fields loaded; OK with the summary emptied shows the field's text.
        var refused = await browser.RunAsync("""
            const done = arguments[0], dialog = EditBugTrackerItemDialog.GetMainElement(), summary = () => dialog.querySelector('[name$=SummaryTextBox]'), loaded = summary();
            const click = (root, text) => [...root.querySelectorAll('button')].find(b => b.textContent === text).click();
            const wait = (ready, then) => { const timer = setInterval(() => { if (ready()) { clearInterval(timer); then(); } }, 100); };
            wait(() => performTests.settings.UseBugTrackerItemDialog !== undefined, () => {
                click(document, 'Add bug');
                wait(() => summary() !== loaded, () => { summary().value = ''; click(dialog, 'OK'); done(dialog.innerText); });
            });
            """);
        // The script returns the dialog's visible text, which must show the required field's
        // message.
        Assert.Contains("Please enter a value.", refused.GetString());
        // The refused OK must not have reached the tracker.
        Assert.Empty(tracker.Issues("mantis"));
        // Fills both inputs and clicks OK, then polls every 100 ms until the dialog is hidden. The
        // issue is therefore filed before the assertions below read the tracker.
        await browser.RunAsync("""
            const done = arguments[0], dialog = EditBugTrackerItemDialog.GetMainElement();
            dialog.querySelector('[name$=SummaryTextBox]').value = 'Wrong password accepted';
            dialog.querySelector('[name$=DescriptionTextBox]').value = 'The login page signs in with any password.';
            [...dialog.querySelectorAll('button')].find(b => b.textContent === 'OK').click();
            const timer = setInterval(() => { if (!EditBugTrackerItemDialog.GetVisible()) { clearInterval(timer); done(); } }, 100);
            """);

        var issue = Assert.Single(tracker.Issues("mantis"));
        Assert.Equal("Wrong password accepted", issue.Summary);
        Assert.Equal("The login page signs in with any password.", issue.Description);
    }

    /// <summary>The project's bug tracker: the stand-in's Mantis.</summary>
    private static ProjectPropertyGridProvider useMantis(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, BugTrackerServer.TrackerServer tracker)
    {
        // The bug tracker module hands out the project's settings provider, which the cast takes
        // as a ProjectPropertyGridProvider.
        var settings = (ProjectPropertyGridProvider)WebFormsHost.Current.BugTrackerModule.GetPropertyGridProvider(project);
        settings.BugTrackerIsActive = true;
        settings.BugtrackerType = BugTrackerType.MantisBugTracker;
        // The REST address is built on the local tracker server's base URL, so filed issues land
        // in its "mantis" list.
        settings.BugTrackerWebServiceUrl = tracker.BaseUrl + "mantis/api/rest/";
        settings.BugTrackerUserName = "tester";
        settings.BugTrackerPassword = "secret";
        settings.BugTrackerSecurityToken = "token";
        settings.BugTrackerProjectID = new ProjectIDInformation { ProjectID = 42 };
        // The provider comes back with the tracker settings unstored; callers change more settings
        // and then store project.Settings themselves.
        return settings;
    }

    /// <summary>The perform page's editors of the result's promoted attributes, bound as the page loads them.</summary>
    private sealed class PromotedAttributes : PromotedAttributesControl
    {
        /// <summary>
        /// Supplies the repeater that the control's markup would declare, so CoreLoad has somewhere
        /// to bind the rows.
        /// </summary>
        public PromotedAttributes() => AttributesDataList = new Repeater();

        /// <summary>
        /// Reads the rows back from what CoreLoad bound. The cast throws InvalidCastException if
        /// the data source is anything but an AttributeRepeaterItem array.
        /// </summary>
        public AttributeRepeaterItem[] Rows => (AttributeRepeaterItem[])AttributesDataList.DataSource;
    }

    [Fact]
    public void A_promoted_attribute_of_a_result_gets_its_editor_on_the_perform_page_and_is_stored_with_the_result()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var data = new TestRunWithResult(project);
        var style = project.AttributeManager.CreateNewAttributeStyle();
        style.Name = "Result facts";
        style.Store();
        var field = project.AttributeManager.CreateNewAttributeStyleField();
        field.AttributeStyle = style;
        field.Name = "Build";
        field.FieldType = AttributeStyleFieldType.TextBoxSingleLine;
        field.DynamicSettings["IsPromoted"] = "1";
        field.Store();
        // Replaces the project's attribute-style list with this one style for result items, so the
        // style's promoted field applies to every result.
        project.Settings.SettingsAttributeStyles.All = new[] { new ProjectSettingsAttributeStyle { StyleFor = AttributeStyleFor.PlannedTestCaseResultItems, StyleValue = style } };
        project.Settings.Store();
        var controller = new PerformTestController(project, data.Run.ID, "page.PerformTests.Controller");
        controller.Initialize();

        var editors = new PromotedAttributes();
        editors.CoreLoad(controller.CurrentTestCaseResultItem);
        // The single row must be the promoted "Build" field, shown by its label.
        Assert.Equal("Build", Assert.Single(editors.Rows).LabelIntelligent);
        // The attribute entry names the field by its ID and carries "1.2.3" as the value to be
        // stored with the Passed result.
        controller.HandleCallback(new CallbackEventArgs("{\"command\":6,\"data\":{\"ResultID\":" + data.Passed.ID + ",\"Description\":\"\",\"PromotedAttributeCollection\":[{\"Type\":\"Text\",\"FieldID\":\"" + field.ID + "\",\"ClientID\":\"pac_1\",\"AttributeID\":\"1\",\"Value\":\"1.2.3\"}]}}"));

        var resultItem = project.TestRunManager.GetPlannedTestCaseVariantByID(data.Variant.ID).ResultItem;
        // The value is read back through the attribute manager for the stored result item and that
        // field.
        Assert.Equal("1.2.3", project.AttributeManager.GetAttribute(resultItem, project.AttributeManager.GetAttributeStyleFieldByID(field.ID)).Value);
    }

    /// <summary>A package's test cases, whose "Finish selected" sends the ticked cases to the control's callback.</summary>
    private sealed class PackageTestCases : PackageTestCasesControl
    {
        /// <summary>
        /// Runs the protected callback handler as the client's "Finish selected" would, and returns
        /// the answer the handler left in args.Result.
        /// </summary>
        public string Send(string json)
        {
            var args = new CallbackEventArgs(json);
            onTestCasesCallback(this, args);
            return args.Result;
        }
    }

    /// <summary>
    /// Each TestRunWithResult makes its own package. The second run's plan is therefore moved into
    /// the first package, and both variants end up in one package.
    /// </summary>
    [Fact]
    public void Finish_selected_gives_several_test_cases_of_a_package_the_chosen_result_at_once()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var first = new TestRunWithResult(project);
        var second = new TestRunWithResult(project).Variant;
        second.PlannedTestCase.TestRun.TestPlan.TestContainer = first.Package;
        second.PlannedTestCase.TestRun.TestPlan.Store();
        var failed = project.TestResultManager.CreateNewTestResult();
        failed.Name = "Failed";
        failed.Store();
        var control = new PackageTestCases();
        // Hosting the control in a SitePage gives it a Page that handles the current request and
        // carries the master page's state bag.
        new SitePage(control);

        // Both variant IDs go in rtcvIds, and trId names the Failed result. One call must give
        // both variants that result and the description.
        var answer = control.Send("{\"command\":\"batchFinishTestCases\",\"data\":{\"rtcvIds\":[\"" + first.Variant.ID + "\",\"" + second.ID + "\"],\"trId\":\"" + failed.ID + "\",\"description\":\"Fails on the build server.\"}}");

        // The handler answers only with a command for the client to reload its grid.
        Assert.Equal("{\"command\":\"refreshGrid\"}", answer);
        // Reloaded by ID, so the values checked are the stored ones and not the objects the test
        // created.
        foreach (var variant in new[] { first.Variant, second })
        {
            var resultItem = project.TestRunManager.GetPlannedTestCaseVariantByID(variant.ID).ResultItem;
            Assert.Equal(failed.ID, resultItem.TestResultID);
            Assert.Equal("Fails on the build server.", resultItem.Description);
        }
    }

    /// <summary>
    /// Runs against the real site, so the grid's layout is kept by the site between requests and
    /// read back with a fresh GET.
    /// </summary>
    [Fact]
    public void Columns_hidden_in_the_test_runs_toolbox_stay_hidden_after_a_reload_until_the_layout_is_reset()
    {
        using var session = new WebFormsSession();
        new TestRunWithResult(session.SignIn("admin"));
        using var site = new SiteHost(session, "admin");
        site.Open("/testruns");

        // Two columns moved to the customization window, each by its check box there.
        site.Callback("TestRunsGridView", "COLUMNMOVE|Path");
        // Each callback moves one column, named by its field, into the customization window.
        site.Callback("TestRunsGridView", "COLUMNMOVE|State");
        // A new GET that drops the form state, so the hidden columns can only come from the layout
        // the site stored.
        site.Open("/testruns");
        Assert.Contains(">Test run</th>", site.Page);
        // The column moved as "Path" is the one headed "Test plan", as these assertions expect.
        Assert.DoesNotContain(">Test plan</th>", site.Page);
        Assert.DoesNotContain(">State</th>", site.Page);
        // Posts back with the link button whose __doPostBack target ends in ResetLayoutControl as
        // the event target, and the page it answers is checked below.
        site.PostBack("ResetLayoutControl");
        Assert.Contains(">Test plan</th>", site.Page);
        Assert.Contains(">State</th>", site.Page);
    }
}
