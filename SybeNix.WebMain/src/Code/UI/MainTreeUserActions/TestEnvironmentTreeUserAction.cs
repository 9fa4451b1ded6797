/*
 * Carries the edit permission and its URL for a test environment node in the tree.
 */
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Base;

namespace SybeNix.WebMain.Code.UI.MainTreeUserActions
{
    public class TestEnvironmentTreeUserAction : TreeUserActionBase
    {
        #region Properties

        public bool CanEditTestEnvironment { get; set; }

        public string UrlEditTestEnvironment { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public TestEnvironmentTreeUserAction()
        {
            // The edit URL starts as NoClick and CanEditTestEnvironment starts false until
            // assigned.
            UrlEditTestEnvironment = NoClick;
        }

        #endregion
    }
}
