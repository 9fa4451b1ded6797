/*
 * Wraps a test run for lists. It exposes the state description, cumulated result name, name and
 * full path, plus three permission flags. Each flag builds a new TestRunController for the current
 * project. It asks whether the project's current user may continue, finish or view the run. Every
 * read repeats the check against the host's current project and user.
 */
using SybeNix.WebMain.Code.RepeaterItems.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.WebMain.Code.AppHost;

namespace SybeNix.WebMain.Code.RepeaterItems.TestPlansAndRuns
{
    public class TestRunRepeaterItem : RepeaterItemBase<TestRunRepeaterItem, TestRun>
    {
        public string State
        {
            get { return StringHelper.GetEnumDescription(Item.State, true); }
        }

        public bool CanContinue
        {
            get
            {
                // Nothing is cached, so binding this flag for many rows creates one controller per
                // row and per read.
                var testRunController = new TestRunController(WebFormsHost.Current.CurrentProject);
                return testRunController.CanUserContinueTestRun
                (
                    WebFormsHost.Current.CurrentProject.Settings.CurrentUser,
                    Item
                );
            }
        }

        public bool CanFinish
        {
            get
            {
                var testRunController = new TestRunController(WebFormsHost.Current.CurrentProject);
                return testRunController.CanUserFinishTestRun
                (
                    WebFormsHost.Current.CurrentProject.Settings.CurrentUser,
                    Item
                );
            }
        }

        public bool CanDetails
        {
            get
            {
                var testRunController = new TestRunController(WebFormsHost.Current.CurrentProject);
                return testRunController.CanUserViewDetails
                (
                    WebFormsHost.Current.CurrentProject.Settings.CurrentUser,
                    Item
                );
            }
        }

        public string Result
        {
            get { return Item.CumulatedResultName; }
        }

        public string Name
        {
            get { return Item.Name; }
        }

        public string Path
        {
            get { return Item.FullVisualParentPath; }
        }
    }

    /// <summary>
    /// Typed list of test run items; its IEnumerable constructor passes the items to the base
    /// class, which may sort them.
    /// </summary>
    public class TestRunRepeaterItemCollection : RepeaterItemCollectionBase<TestRunRepeaterItem, TestRun>
    {
        public TestRunRepeaterItemCollection() { }

        public TestRunRepeaterItemCollection(System.Collections.Generic.IEnumerable<TestRunRepeaterItem> items)
            : base(items)
        { }
    }
}
