/*
 * Exposes two settings of an embedded DevExpress popup so a hosting page can set its client-side
 * instance name and close handler.
 */
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.WebMain.Code.Base;

namespace SybeNix.WebMain.UI.TestPlansAndRuns.TestRuns
{
    public partial class ConfirmFinishTestRun : SybeNixUserControlBase
    {
        #region Properties

        public string DialogClientInstanceName
        {
            get => ConfirmCloseFinishPopupControl.ClientInstanceName;
            set => ConfirmCloseFinishPopupControl.ClientInstanceName = value;
        }

        /// <summary>
        /// Client script run on the popup's CloseUp event; setting it replaces whatever handler the
        /// markup held.
        /// </summary>
        public string DialogClosed
        {
            get => ConfirmCloseFinishPopupControl.ClientSideEvents.CloseUp;
            set => ConfirmCloseFinishPopupControl.ClientSideEvents.CloseUp = value;
        }
        #endregion Properties
    }
}
