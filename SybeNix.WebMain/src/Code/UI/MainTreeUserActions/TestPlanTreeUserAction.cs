/*
 * Carries the permission and URL for starting a new test run from a test plan.
 * TestPlanTreeListItem and TestTemplateTreeItem both serialize it into their UAC values.
 */
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Base;

namespace SybeNix.WebMain.Code.UI.MainTreeUserActions
{
    public class TestPlanTreeUserAction : TreeUserActionBase
    {
        #region Properties

        public bool CanStartNewTestRunOnTestPlan { get; set; }

        public string UrlStartNewTestRunOnTestPlan { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public TestPlanTreeUserAction()
        {
            // The start URL holds NoClick until assigned.
            UrlStartNewTestRunOnTestPlan = NoClick;
        }

        #endregion
    }
}
