/*
 * Carries the permissions and URLs for adding a test container or a test plan at the root of the
 * test plan tree.
 */
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Base;

namespace SybeNix.WebMain.Code.UI.MainTreeUserActions
{
    public class TestPlanRootTreeUserAction : TreeUserActionBase
    {
        #region Properties

        public bool CanAddTestContainerToTestPlanRoot { get; set; }

        public string UrlAddTestContainerToTestPlanRoot { get; set; }

        public bool CanAddTestPlanToTestPlanRoot { get; set; }

        public string UrlAddTestPlanToTestPlanRoot { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public TestPlanRootTreeUserAction()
        {
            // Both add URLs start as NoClick, and both Can flags start false until assigned.
            UrlAddTestContainerToTestPlanRoot = NoClick;
            UrlAddTestPlanToTestPlanRoot = NoClick;
        }

        #endregion
    }
}
