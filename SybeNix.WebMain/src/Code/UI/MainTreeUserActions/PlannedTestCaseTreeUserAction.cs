/*
 * Carries the add-test-case permission and its URL for a planned test case node. CanAddTestCase
 * starts false, as bool properties do.
 */
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Base;

namespace SybeNix.WebMain.Code.UI.MainTreeUserActions
{
    public class PlannedTestCaseTreeUserAction : TreeUserActionBase
    {
        #region Properties

        public bool CanAddTestCase { get; set; }

        public string UrlAddTestCase { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public PlannedTestCaseTreeUserAction()
        {
            // The URL holds the base class's NoClick value until assigned.
            UrlAddTestCase = NoClick;
        }

        #endregion
    }
}
