/*
 * Runs the web page on which a tester works through a test run one test case variant at a time. A
 * PerformTestController is kept in session state under a key built from the page's UniquePageID.
 * Postbacks and callbacks of the same page therefore share one position in the run, and the getter
 * creates and initializes that controller on first use from the "run" query value. Page_Load
 * checks the page state first, which can redirect away. Only on the first request does it mark the
 * run as under test, jump to a requested variant and fill the labels, combo boxes and control
 * visibility. The callback handlers and the child controls' request events all read the
 * controller's current item, so they follow whatever the controller last moved to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using DevExpress.Web;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.WebForms;
using Ralvenor.VoyagerLibrary.WebForms.Base;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.BusinessLogic;
using SybeNix.WebMain.Code.Base;
using SybeNix.WebMain.Code.UI;
using SybeNix.WebMain.UI.Helper.MasterPages;
using SybeNix.WebMain.UI.TestPlansAndRuns.PlannedTestCases;
using SybeNix.WebMain.UI.Bugtracker;

namespace SybeNix.WebMain.UI.TestPlansAndRuns.TestRuns
{
    public partial class PerformTests : AuthenticatedPageBase
    {
        /// <summary>
        /// Casts the base master to the clean master page type so Page_Load can set its footer; a
        /// master of another type makes the cast throw.
        /// </summary>
        public new AuthenticatedCleanMasterPage Master
        {
            get { return (AuthenticatedCleanMasterPage)base.Master; }
        }

        public PerformTestController Controller
        {
            get
            {
                // The key is scoped by UniquePageID, so pages with different UniquePageID values
                // in one session keep separate controllers and positions.
                string cacheKey = this.UniquePageID + ".PerformTests.Controller";
                PerformTestController controller =
                    (PerformTestController)Session[cacheKey];
                if (controller == null)
                {
                    controller = new PerformTestController(WebFormsHost.Current.CurrentProject,
                                                                                  ConvertHelper.ToInt32(Request["run"]), cacheKey);
                    // Initialize runs before the controller is put in session, so later requests
                    // reuse the initialized instance without initializing it again.
                    controller.Initialize();
                    Session[cacheKey] = controller;
                }

                return controller;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Registers the page's client script on every request, postbacks included, under the
            // key "PerformTests".
            System.Web.UI.ScriptManager.RegisterClientScriptInclude(this, GetType(), "PerformTests", ResolveClientUrl("PerformTests.aspx.js.axd"));

            // Placed before doInitialPageLoad so the checks and their redirects are issued before
            // the run's state is changed and stored.
            CheckPageState();
            if (!IsPostBack)
            {
                doInitialPageLoad();
            }
            LocalCss01.Attributes["href"] = ReplaceTilde("~/design/styles-testwizard.css");
            Master.FooterVisible = true;
            Master.FooterHeight = new System.Web.UI.WebControls.Unit("40px");
        }

        protected override void CheckPageState()
        {
            base.CheckPageState();
            // A run without test cases has nothing to perform (the desktop's Continue refuses it with this
            // message): its details page is shown instead.
            TestRun run = WebFormsHost.Current.CurrentProject?.TestRunManager.GetTestRunByID(ConvertHelper.ToInt32(Request["run"]));
            // IsNullOrEmpty guards the count call: a run ID that matches no run skips this check
            // and is left to the controller checks below.
            if (!DBObjectBase.IsNullOrEmpty(run) && run.GetAllPlannedTestCases().Count <= 0)
            {
                SetLoadInfoMessage(Resources.Resources.UI_TestPlansAndRuns_TestRuns_PerformTests_The_test_run_contains_no_test_cases_);
                // Drops the current query parameters and targets the friendly URL ~/testrun/{id},
                // with {id} filled with the run's ID formatted in invariant culture.
                new QueryString { BeforeUrl = "~/testrun/{id}" }.RemoveAllParameters().SetFriendlyParameter("id", run.ID.ToString(System.Globalization.CultureInfo.InvariantCulture)).RedirectIntelligent();
            }
            if (Controller == null)
            {
                SetLoadInfoMessage(Resources.Resources.UI_TestPlansAndRuns_TestRuns_StateLessPerformTests_CheckPageState_Probably_you_have_been_logged_off_);
                RedirectToLogInPage();
            }
            else
            {
                // A controller stays in session with the project it was built for; if the current
                // project has since changed, the page leaves for the package list when packages
                // are allowed, else for the test run list.
                if (WebFormsHost.Current.CurrentProject != null &&
                        WebFormsHost.Current.CurrentProject.UniqueID != Controller.Project.UniqueID)
                {
                    SetLoadInfoMessage(Resources.Resources.UI_TestPlansAndRuns_TestRuns_StateLessPerformTests_CheckPageState_The_current_project_has_been_switched_);
                    string redirectUrl = Entrance.ProjectFeatureChecker.AllowPackages ? "~/packages" : "~/testruns";
                    new QueryString {BeforeUrl = redirectUrl }.RedirectIntelligent();
                }
            }
        }

        private void doInitialPageLoad()
        {
            // Opening the page moves the run into UnderTest; Store is called only when the state
            // actually changes, so reloading a run already under test writes nothing here.
            if (Controller.CurrentTestRun.State != TestRunState.UnderTest)
            {
                Controller.CurrentTestRun.State = TestRunState.UnderTest;
                // An existing start date is kept, so a run re-entered from another state keeps its
                // first start time; only an unset (MinValue) date gets the current local time.
                if (Controller.CurrentTestRun.DateStarted <= DateTime.MinValue)
                    Controller.CurrentTestRun.DateStarted = DateTime.Now;
                Controller.CurrentTestRun.Store();
            }

            // An optional "variant" query value moves the controller to that variant before the
            // controls are filled; a non-integer value is ignored and the current position is
            // kept.
            string variantID = Request["variant"];
            if (variantID != null)
                if (ConvertHelper.IsInt32(variantID))
                    Controller.GoToItem(ConvertHelper.ToInt32(variantID));
            // Filling comes after the jump so the controls show the chosen item, and updateUI
            // comes last because it reads the current item's lock state and index.
            fillGeneralControls();
            fillTestResultComboBox();
            fillDirectJumpComboBox();
            updateUI();
        }

        private void fillGeneralControls()
        {
            // Unit path and title are HTML-encoded because they become label text, while the
            // description goes to the HTML editor as raw HTML.
            TestUnitLabel.Text = HttpUtility.HtmlEncode(Controller.CurrentTestCaseResultItem.PlannedTestCase.PlannedTestUnit
                .VisualPathIntelli);
            TestCasePathLabel.Text = HttpUtility.HtmlEncode(Controller.CurrentTestCaseResultItem.PlannedTestCase.TitleIntelligent);
            HtmlEditControl.Html = Controller.CurrentTestCaseResultItem.DescriptionRaw;
            AttributesControl.CoreLoad(Controller.CurrentTestCaseResultItem);
            SingleBugTicketControl.Initialize(Controller.CurrentTestCaseResultItem);
        }

        private void fillTestResultComboBox()
        {
            // Items are added only while the list is empty, so a second call keeps the existing
            // items and selection.
            if (TestResultComboBox.Items.Count <= 0)
            {
                // The first entry has empty text and the ID of the project's empty result, giving
                // a blank choice ahead of the real results.
                ListEditItem emptyItem =
                    new ListEditItem(string.Empty, TestResult.GetEmpty(WebFormsHost.Current.CurrentProject).ID);
                TestResultComboBox.Items.Add(emptyItem);
                IEnumerable<TestResult> results =
                    WebFormsHost.Current.CurrentProject.TestRunManager.GetAllTestResults().Where(t => t.IsSelectableByEndUser);
                foreach (TestResult result in results)
                {
                    emptyItem = new ListEditItem(result.Title, result.ID);
                    TestResultComboBox.Items.Add(emptyItem);
                    if (result.ID == Controller.CurrentTestCaseResultItem.TestResultID)
                        TestResultComboBox.SelectedItem = emptyItem;
                }
            }
        }

        private void fillDirectJumpComboBox()
        {
            if (DirectJumpComboBox.Items.Count <= 0)
            {
                PlannedTestCaseVariantCollection allItems =
                    Controller.CurrentTestRun.GetAllPlannedTestCaseVariantsDeepFlat(
                        new ItemGetInformation()
                        {
                            AdHocCache = null,
                            IgnoreTestRunCumulationSettings = false,
                            ItemGetMethod = ItemGetMethod.LazyReload
                        });
                int itemCounter = 0;
                foreach (PlannedTestCaseVariant item in allItems)
                {
                    // Each entry shows position/total, estimated duration and title; for example,
                    // the third of 12 variants reads "3/12 [duration] - title", with the duration
                    // text formatted by FormatTimeSpan.
                    ListEditItem newItem = new ListEditItem
                    {
                        Value = item.ID,
                        Text =
                            $"{itemCounter + 1}/{allItems.Count} [{SybeNixStringHelper.FormatTimeSpan(item.PlannedTestCase.TestCaseEstimatedDuration)}] - {item.TitleIntelligent}"
                    };
                    DirectJumpComboBox.Items.Add(newItem);
                    itemCounter++;
                }
            }
            // Set outside the fill guard so the selection follows CurrentVariantIndex on every
            // call; this relies on the list's order matching the controller's variant order.
            DirectJumpComboBox.SelectedIndex = Controller.CurrentVariantIndex;
        }

        protected void OnTestResultAttachmentsNeedPlannedTestCaseResultItem(object sender, EventArgs e)
        {
            // Child controls raise these events to ask for the item they work on, and each answer
            // is the controller's current item at the moment of the request.
            TestResultAttachments.PlannedTestCaseResultItem = Controller.CurrentTestCaseResultItem;
        }

        protected void OnMultiBugTrackerItemsNeedPlannedTestCaseResultItem(object sender, EventArgs e)
        {
            MultiBugTrackerItems.PlannedTestCaseResultItem = Controller.CurrentTestCaseResultItem;
        }

        protected void OnEditBugTrackerItemNeedPlannedTestCaseResultItem(object sender, EventArgs e)
        {
            EditBugTrackerItem.PlannedTestCaseResultItem= Controller.CurrentTestCaseResultItem;
        }

        protected void OnAsyncServerCallback(object source, CallbackEventArgs e)
        {
            // The callback arguments go unchanged to the controller, which decides how to handle
            // them.
            Controller.HandleCallback(e);
        }

        protected void OnDisplayTestCaseCallback(object sender, CallbackEventArgsBase e)
        {
            // Loads the display for whichever variant the controller currently points at when the
            // callback panel refreshes.
            DisplayTestCase.CoreLoad(Controller.CurrentVariant);
        }

        private void updateUI()
        {
            bool visible;
            // With the bug tracker on, only one bug editor is kept: allowing several bugs per test
            // case hides the single-ticket control, otherwise the multi-bug control and its Bugs
            // tab are hidden. With it off, every bug control and the Bugs tab are hidden.
            if (WebFormsHost.Current.BugTrackerModule.IsEnabled)
            {
                if (WebFormsHost.Current.BugTrackerModule.AllowMultipleBugsPerTestCase)
                {
                    SingleBugTicketControl.Visible =
                        false;
                }
                else
                {
                    MultiBugTrackerItems.Visible = ((TabPage) TabControl.TabPages.FindByName("Bugs")).ClientVisible =
                        false;
                }
            }
            else
            {
                visible = false;
                EditBugTrackerItem.Visible = SingleBugTicketControl.Visible = MultiBugTrackerItems.Visible =
                    ((TabPage) TabControl.TabPages.FindByName("Bugs")).ClientVisible = visible;
            }

            // A read-only run locks the result, description, attachment and bug inputs, and the
            // lock check is skipped. An editable run hides the left pane and shows the lock popup
            // with its message when CurrentItemLockInfo says the item cannot be edited.
            if (Controller.IsReadOnly)
            {
                visible = true;
                TestResultComboBox.ReadOnly = HtmlEditControl.ReadOnly 
                    = MultiBugTrackerItems.ReadOnly = TestResultAttachments.ReadOnly = SingleBugTicketControl.ReadOnly = visible;
            }
            else
            {
                if (!Controller.CurrentItemLockInfo.CanEdit)
                {
                    MainLeftContent.ClientVisible = false;
                    LockedItemPopup.ShowOnPageLoad = true;
                    LockedItemErrorMessageLabel.Text = Controller.CurrentItemLockInfo.ErrorMessage;
                }
            }

            // Next is enabled only before the last index and Previous only after the first; with 5
            // variants at index 4, Next is off and Previous on, and with one variant both are off.
            NextButton.ClientEnabled = (Controller.CurrentVariantIndex < (Controller.VariantItemCount - 1));
            PreviousButton.ClientEnabled = (Controller.CurrentVariantIndex > 0);
        }
    }
}
