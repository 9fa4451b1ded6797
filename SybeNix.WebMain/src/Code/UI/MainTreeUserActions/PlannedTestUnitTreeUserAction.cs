/*
 * Carries the delete permission and URL for a planned test unit node. CanDeletePlannedTestUnit
 * starts false by default.
 */
using SybeNix.WebMain.Code.UI.MainTreeUserActions.Base;

namespace SybeNix.WebMain.Code.UI.MainTreeUserActions
{
    public class PlannedTestUnitTreeUserAction : TreeUserActionBase
    {
        #region Properties

        public bool CanDeletePlannedTestUnit { get; set; }

        public string UrlDeletePlannedTestUnit { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Constructor
        /// </summary>
        public PlannedTestUnitTreeUserAction()
        {
            // The URL holds NoClick until a caller assigns it.
            UrlDeletePlannedTestUnit = NoClick;
        }

        #endregion
    }
}
