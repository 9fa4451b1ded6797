/*
 * Carries the permission and URL for continuing a test run. TestRunTreeListItem serializes it into
 * the node's UAC value.
 */
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Base;

namespace SybeNix.WebMain.Code.UI.MainTreeUserActions
{
    public class TestRunTreeUserAction : TreeUserActionBase
    {
        #region Properties

        public bool CanContinueTestRun { get; set; }

        public string UrlContinueTestRun { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public TestRunTreeUserAction()
        {
            // The continue URL starts as NoClick and CanContinueTestRun as false until assigned.
            UrlContinueTestRun = NoClick;
        }

        #endregion
    }
}
