using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using BugTrackerApi.Common;
using DevExpress.Web;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.BusinessLogic;
using SybeNix.WebMain.Code.RepeaterItems.Attributes;
using SybeNix.WebMain.Code.UI;
using SybeNix.WebMain.UI.Attributes;
using SybeNix.WebMain.UI.Bugtracker;
using SybeNix.WebMain.UI.Helper.Controls;
using SybeNix.WebMain.UI.MainWindow.Packages;
using Xunit;

namespace SybeNix.Tests.Net48.WebForms;

/// <summary>
/// The perform page's bugs and promoted attributes, the packages' "Finish selected" and the grids' toolbox.
/// </summary>
public class ResultBugsAndPackagesTests
{
    private const System.Reflection.BindingFlags Internal = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;

    /// <summary>A page of the site, handling the current request, with the master page's state bag.</summary>
    private sealed class SitePage : SybeNix.WebMain.Code.Base.AuthenticatedPageBase
    {
        public SitePage(params Control[] controls)
        {
            typeof(Page).GetMethod("SetContext", Internal)!.Invoke(this, new object[] { HttpContext.Current });
            HttpContext.Current.Handler = this;
            var stateBag = new ASPxHiddenField { ID = "MainStateBag" };
            stateBag.Set("UniqueId", "page");
            Controls.Add(stateBag);
            foreach (var control in controls)
                Controls.Add(control);
        }
    }

    /// <summary>The bug-tracker dialog's callback panel as the dialog's OK sends to it.</summary>
    private sealed class BugDialog : EditBugTrackerItemControl
    {
        public void Send(string json) => OnDynamicContentPopUpCallbackPanelCallback(this, new CallbackEventArgsBase(json));
    }

    /// <summary>An entry field of the dialog, with the cells its markup declares.</summary>
    private sealed class EntryField : BugTrackerDynamicItemControl
    {
        public EntryField()
        {
            NameColumn = new HtmlTableCell();
            NameControl = new ASPxLabel();
            ValueColumn = new HtmlTableCell();
            ValuePlaceHolderControl = new PlaceHolder();
        }

        public Control Input => ValuePlaceHolderControl.Controls[0];
    }

    [Fact]
    public void A_bug_added_to_a_failed_result_on_the_perform_page_is_filed_and_listed_in_its_grid()
    {
        using var tracker = new BugTrackerServer.TrackerServer();
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        var data = new TestRunWithResult(project);
        var settings = (ProjectPropertyGridProvider)WebFormsHost.Current.BugTrackerModule.GetPropertyGridProvider(project);
        settings.BugTrackerIsActive = true;
        settings.BugtrackerType = BugTrackerType.MantisBugTracker;
        settings.BugTrackerWebServiceUrl = tracker.BaseUrl + "mantis/api/rest/";
        settings.BugTrackerUserName = "tester";
        settings.BugTrackerPassword = "secret";
        settings.BugTrackerSecurityToken = "token";
        settings.BugTrackerProjectID = new ProjectIDInformation { ProjectID = 42 };
        project.Settings.Store();
        var failed = project.TestResultManager.CreateNewTestResult();
        failed.Name = "Failed";
        failed.ObjectID = "failure";
        failed.Store();
        var controller = new PerformTestController(project, data.Run.ID, "page.PerformTests.Controller");
        controller.Initialize();
        controller.HandleCallback(new CallbackEventArgs("{\"command\":6,\"data\":{\"ResultID\":" + failed.ID + ",\"Description\":\"<p>Wrong password accepted.</p>\",\"PromotedAttributeCollection\":[]}}"));

        // The dialog's summary and description are inputs whose values the store reads.
        foreach (var type in new[] { FieldType.Summary, FieldType.Description })
            Assert.IsAssignableFrom<ASPxTextBox>(new EntryField { Info = new ConfigureBugEnteringFieldInfo(false) { FieldType = type, Name = "Field" } }.Input);
        new BugDialog { PlannedTestCaseResultItem = controller.CurrentTestCaseResultItem }
            .Send("{\"command\":\"store\",\"data\":{\"IsNew\":true,\"Directly\":true,\"IssueId\":0,\"Description\":\"<p>Wrong password accepted.</p>\"}}");

        var issue = Assert.Single(tracker.Issues("mantis"));
        Assert.Equal("Wrong password accepted.", issue.Description);
        var listed = Assert.Single(MultiBugTrackerController.SelectBugTrackerItems(controller.CurrentTestCaseResultItem));
        Assert.Equal(issue.Id.ToString(System.Globalization.CultureInfo.InvariantCulture), listed.IssueID);
    }

    /// <summary>The perform page's editors of the result's promoted attributes, bound as the page loads them.</summary>
    private sealed class PromotedAttributes : PromotedAttributesControl
    {
        public PromotedAttributes() => AttributesDataList = new Repeater();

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
        project.Settings.SettingsAttributeStyles.All = new[] { new ProjectSettingsAttributeStyle { StyleFor = AttributeStyleFor.PlannedTestCaseResultItems, StyleValue = style } };
        project.Settings.Store();
        var controller = new PerformTestController(project, data.Run.ID, "page.PerformTests.Controller");
        controller.Initialize();

