/*
 * Exercises the WebForms site's pages, controls, handlers and controllers, mostly in process. Each
 * test opens a WebFormsSession, which installs an HttpContext with a shared session, signs in and
 * builds data with TestRunWithResult. Page and control subclasses nested here set by hand the
 * fields that markup would declare, attach the current HttpContext through non-public System.Web
 * members, and expose protected handlers for the test to call. Redirects end a response with
 * ThreadAbortException, which the wrappers reset so the test can read the response after it.
 * Settings written to the static FlexibleConfigurationManager are removed in finally blocks. A few
 * tests use SiteHost to request pages from the real site instead.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI.HtmlControls;
using DevExpress.Web;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using SybeNix.ReportRuntime.Code;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Search;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.Helper;
using SybeNix.RuntimeBase.Code.Config;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.BusinessLogic;
using SybeNix.WebMain.Code.RepeaterItems.Base;
using SybeNix.WebMain.Code.RepeaterItems.TestPlansAndRuns;
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Factory;
using SybeNix.WebMain.Code.WebServices.Information;
using SybeNix.WebMain.UI.Entrance;
using SybeNix.WebMain.UI.MainWindow.TestPlansAndRuns;
using SybeNix.WebMain.UI.TestPlansAndRuns.PlannedTestCases;
using SybeNix.WebMain.UI.TestPlansAndRuns.TestRuns;
using SybeNix.WebMain.UI.TestUnitsAndCases.TestCases;
using SybeNix.WebMain.WebServices;
using Xunit;

namespace SybeNix.Tests.Net48.WebForms;

public class WebFormsTests
{
    /// <summary>The sign-in page with the controls its markup declares.</summary>
    private sealed class SignInPage : LogIn
    {
        /// <summary>
        /// The combo box of projects is created invisible, and the name and password boxes carry
        /// the credentials the test gives.
        /// </summary>
        public SignInPage(string userName, string password)
        {
            projectComboBox = new ASPxComboBox { Visible = false };
            projectLabel = new System.Web.UI.WebControls.Label();
            userNameTextBox = new ASPxTextBox { Text = userName };
            passwordTextBox = new ASPxTextBox { Text = password };
            var form = new System.Web.UI.HtmlControls.HtmlForm();
            Controls.Add(form);
            form.Controls.Add(projectComboBox);
            form.Controls.Add(userNameTextBox);
            form.Controls.Add(passwordTextBox);
            // As the request starts the page: the page handles the current request, and the form of the master
            // page registers itself.
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            typeof(System.Web.UI.Page).GetMethod("SetContext", flags)!.Invoke(this, new object[] { HttpContext.Current });
            HttpContext.Current.Handler = this;
            typeof(System.Web.UI.Page).GetMethod("RegisterForm", flags)!.Invoke(this, new object[] { form });
        }

        /// <summary>
        /// True once the page has registered the startup script keyed "ErrorText" for its own type;
        /// the test reads that as the error being shown.
        /// </summary>
        public bool ShowsError => ClientScript.IsStartupScriptRegistered(GetType(), "ErrorText");

        /// <summary>
        /// Runs the page's load handler directly, as the request for the page would.
        /// </summary>
        public void Open() => Page_Load(this, EventArgs.Empty);

        /// <summary>
        /// Calls the sign-in button's handler. On success it redirects, which ends the response
        /// with the abort caught below.
        /// </summary>
        public void ClickLogIn()
        {
            try
            {
                logInButton_Click(this, EventArgs.Empty);
            }
            catch (ThreadAbortException)
            {
                // Ends the response after the redirect to the start page.
                Thread.ResetAbort();
            }
        }
    }

    /// <summary>
    /// The first attempt must show the error and sign nobody in. A new request in the same session
    /// must then sign in with the right password and redirect to the start page.
    /// </summary>
    [Fact]
    public void The_sign_in_page_refuses_a_wrong_password_and_signs_the_user_in_with_the_right_one()
    {
        using var session = new WebFormsSession();
        var admin = session.SignIn("admin").UserManager.GetUserBySamName("admin");
        admin.Password = "secret";
        admin.Store();
        // No project is open, so the sign-in page has to open the project itself.
        WebFormsHost.Current.CloseCurrentProject();

        var wrong = new SignInPage("admin", "wrong");
        wrong.ClickLogIn();
        Assert.True(wrong.ShowsError);
        Assert.Null(WebFormsHost.Current.CurrentUser);

        // A fresh HttpContext with an empty response that shares the earlier session state, so the
        // redirect checked below belongs to the second attempt.
        session.Request("/login");
        var right = new SignInPage("admin", "secret");
        right.ClickLogIn();
        Assert.False(right.ShowsError);
        Assert.Equal("admin", WebFormsHost.Current.CurrentUser.SamName);
        Assert.EndsWith("/start", HttpContext.Current.Response.RedirectLocation);
    }

    [Fact]
    public void A_sign_in_link_with_malformed_ids_shows_the_sign_in_form()
    {
        using var session = new WebFormsSession();
        session.SignIn("admin");
        WebFormsHost.Current.CloseCurrentProject();
        // Lets the project list find the session's project under its root folder. The key is
        // removed in finally because the static settings outlast the test.
        FlexibleConfigurationManager.AppSettings.All["projectSearchFolderPaths"] = session.Root.FullName;
        try
        {
            session.Request("/login", "u=1&p=2");
            // Opening the page must not throw for these query values, and must leave the session
            // without a signed-in user.
            new SignInPage("", "").Open();
            Assert.Null(WebFormsHost.Current.CurrentUser);
        }
        finally
        {
            FlexibleConfigurationManager.AppSettings.All.Remove("projectSearchFolderPaths");
        }
    }

    /// <summary>
    /// Flags for the non-public instance members of Page, Control and HttpContext reached through
    /// reflection below.
    /// </summary>
    private const System.Reflection.BindingFlags Internal = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;

    /// <summary>
    /// The start-a-run page with the controls its markup declares, no variants to choose, and the master page's error
    /// text with the view state the previous response left it.
    /// </summary>
    private sealed class StartRunPage : QueryTestRunStartParameters
    {
        /// <summary>
        /// A sequence control that offers no variants to choose: its grid exists, and the control
        /// is invisible.
        /// </summary>
        private sealed class NoVariants : PlannedTestCaseVariantsSequenceControl
        {
            public NoVariants()
            {
                VariantsGridView = new SybeNix.WebMain.Code.UI.PersistentStateGridView();
                Visible = false;
            }
        }

        private readonly HtmlGenericControl _errorText = new("div");

        /// <summary>
        /// The only plan is in the combo box and selected, and the environment combo box is hidden.
        /// </summary>
        public StartRunPage(TestPlan plan, string title, object errorTextViewState)
        {
            testPlanComboBox = new ASPxComboBox();
            testPlanComboBox.Items.Add(plan.Name, plan.ID);
            testPlanComboBox.SelectedIndex = 0;
            titleTextBox = new ASPxTextBox { Text = title };
            environmentComboBox = new ASPxComboBox { Visible = false };
            variantSequenceControl = new NoVariants();
            Controls.Add(_errorText);
            typeof(System.Web.UI.Control).GetMethod("TrackViewState", Internal)!.Invoke(_errorText, null);
            // View-state tracking is turned on before loading, and then the state saved by the
            // previous page is loaded. A value set in the earlier request is seen as if it came
            // back with the posted form.
            typeof(System.Web.UI.Control).GetMethod("LoadViewStateRecursive", Internal)!.Invoke(_errorText, new[] { errorTextViewState });
            HttpContext.Current.Handler = this;
        }

        public override HtmlGenericControl ErrorTextControl => _errorText;

        /// <summary>
        /// Saves the div's view state as at the end of a response, so the next request's page can
        /// be given it.
        /// </summary>
        public object ErrorTextViewState => typeof(System.Web.UI.Control).GetMethod("SaveViewStateRecursive", Internal)!.Invoke(_errorText, null);

        /// <summary>
        /// Calls the start button's handler. When the run is started it redirects, ending the
        /// response with the abort caught below.
        /// </summary>
        public void ClickStart()
        {
            try
            {
                startButton_Click(this, EventArgs.Empty);
            }
            catch (ThreadAbortException)
            {
                // Ends the response after the redirect to the new run.
                Thread.ResetAbort();
            }
        }
    }

    [Fact]
    public void The_start_run_page_starts_the_run_when_the_form_is_posted_again_corrected()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var plan = new TestRunWithResult(project).Run.TestPlan;

        // With an empty title, the first start must put an error text on the page.
        var withoutTitle = new StartRunPage(plan, "", null);
        withoutTitle.ClickStart();
        Assert.False(string.IsNullOrEmpty(withoutTitle.ErrorText));

        session.Request("/testrun/new");
        // The second page gets the error div's state from the first, as a corrected form posted
        // again would bring it back.
        new StartRunPage(plan, "Corrected", withoutTitle.ErrorTextViewState).ClickStart();
        Assert.Contains(project.TestRunManager.GetAllTestRuns(plan).Cast<Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun>(), run => run.Name == "Corrected");
        // Only the path of the redirect is compared; the query after '?' is dropped.
        Assert.EndsWith("/testrun/run", HttpContext.Current.Response.RedirectLocation.Split('?')[0]);
    }

    /// <summary>The test case editor's Description and Review tabs with the controls their markup declares.</summary>
    private sealed class DescriptionTab : TestCaseEditDescriptionControl
    {
        /// <summary>
        /// Supplies the HTML editor that the tab's markup would declare.
        /// </summary>
        public DescriptionTab() => DescriptionControl = new DevExpress.Web.ASPxHtmlEditor.ASPxHtmlEditor();

        public DevExpress.Web.ASPxHtmlEditor.ASPxHtmlEditor Editor => DescriptionControl;
    }

    private sealed class ReviewTab : TestCaseEditReviewControl
    {
        /// <summary>
        /// Supplies the review-state combo box and the comment literal that the tab's markup would
        /// declare.
        /// </summary>
        public ReviewTab()
        {
            ReviewStateControl = new ASPxComboBox();
            ReviewCommentLiteral = new System.Web.UI.WebControls.Literal();
        }

        public ASPxComboBox State => ReviewStateControl;
    }

    /// <summary>
    /// Round trip through both tabs. FillItemToControls loads the case into the editors, the test
    /// edits them, FillControlsToItem writes them back, and the case stored and reloaded by ID must
    /// hold the new values.
    /// </summary>
    [Fact]
    public void The_test_case_editor_shows_and_saves_the_description_and_the_review_state()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var testCase = new TestRunWithResult(project).Variant.TestCaseVariant.TestCase;
        testCase.DescriptionRaw = "<p>Enter the password.</p>";
        testCase.Store();
        var description = new DescriptionTab { AssociatedTestCase = testCase };
        var review = new ReviewTab { AssociatedTestCase = testCase };

        description.FillItemToControls();
        review.FillItemToControls();
        Assert.Equal("<p>Enter the password.</p>", description.Editor.Html);
        description.Editor.Html = "<p>Enter the new password.</p>";
        // The combo box holds the review state as its integer value.
        review.State.Value = (int)Runtime.Code.BusinessLogic.Reviews.ReviewItemState.ForReview;
        description.FillControlsToItem();
        review.FillControlsToItem();
        testCase.Store();

        var stored = project.TestCaseManager.GetTestCaseByID(testCase.ID);
        Assert.Equal("<p>Enter the new password.</p>", stored.DescriptionRaw);
        Assert.Equal(Runtime.Code.BusinessLogic.Reviews.ReviewItemState.ForReview, stored.ReviewState);
    }

    /// <summary>The test case editor with the controls its markup declares for each tab.</summary>
    private sealed class TestCaseEditorPage : TestCaseEdit
    {
        private sealed class TestCaseTab : TestCaseEditTestCaseControl
        {
            public TestCaseTab(string title) => TitleControl = new ASPxTextBox { Text = title };
        }

        private sealed class AttachmentsTab : TestCaseEditAttachmentsControl
        {
            public AttachmentsTab() => UploadAttachment = new ASPxUploadControl();
        }

        private sealed class AttributesTab : TestCaseEditAttributesControl
        {
            public AttributesTab() => AttributesRepeater = new System.Web.UI.WebControls.Repeater();
        }

        /// <summary>
        /// Each tab of the editor is given the controls its markup would declare. The information
        /// tab is used as its own type.
        /// </summary>
        public TestCaseEditorPage(string title)
        {
            TestCaseEditTestCaseControl = new TestCaseTab(title);
            TestCaseEditDescriptionControl = new DescriptionTab();
            TestCaseEditAttachmentsControl = new AttachmentsTab();
            TestCaseEditAttributesControl = new AttributesTab();
            TestCaseEditReviewControl = new ReviewTab();
            TestCaseEditInformationControl = new TestCaseEditInformationControl();
            typeof(System.Web.UI.Page).GetMethod("SetContext", Internal)!.Invoke(this, new object[] { HttpContext.Current });
            HttpContext.Current.Handler = this;
        }

        /// <summary>
        /// Calls the OK button's handler directly.
        /// </summary>
        public void ClickOK() => OKButton_Click(this, EventArgs.Empty);
    }

    [Fact]
    public void A_test_case_added_in_the_editor_gets_its_variant_and_the_next_number_of_its_unit()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var unit = new TestRunWithResult(project).Variant.TestCaseVariant.TestCase.TestUnit;

        // The query names the unit that the editor adds the new case to.
        session.Request("/testcase/edit", "unit=" + unit.ID);
        new TestCaseEditorPage("Expired password").ClickOK();

        // The unit is reloaded by ID, and exactly one of its cases must have the new title.
        var added = project.TestUnitManager.GetTestUnitByID(unit.ID).ChildTestCases.Cast<TestCase>().Single(testCase => testCase.Title == "Expired password");
        Assert.NotNull(added.PrimaryVariant);
        // The unit already holds "Valid password", so the test expects the added case's numbered
        // title to start at "1.2".
        Assert.StartsWith("1.2", added.TitleIntelligent);
    }

    /// <summary>
    /// Runs against the real site. SiteHost.Open asserts a success status, so opening the editor
    /// with no case or unit must itself succeed, and the start page must still load after it.
    /// </summary>
    [Fact]
    public void The_site_keeps_answering_after_the_test_case_editor_is_opened_without_a_case_or_unit()
    {
        using var session = new WebFormsSession();
        session.SignIn("admin");
        using var site = new SiteHost(session, "admin");

        site.Open("/testcase/edit");
        Assert.Matches("<title>\\s*Start\\s*</title>", site.Open("/start"));
    }

    /// <summary>The start page's tree, whose callback the menus' delete entries send their message to.</summary>
    private sealed class StartTree : SybeNix.WebMain.UI.MainWindow.Start.LeftTree.TreeControl
    {
        /// <summary>
        /// Calls the tree's protected callback handler with a JSON message as the menus send it.
        /// </summary>
        public void Send(string message) => TreeCallback_Callback(this, new CallbackEventArgs(message));
    }

    [Fact]
    public void The_tree_deletes_a_test_case_and_a_test_unit_on_the_menus_messages()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var testCase = new TestRunWithResult(project).Variant.TestCaseVariant.TestCase;
        var unit = project.TestUnitManager.CreateNewTestUnit();
        unit.Title = "Checkout";
        unit.Store();

        // Each message names the item by its ID field; both must be gone when looked up again.
        new StartTree().Send("{\"message\":\"deleteTestCase\",\"testCaseID\":" + testCase.ID + "}");
        new StartTree().Send("{\"message\":\"deleteTestUnit\",\"testUnitID\":" + unit.ID + "}");

        Assert.Null(project.TestCaseManager.GetTestCaseByID(testCase.ID));
        Assert.Null(project.TestUnitManager.GetTestUnitByID(unit.ID));
    }

    /// <summary>
    /// Both items are deleted before the messages arrive. The test passes only if the handler
    /// returns without throwing for IDs that no longer exist.
    /// </summary>
    [Fact]
    public void The_tree_skips_the_delete_of_a_test_case_and_a_test_unit_another_user_already_deleted()
    {
        using var session = new WebFormsSession();
        var testCase = new TestRunWithResult(session.SignIn("admin")).Variant.TestCaseVariant.TestCase;
        var unit = testCase.TestUnit;
        testCase.Delete();
        unit.Delete();

        new StartTree().Send("{\"message\":\"deleteTestCase\",\"testCaseID\":" + testCase.ID + "}");
        new StartTree().Send("{\"message\":\"deleteTestUnit\",\"testUnitID\":" + unit.ID + "}");
    }

    [Fact]
    public void The_tree_menu_of_a_test_plan_opens_the_new_run_page_from_the_site_root()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var plan = new TestRunWithResult(project).Run.TestPlan;

        var actions = TreeMenuUserActionsFactory.ParseFromItem(plan);

        // The address starts at the site root and names the plan by its ID in the query.
        Assert.Equal("/testrun/new?plan=" + plan.ID, actions.UrlStartNewTestRunOnTestPlan);
    }

    [Fact]
    public void The_tree_node_of_a_plan_without_runs_expands_to_the_plans_template()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        // A second plan in the same package, with no runs of its own.
        var plan = project.TestRunManager.CreateNewTestPlan();
        plan.Name = "Smoke";
        plan.TestContainer = new TestRunWithResult(project).Package;
        plan.Store();
        var item = new SybeNix.WebMain.Code.UI.MainTreeItems.TestPlanTreeListItem { Item = plan };
        // Both event args are made through their non-public constructors, with the tree item as
        // the only argument.
        var node = (DevExpress.Web.ASPxTreeList.TreeListVirtualModeNodeCreatingEventArgs)Activator.CreateInstance(typeof(DevExpress.Web.ASPxTreeList.TreeListVirtualModeNodeCreatingEventArgs), Internal, null, new object[] { item }, null);
        var children = (DevExpress.Web.ASPxTreeList.TreeListVirtualModeCreateChildrenEventArgs)Activator.CreateInstance(typeof(DevExpress.Web.ASPxTreeList.TreeListVirtualModeCreateChildrenEventArgs), Internal, null, new object[] { item }, null);

        item.ConfigureNode(node);
        item.PopulateChildren(children);

        // The node of a plan without runs must still be expandable, and its only child must be the
        // template item.
        Assert.False(node.IsLeaf);
        Assert.IsType<SybeNix.WebMain.Code.UI.MainTreeItems.TestTemplateTreeItem>(Assert.Single(children.Children));
    }

    [Fact]
    public void The_search_finds_a_test_unit_whose_title_alone_matches()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        new TestRunWithResult(project);

        // "Sign" matches the unit title "Sign-in" and not the case title "Valid password", so
        // exactly one hit is expected.
        var found = new SearchManager().SearchSubStringInTestLibrary(new SearchInfo { SearchFor = "Sign", SearchIn = SearchIn.All, User = project.Settings.CurrentUser });

        // The hit must come from the table named TestSuits.
        Assert.Equal("TestSuits", Assert.Single(found).TableName);
    }

    [Fact]
    public void The_project_list_holds_a_project_not_yet_upgraded_beside_the_others()
    {
        using var session = new WebFormsSession();
        // A second copy of the blank project that, unlike the session's project, gets no new ID
        // and no upgrade.
        var pending = new DirectoryInfo(Path.Combine(session.Root.FullName, "Pending"));
        SybeNixFileHelper.CopyFolderTree(WebFormsHost.Current.StationaryNewBlankFolder.FullName, pending.FullName);
        new ProjectHelper().AdjustConfigurationFileName(pending);
        FlexibleConfigurationManager.AppSettings.All["projectSearchFolderPaths"] = session.Root.FullName;
        try
        {
            // The session's project and the pending copy both lie under the root, so the list must
            // hold both of them.
            Assert.Equal(2, WebFormsHost.Current.AllAvailableProjects.Length);
        }
        finally
        {
            FlexibleConfigurationManager.AppSettings.All.Remove("projectSearchFolderPaths");
        }
    }

    [Fact]
    public void The_perform_tests_controller_stores_the_chosen_result_on_the_run()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var data = new TestRunWithResult(project);
        var passed = data.Passed;

        // The controller key starts with "page", the UniqueId the SitePage state bag carries in
        // the other test class.
        var controller = new PerformTestController(project, data.Run.ID, "page.PerformTests.Controller");
        controller.Initialize();
        // Carries the Passed result's ID and an HTML description. After the call, the stored
        // result item, its raw description and the run's last performed variant are all checked.
        var args = new CallbackEventArgs("{\"command\":6,\"data\":{\"ResultID\":" + passed.ID + ",\"Description\":\"<p>Works.</p>\",\"PromotedAttributeCollection\":[]}}");
        controller.HandleCallback(args);

        var resultItem = project.TestRunManager.GetPlannedTestCaseVariantByID(data.Variant.ID).ResultItem;
        Assert.Equal(passed.ID, resultItem.TestResultID);
        Assert.Equal("<p>Works.</p>", resultItem.DescriptionRaw);
        Assert.Equal(data.Variant.ID, project.TestRunManager.GetTestRunByID(data.Run.ID).LastPerformedPlannedTestCaseVariant.ID);
    }

    [Fact]
    public void The_perform_tests_controller_leaves_the_result_of_a_test_case_another_tester_has_open()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var data = new TestRunWithResult(project);
        var tester = project.UserManager.CreateNewUser();
        tester.SamName = "tester";
        tester.Store();
        project.Settings.CurrentUserSamName = "tester";
        // The tester's controller stays open, by its using, until the end of the test, so the
        // variant is held by another user while admin sends the result.
        using var open = new PerformTestController(project, data.Run.ID, "tester.PerformTests.Controller");
        open.Initialize();

        project.Settings.CurrentUserSamName = "admin";
        var controller = new PerformTestController(project, data.Run.ID, "page.PerformTests.Controller");
        controller.Initialize();
        controller.HandleCallback(new CallbackEventArgs("{\"command\":6,\"data\":{\"ResultID\":" + data.Passed.ID + ",\"Description\":\"\",\"PromotedAttributeCollection\":[]}}"));

        // The null-conditional covers a variant that has no result item at all. Either way, the
        // Passed result must not have been stored.
        Assert.NotEqual(data.Passed.ID, project.TestRunManager.GetPlannedTestCaseVariantByID(data.Variant.ID).ResultItem?.TestResultID);
    }

    /// <summary>
    /// A second unit with its own planned case is added to the same run. A callback with an empty
    /// result must move the controller to the other case, and its answer must name that case's
    /// unit.
    /// </summary>
    [Fact]
    public void The_perform_tests_controller_names_the_unit_of_the_test_case_it_moves_to()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var data = new TestRunWithResult(project);
        var unit = project.TestUnitManager.CreateNewTestUnit();
        unit.Title = "Checkout";
        unit.Store();
        var testCase = project.TestCaseManager.CreateNewTestCase();
        testCase.Title = "Pay by card";
        testCase.TestUnit = unit;
        TestCaseController.CreateDefaultVariants(testCase, null);
        var plannedUnit = project.TestRunManager.CreateNewPlannedTestUnit();
        plannedUnit.TestPlan = data.Run.TestPlan;
        plannedUnit.TestRun = data.Run;
        plannedUnit.TestUnit = unit;
        // The planned unit gets the unit's title, which the path shown for it is read from.
        plannedUnit.Title = unit.Title;
        plannedUnit.Store();
        var plannedCase = project.TestRunManager.CreateNewPlannedTestCase();
        plannedCase.TestPlan = data.Run.TestPlan;
        plannedCase.TestRun = data.Run;
        plannedCase.PlannedTestUnit = plannedUnit;
        plannedCase.TestCase = testCase;
        plannedCase.Store();
        var variant = project.TestRunManager.CreateNewPlannedTestCaseVariant();
        variant.PlannedTestCase = plannedCase;
        variant.TestCaseVariant = testCase.PrimaryVariant;
        variant.Store();

        var controller = new PerformTestController(project, data.Run.ID, "page.PerformTests.Controller");
        controller.Initialize();
        // The unit path of the case the controller starts on, kept to prove that the answer names
        // a different one.
        var before = controller.CurrentVariant.PlannedTestCase.PlannedTestUnit.VisualPathIntelli;
        var args = new CallbackEventArgs("{\"command\":0,\"data\":{\"ResultID\":0,\"Description\":\"\",\"PromotedAttributeCollection\":[]}}");
        controller.HandleCallback(args);

        // The answer is JSON whose data object carries TestUnitPath.
        var answer = (Dictionary<string, object>)new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(args.Result)["data"];
        Assert.Equal(controller.CurrentVariant.PlannedTestCase.PlannedTestUnit.VisualPathIntelli, answer["TestUnitPath"]);
        Assert.NotEqual(before, answer["TestUnitPath"]);
    }

    /// <summary>The perform-tests page, as the request for it starts the page.</summary>
    private sealed class PerformPage : PerformTests
    {
        /// <summary>
        /// The page is given the current context and made the request's handler, as a request for
        /// it would do.
        /// </summary>
        public PerformPage()
        {
            typeof(System.Web.UI.Page).GetMethod("SetContext", Internal)!.Invoke(this, new object[] { HttpContext.Current });
            HttpContext.Current.Handler = this;
            // As while the server processes the request: a redirect ends the response there.
            typeof(HttpContext).GetMethod("BeginTimeoutPossible", Internal)!.Invoke(HttpContext.Current, null);
        }

        /// <summary>
        /// Exposes the protected jump combo box, so the test can supply the one the markup would
        /// declare.
        /// </summary>
        public ASPxComboBox JumpList
        {
            get => DirectJumpComboBox;
            set => DirectJumpComboBox = value;
        }

        /// <summary>
        /// Runs the page's state check. For a run without test cases it redirects, ending the
        /// response with the abort caught below.
        /// </summary>
        public void Open()
        {
            try
            {
                CheckPageState();
            }
            catch (ThreadAbortException)
            {
                // Ends the response after the redirect.
                Thread.ResetAbort();
            }
        }
    }

    [Fact]
    public void The_perform_tests_page_of_a_run_without_test_cases_shows_the_runs_details()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var planned = new TestRunWithResult(project).Run;
        // A second run of the same plan and environment, with no planned test cases.
        var run = project.TestRunManager.CreateNewTestRun();
        run.Name = "Empty";
        run.TestPlan = planned.TestPlan;
        run.TestEnvironment = planned.TestEnvironment;
        run.Store();

        session.Request("/testrun/run", "run=" + run.ID);
        new PerformPage().Open();
        // The redirect must lead to the run's details page, addressed by the run's ID.
        Assert.EndsWith("/testrun/" + run.ID, HttpContext.Current.Response.RedirectLocation);
    }

    [Fact]
    public void The_perform_pages_jump_list_holds_only_the_runs_test_cases_and_an_entry_opens_its_case()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var data = new TestRunWithResult(project);
        session.Request("/testrun/run", "run=" + data.Run.ID);
        // The jump list must exist before the fill method runs, as the markup would have created
        // it.
        var page = new PerformPage { JumpList = new ASPxComboBox() };
        // The master page's state bag, whose ID names the page's controller.
        var stateBag = new ASPxHiddenField { ID = "MainStateBag" };
        stateBag.Set("UniqueId", "perform");
        page.Controls.Add(stateBag);
        // The fill method is private, so it is called through reflection.
        typeof(PerformTests).GetMethod("fillDirectJumpComboBox", Internal)!.Invoke(page, null);

        // The run holds one variant, so the list must hold exactly one entry, whose text ends with
        // that variant's title.
        var entry = Assert.Single(page.JumpList.Items);
        Assert.EndsWith(data.Variant.TitleIntelligent, entry.Text);
        // The entry's value goes back as the VariantID of the callback, which must make that
        // variant the controller's current one.
        page.Controller.HandleCallback(new CallbackEventArgs("{\"command\":2,\"data\":{\"ResultID\":0,\"VariantID\":\"" + entry.Value + "\",\"Description\":\"\",\"PromotedAttributeCollection\":[]}}"));
        Assert.Equal(data.Variant.ID, page.Controller.CurrentVariant.ID);
    }

    [Fact]
    public void The_dashboard_query_counts_the_results_of_a_package()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var data = new TestRunWithResult(project);
        var passed = data.Passed;
        // One result item of the Passed result for the package's only variant.
        var resultItem = project.TestRunManager.CreateNewPlannedTestCaseResultItem();
        resultItem.PlannedTestCaseVariant = data.Variant;
        resultItem.TestResultID = passed.ID;
        resultItem.Store();

        // The query is built for the package ID and the hierarchy IDs recalculated for the
        // package.
        var sql = DashboardQueryController.GetQuery(data.Package.ID, HierarchyHelper.RecalculateMyHierarchyIDs(data.Package));
        var rows = project.DataQuerier.ExecuteTable(sql).Rows.Cast<DataRow>().ToArray();

        var row = Assert.Single(rows);
        Assert.Equal(passed.Name, row["Result"]);
        Assert.Equal(1, Convert.ToInt32(row["Count"]));
        // One item out of one carries the result, so the row counts 1 and 1 / 1 gives 100.0
        // percent.
        Assert.Equal(100.0, Convert.ToDouble(row["Percent"]));
    }

    /// <summary>The dashboard filter editor of a tree node, as its popup's address names the node.</summary>
    private sealed class FilterEditor : SybeNix.WebMain.UI.MainWindow.Start.DashboardFilter.DashboardFilterEditControl
    {
        /// <summary>
        /// The popup page is given the current context and becomes the control's Page, so the
        /// control reads the request's query, which names the tree node.
        /// </summary>
        public FilterEditor()
        {
            var popup = new SybeNix.WebMain.UI.MainWindow.Start.DashboardFilter.DashboardFilterEditPopup();
            typeof(System.Web.UI.Page).GetMethod("SetContext", Internal)!.Invoke(popup, new object[] { HttpContext.Current });
            ((System.Web.UI.Control)this).Page = popup;
        }

        /// <summary>
        /// The viewstate argument is inserted as raw JSON, without quotes, into the callback
        /// parameter.
        /// </summary>
        public string Send(string command, string viewstate)
        {
            var args = new CallbackEventArgs("{\"command\":\"" + command + "\",\"viewstate\":" + viewstate + "}");
            DashboardFilterCallback_Callback(this, args);
            return args.Result;
        }
    }

    [Fact]
    public void A_dashboard_filter_made_and_stored_in_the_editor_keeps_the_plans_dashboard_to_its_results()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var data = new TestRunWithResult(project);
        var failed = project.TestResultManager.CreateNewTestResult();
        failed.Name = "Failed";
        failed.Store();
        var resultItem = project.TestRunManager.CreateNewPlannedTestCaseResultItem();
        resultItem.PlannedTestCaseVariant = data.Variant;
        resultItem.TestResultID = data.Passed.ID;
        resultItem.Store();
        var plan = data.Run.TestPlan;

        // The query names the plan's tree node as its ID and UniqueID joined by an underscore, the
        // same key the filter is later looked up by.
        session.Request("/UI/MainWindow/Start/DashboardFilter/DashboardFilterEditPopup", "VisualParentPath=Regression&NodeKeyValue=" + plan.ID + "_" + plan.UniqueID);
        var added = new FilterEditor().Send("add", "{}");
        // The "add" answer's result object carries the new filter's FilterID, which the "store"
        // command then refers to.
        var id = ((Dictionary<string, object>)new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(added)["result"])["FilterID"];
        // Stores the filter under a name, keeping only results of the Failed result's ID.
        new FilterEditor().Send("store", "{\"LoadedFilterID\":" + id + ",\"FilterName\":\"Only failed\",\"FilterParameters\":{\"TestResult\":[\"" + failed.ID + "\"]}}");

        var filter = Assert.Single(project.FilterManager.GetUserRelatedDashboardFiltersByTreeNode(plan.ID + "_" + plan.UniqueID).Cast<Runtime.Code.BusinessLogic.Filtering.DashboardFilter>());
        Assert.Equal("Only failed", filter.Name);
        var info = new Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids.DashboardFillInformation(project);
        info.Grid.AddCumulatedTableColumns();
        // The dashboard grid is filled with the plan's variants through the stored filter. The
        // only result item is Passed, so the filter must leave no rows.
        info.Grid.AddCumulatedRows(null, plan.GetAllPlannedTestCaseVariantsDeepFlat(new Runtime.Code.BusinessLogic.TestPlansAndRuns.Common.ItemGetInformation { AdHocCache = info.Grid.AdHocCache }), plan, true, out _, filter);
        Assert.Empty(info.Grid.CumulatedTable.Rows);
    }

    [Fact]
    public void The_dashboards_report_menu_lists_the_report_templates_of_the_plans_template_folder()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var plan = new TestRunWithResult(project).Run.TestPlan;
        // The folder follows the pattern the lookup expects: resources, then the category's folder
        // in lower case.
        var folder = Directory.CreateDirectory(Path.Combine(session.Root.FullName, "Resources", "testplan"));
        File.WriteAllText(Path.Combine(folder.FullName, "report-Results.repx"), "<XtraReportsLayoutSerializer />");
        // The alternative resources folder is the parent of "testplan", so the lookup finds the
        // template in that subfolder.
        project.Settings.RawAlternativeResourcesFolderPath = folder.Parent!.FullName;

        var report = Assert.Single(ReportItemController.SelectReportItems("TestPlan", plan.ID));
        // The menu text is the file name without the "report-" prefix and the ".repx" extension:
        // "report-Results.repx" gives "Results".
        Assert.Equal("Results", report.MenuText);
    }

    [Fact]
    public void The_plans_report_menu_lists_a_report_stored_where_the_web_servers_report_designer_stores_it()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var plan = new TestRunWithResult(project).Run.TestPlan;
        // The designer's path: the project's resources, the category's folder in lower case, "report-<name>.repx".
        var folder = Directory.CreateDirectory(Path.Combine(project.LocalResourcesFolderPath.FullName, "testplan"));
        File.WriteAllText(Path.Combine(folder.FullName, "report-Plan overview.repx"), "<XtraReportsLayoutSerializer />");

        // Contains rather than Single, so other entries in the menu do not fail the test.
        Assert.Contains(ReportItemController.SelectReportItems("TestPlan", plan.ID), report => report.MenuText == "Plan overview");
    }

    [Fact]
    public void The_test_unit_and_test_case_displays_caption_each_value()
    {
        using var session = new WebFormsSession();
        var testCase = new TestRunWithResult(session.SignIn("admin")).Variant.TestCaseVariant.TestCase;
        using var site = new SiteHost(session, "admin");
        // The page's text as the browser shows it, and the start page's details of a tree node.
        static string shown(string html) => Regex.Replace(HttpUtility.HtmlDecode(Regex.Replace(html, "<script.*?</script>|<[^>]*>", " ", RegexOptions.Singleline)), "\\s+", " ");
        // Sends the content panel's refresh callback for a tree node given by type and ID, and
        // returns the answer as shown text.
        string details(string type, int id) => shown(site.Callback("ContentCallbackPanel", "{\"Command\":\"refresh\",\"FocusedNodeKey\":\"" + type + "\",\"Type\":\"" + type + "\",\"ID\":" + id + "}"));
        site.Open("/start");

        // The expected text uses this process's short date format, so it matches only while the
        // site renders dates in the same culture.
        var today = DateTime.Today.ToShortDateString();
        Assert.Contains("Modified: " + today + ", Administrator Created: " + today + ", Administrator", details("TestUnit", testCase.TestUnit.ID));
        // The case's details must show its unit and an estimated duration of zero.
        Assert.Contains("Test unit: Sign-in Estimated duration: 00:00", details("TestCase", testCase.ID));
        // The test case page itself must show the same caption and value.
        Assert.Contains("Test unit: Sign-in Estimated duration: 00:00", shown(site.Open("/testcase/" + testCase.ID)));
    }

    /// <summary>The test case display's header (the title) with the controls its markup declares.</summary>
    private sealed class TestCaseHeader : DisplayTestCaseControl
    {
        private sealed class NoData : SybeNix.WebMain.UI.Helper.Controls.NoDataToDisplay
        {
            /// <summary>
            /// Supplies the panel that the no-data control's markup would declare.
            /// </summary>
            public NoData() => NoTestCaseToDisplayPanel = new ASPxPanel();
        }

        /// <summary>
        /// The header mode, with every control the display's markup would declare, including the
        /// no-data panel.
        /// </summary>
        public TestCaseHeader()
        {
            titlecompact = new HtmlGenericControl("div");
            contentcompact = new HtmlGenericControl("div");
            TitleLabel = new System.Web.UI.WebControls.Label();
            TestCaseContentPanel = new ASPxPanel();
            NoTestCaseToDisplayPanel = new NoData();
            DisplayMode = ControlDisplayMode.Header;
        }

        /// <summary>
        /// The label text the display wrote, read back as it stands, without decoding.
        /// </summary>
        public string Title => TitleLabel.Text;
    }

    [Fact]
    public void The_test_case_display_shows_the_title_of_a_planned_case_as_text()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var planned = new TestRunWithResult(project).Variant;
        var plannedCase = planned.PlannedTestCase;
        plannedCase.Title = "The <Enter> key submits the form";
        plannedCase.Store();

        var header = new TestCaseHeader();
        header.CoreLoad(project.TestRunManager.GetPlannedTestCaseVariantByID(planned.ID));

        // The angle brackets of the title must arrive HTML-encoded in the label, so they show as
        // text.
        Assert.Contains("The &lt;Enter&gt; key submits the form", header.Title);
    }

    /// <summary>The report page, as the request of a report link starts it.</summary>
    private sealed class ReportPage : SybeNix.WebMain.UI.Reporting.ShowReport
    {
        /// <summary>
        /// The page is given the current context, as the request of a report link would give it.
        /// </summary>
        public ReportPage() => typeof(System.Web.UI.Page).GetMethod("SetContext", Internal)!.Invoke(this, new object[] { HttpContext.Current });

        public void Open() => Page_Load(this, EventArgs.Empty);
    }

    /// <summary>The request's path as routing reads it.</summary>
    private sealed class LinkContext(string path) : HttpContextBase
    {
        /// <summary>
        /// Route matching reads the request's app-relative path, "~" plus the path, followed by
        /// PathInfo, which is empty here.
        /// </summary>
        public override HttpRequestBase Request => new LinkRequest(path);

        private sealed class LinkRequest(string path) : HttpRequestBase
        {
            public override string AppRelativeCurrentExecutionFilePath => "~" + path;

            public override string PathInfo => string.Empty;
        }
    }

    /// <summary>
    /// A report layout is stored for the plan's category, and the URL of its menu entry is
    /// requested. The answer must be a PDF whose first page is the plan's name, and the same URL
    /// with its "h=" value changed must be answered with 404.
    /// </summary>
    [Fact]
    public void The_dashboards_report_link_answers_the_plans_report_as_pdf_and_an_unknown_one_404()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var plan = new TestRunWithResult(project).Run.TestPlan;
        // A layout as the report designer exports it: the report bound to its query, then the query without the connection.
        var folder = Directory.CreateDirectory(Path.Combine(session.Root.FullName, "Resources", "testplan"));
        var path = Path.Combine(folder.FullName, "report-Plan.repx");
        var layout = new XtraReport();
        layout.Parameters.Add(new Parameter { Name = "ElementID", Type = typeof(int), Value = 0 });
        layout.Bands.Add(new DetailBand { Controls = { new XRLabel { ExpressionBindings = { new ExpressionBinding("BeforePrint", "Text", "[Name]") } } } });
        var processor = new ReportFileProcessor(layout);
        processor.Definition.ConnectionString = project.ConnectionString.ConnectionString;
        // The query reads the plan's name, and {{ElementID}} in it refers to the report parameter
        // of that name.
        processor.Definition.Queries.Add(new EvtaLioDesignerQueryDefinition { Name = "Plans", Query = "SELECT [Name] FROM [TestPlans] WHERE [ID] = {{ElementID}}" });
        processor.Definition.ApplyToReport(layout);
        // The layout is saved first; the data source definition is then appended to the saved
        // file.
        layout.SaveLayoutToXml(path);
        processor.AppendDataSourceToReportXmlFile(path, true);
        project.Settings.RawAlternativeResourcesFolderPath = folder.Parent!.FullName;
        var url = Assert.Single(ReportItemController.SelectReportItems("TestPlan", plan.ID)).Url;

        // Splits the link at '?' into path and query, so it expects exactly one '?'.
        MemoryStream open(string link)
        {
            session.Request(link.Split('?')[0], link.Split('?')[1]);
            var routes = new System.Web.Routing.RouteCollection();
            SybeNix.WebMain.App_Start.RouteConfig.RegisterRoutes(routes);
            var context = new LinkContext(HttpContext.Current.Request.Path);
            // RequestContext gets a public setter through reflection, and the route data found for
            // the link is put into it, as routing would before the page runs.
            typeof(HttpRequest).GetProperty("RequestContext")!.SetValue(HttpContext.Current.Request, new System.Web.Routing.RequestContext(context, routes.GetRouteData(context)));
            var body = new MemoryStream();
            // The response body passes through this filter. Flush below pushes it into the
            // MemoryStream that is returned.
            HttpContext.Current.Response.Filter = body;
            new ReportPage().Open();
            HttpContext.Current.Response.Flush();
            return body;
        }

        using var pdf = UglyToad.PdfPig.PdfDocument.Open(open(url).ToArray());
        Assert.Equal("application/pdf", HttpContext.Current.Response.ContentType);
        Assert.Equal(plan.Name, pdf.GetPage(1).Text);
        // The changed value no longer matches, and the page must answer with 404.
        open(url.Replace("h=", "h=x"));
        Assert.Equal(404, HttpContext.Current.Response.StatusCode);
    }

    [Fact]
    public void The_inline_image_handler_answers_a_file_of_the_projects_inline_images_folder_and_not_one_beside_the_project()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        // One file in the project's inline images folder, and one with the same name beside the
        // project in the session root.
        var image = Path.Combine(project.HtmlEditorInlineImagesBaseFolderPath.FullName, "image.jpg");
        var other = Path.Combine(session.Root.FullName, "image.jpg");
        File.WriteAllText(image, "inline image");
        File.WriteAllText(other, "other file");

        string open(string path)
        {
            // The path is passed as a file URI, URL-encoded into the query.
            session.Request("/GetInlineImage.ashx", "path=" + HttpUtility.UrlEncode(new Uri(path).AbsoluteUri));
            var body = new MemoryStream();
            HttpContext.Current.Response.Filter = body;
            try
            {
                new SybeNix.WebMain.UI.Attachments.GetInlineImage().ProcessRequest(HttpContext.Current);
            }
            catch (ThreadAbortException)
            {
                // Ends the response after the image.
                Thread.ResetAbort();
            }
            // Flush pushes whatever the handler wrote through the filter into the buffer.
            HttpContext.Current.Response.Flush();
            return System.Text.Encoding.UTF8.GetString(body.ToArray());
        }

        Assert.Equal("inline image", open(image));
        // The file beside the project must not be answered, so the body stays empty.
        Assert.Equal(string.Empty, open(other));
    }

    [Fact]
    public void The_report_inline_image_handler_answers_an_image_of_the_projects_inline_images_folder_and_not_one_beside_the_project()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var image = Path.Combine(project.HtmlEditorInlineImagesBaseFolderPath.FullName, "image.png");
        var other = Path.Combine(session.Root.FullName, "image.png");
        // The same 4×4 PNG is written to both places, so only the location decides the answer.
        using (var bitmap = new System.Drawing.Bitmap(4, 4))
        {
            bitmap.Save(image, System.Drawing.Imaging.ImageFormat.Png);
            bitmap.Save(other, System.Drawing.Imaging.ImageFormat.Png);
        }

        int open(string path)
        {
            // The query asks for a 2×2 image and passes the plain, URL-encoded file path.
            session.Request("/GetReportInlineImage.ashx", "width=2&height=2&path=" + HttpUtility.UrlEncode(path));
            // The body goes into a MemoryStream and is not read; only the status code is checked.
            HttpContext.Current.Response.Filter = new MemoryStream();
            new SybeNix.WebMain.UI.Reporting.GetReportInlineImage().ProcessRequest(HttpContext.Current);
            return HttpContext.Current.Response.StatusCode;
        }

        Assert.Equal(200, open(image));
        // The image outside the inline images folder must be answered with 404.
        Assert.Equal(404, open(other));
    }

    [Fact]
    public void The_test_runs_list_shows_a_run_whose_cached_result_a_stored_result_cleared()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var data = new TestRunWithResult(project);
        // The run list as it is fetched for the current user; it holds the single run of the test
        // data.
        var runs = new Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRunController(project).GetAllTestRunsForUser(project.Settings.CurrentUser);
        var item = Assert.Single(RepeaterItemCollectionBase<TestRunRepeaterItem, Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun>.GetItemsFromArray(runs));
        // The first read of the result, before any result item exists.
        var before = item.Result;

        // Storing a result clears the run's cached result (kept as NULL).
        var resultItem = project.TestRunManager.CreateNewPlannedTestCaseResultItem();
        resultItem.PlannedTestCaseVariant = data.Variant;
        resultItem.TestResultID = data.Passed.ID;
        resultItem.Store();
        // A stored result clears the run's cached value, which the cache table then holds as NULL.
        Assert.Equal(DBNull.Value, project.DataQuerier.ExecuteValue("SELECT [ValueInteger] FROM [PersistentCache] WHERE [ObjectType]='TestRuns'"));

        // Record.Exception returns null when the delegate does not throw, so reading the result
        // again with the cache cleared must succeed.
        Assert.Null(Record.Exception(() => before = item.Result));
    }

    [Fact]
    public void The_windows_client_service_refuses_a_wrong_api_key()
    {
        // The key is set in the static settings and removed in finally, so it does not outlast the
        // test.
        SybeNix.RuntimeBase.Code.Config.FlexibleConfigurationManager.AppSettings.All["serviceApiKey"] = "the-key";
        try
        {
            var service = new WindowsClientService();
            var refused = Assert.ThrowsAny<Exception>(() => service.DoWork("another-key"));
            // The test expects the refusal's message to start with "5000:".
            Assert.StartsWith("5000:", refused.Message);
            // A wrong key must also be refused when it comes inside the e-mail request's ApiKey.
            Assert.ThrowsAny<Exception>(() => service.SendEMailMessage(new SvcEMailSendInformation { ApiKey = "another-key", ReceiverEMailAddresses = new[] { "tester@example.invalid" } }));
            // With the configured key, the same call must return a non-empty answer.
            Assert.False(string.IsNullOrEmpty(service.DoWork("the-key")));
        }
        finally
        {
            SybeNix.RuntimeBase.Code.Config.FlexibleConfigurationManager.AppSettings.All.Remove("serviceApiKey");
        }
    }
}
