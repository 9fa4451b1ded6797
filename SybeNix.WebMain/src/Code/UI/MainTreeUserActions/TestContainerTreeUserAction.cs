/*
 * Carries the permissions and URLs for adding a child container or a test plan under a test
 * container node. TestContainerTreeListItem serializes it into the node's UAC value.
 */
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Base;

namespace SybeNix.WebMain.Code.UI.MainTreeUserActions
{
    public class TestContainerTreeUserAction : TreeUserActionBase
    {
        #region Properties

        public bool CanAddNewTestContainerToTestContainer { get; set; }

        public string UrlAddNewTestContainerToTestContainer { get; set; }

        public bool CanAddNewTestPlanToTestContainer { get; set; }

        public string UrlAddNewTestPlanToTestContainer { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public TestContainerTreeUserAction()
        {
            // Both add URLs start as the base NoClick value; the matching Can flags start false.
            UrlAddNewTestContainerToTestContainer = NoClick;
            UrlAddNewTestPlanToTestContainer = NoClick;
        }

        #endregion
    }
}
