/*
 * Carries the edit and delete permissions and their URLs for a test case node.
 * TestCaseTreeListItem gets this from the factory and stores its JSON in the node's UAC value.
 */
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Base;

namespace SybeNix.WebMain.Code.UI.MainTreeUserActions
{
    public class TestCaseTreeUserAction : TreeUserActionBase
    {
        #region Properties

        public bool CanEditTestCase { get; set; }

        public string UrlEditTestCase { get; set; }

        public bool CanDeleteTestCase { get; set; }

        public string UrlDeleteTestCase { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public TestCaseTreeUserAction()
        {
            // Both URLs start as NoClick and both flags start false until assigned.
            UrlDeleteTestCase = NoClick;
            UrlEditTestCase = NoClick;
        }

        #endregion
    }
}