        var editors = new PromotedAttributes();
        editors.CoreLoad(controller.CurrentTestCaseResultItem);
        Assert.Equal("Build", Assert.Single(editors.Rows).LabelIntelligent);
        controller.HandleCallback(new CallbackEventArgs("{\"command\":6,\"data\":{\"ResultID\":" + data.Passed.ID + ",\"Description\":\"\",\"PromotedAttributeCollection\":[{\"Type\":\"Text\",\"FieldID\":\"" + field.ID + "\",\"ClientID\":\"pac_1\",\"AttributeID\":\"1\",\"Value\":\"1.2.3\"}]}}"));

        var resultItem = project.TestRunManager.GetPlannedTestCaseVariantByID(data.Variant.ID).ResultItem;
        Assert.Equal("1.2.3", project.AttributeManager.GetAttribute(resultItem, project.AttributeManager.GetAttributeStyleFieldByID(field.ID)).Value);
    }

    /// <summary>A package's test cases, whose "Finish selected" sends the ticked cases to the control's callback.</summary>
    private sealed class PackageTestCases : PackageTestCasesControl
    {
        public string Send(string json)
        {
            var args = new CallbackEventArgs(json);
            onTestCasesCallback(this, args);
            return args.Result;
        }
    }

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
        new SitePage(control);

        var answer = control.Send("{\"command\":\"batchFinishTestCases\",\"data\":{\"rtcvIds\":[\"" + first.Variant.ID + "\",\"" + second.ID + "\"],\"trId\":\"" + failed.ID + "\",\"description\":\"Fails on the build server.\"}}");

        Assert.Equal("{\"command\":\"refreshGrid\"}", answer);
        foreach (var variant in new[] { first.Variant, second })
        {
            var resultItem = project.TestRunManager.GetPlannedTestCaseVariantByID(variant.ID).ResultItem;
            Assert.Equal(failed.ID, resultItem.TestResultID);
            Assert.Equal("Fails on the build server.", resultItem.Description);
        }
    }

    /// <summary>The grids' toolbox, whose "Reset layout" the user clicks.</summary>
    private sealed class ToolBox : GridViewToolBox
    {
        public void ClickResetLayout()
        {
            try
            {
                ResetLayoutControl_Click(this, EventArgs.Empty);
            }
            catch (ThreadAbortException)
            {
                // Ends the response after the redirect to the page again.
                Thread.ResetAbort();
            }
        }
    }

    [Fact]
    public void The_grid_toolbox_resets_a_layout_the_user_changed()
    {
        using var session = new WebFormsSession();
        var project = session.SignIn("admin");
        session.Request("/testruns");
        var grid = new PersistentStateGridView { ID = "TestRunsGridView", ClientInstanceName = "TestRunsGridView" };
        grid.Columns.Add(new GridViewDataTextColumn { FieldName = "Name" });
        grid.Columns.Add(new GridViewDataTextColumn { FieldName = "Path" });
        var toolBox = new ToolBox { AttachToGridControlID = grid.ID };
        var page = new SitePage(toolBox, grid);
        string layout() => project.UserManager.GetUserBySamName("admin").DynamicSettings[page.ClientID + "." + grid.ClientID + ".ClientLayout"] as string;

        // The user hides a column (moves it to the customization window): the layout is stored with the user.
        typeof(Control).GetMethod("OnLoad", Internal)!.Invoke(grid, new object[] { EventArgs.Empty });
        ((ICallbackEventHandler)grid).RaiseCallbackEvent("COLUMNMOVE|Path");
        Assert.Contains("Path:0:0", layout());
        toolBox.ClickResetLayout();
        Assert.Equal(string.Empty, layout());
    }

    [Fact]
    public void The_local_resources_the_site_reads_are_texts()
    {
        foreach (var (file, key) in new[]
                 {
                     ("UI/MainWindow/Start/App_LocalResources/Index.aspx.resx", "ErrorNoFilterRights"),
                     ("UI/Bugtracker/App_LocalResources/BugTrackerDynamicItemControl.ascx.resx", "ErrorText.NotSupportedField"),
                     ("UI/Bugtracker/App_LocalResources/BugTrackerDynamicItemControl.ascx.resx", "ErrorText.RequiredField"),
                 })
        {
            var text = XDocument.Load(Path.Combine(siteFolder(), file)).Root!.Elements("data").Single(d => (string)d.Attribute("name") == key).Element("value")!.Value;
            Assert.DoesNotContain(key, text);
            Assert.Contains(" ", text);
        }
    }

    private static string siteFolder([CallerFilePath] string path = "") => Path.Combine(Path.GetDirectoryName(path)!, "../../../033_SybeNixWebMain/src");
}
