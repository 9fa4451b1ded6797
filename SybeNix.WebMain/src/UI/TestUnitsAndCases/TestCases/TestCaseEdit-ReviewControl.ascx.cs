/*
 * Edit-page section for a test case's review: a combo box offers the review states, and the most
 * recent review comment is shown as literal text. Each combo box item carries its state's integer
 * value. That value is how the choice is turned back into a state when the page writes to the
 * case. Validation always passes.
 */
using System;
using DevExpress.Web;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.WebForms;
using SybeNix.WebMain.Code.UI;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.WebMain.Code.AppHost;
using Ralvenor.VoyagerLibrary.WebForms.Base;
using SybeNix.WebMain.Code.RepeaterItems.Attributes;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

namespace SybeNix.WebMain.UI.TestUnitsAndCases.TestCases
{
    public partial class TestCaseEditReviewControl : TestCaseEditBaseControl
    {
        protected ASPxComboBox ReviewStateControl;
        protected System.Web.UI.WebControls.Literal ReviewCommentLiteral;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
        public override bool CheckValidate(ref string errorMessage)
        {
            return true;
        }
        /// <summary>
        /// The case's review state, chosen from the states, and its most recent review comment.
        /// </summary>
        public override void FillItemToControls()
        {
            // The four states are added in this fixed order, with their enum descriptions as text.
            // The current state is then selected by its integer value, so it must be one of these
            // four to appear selected.
            foreach (var state in new[] { ReviewItemState.Editing, ReviewItemState.ForReview, ReviewItemState.ReadyToTest, ReviewItemState.Archived })
                ReviewStateControl.Items.Add(StringHelper.GetEnumDescription(state, true), (int)state);
            ReviewStateControl.Value = (int)AssociatedTestCase.ReviewState;
            ReviewCommentLiteral.Text = AssociatedTestCase.ReviewMostRecentComment;
        }
        /// <summary>
        /// The selected value is converted to int and cast back to ReviewItemState, then set
        /// through the IReviewable interface.
        /// </summary>
        public override void FillControlsToItem()
        {
            ((IReviewable)AssociatedTestCase).ReviewState = (ReviewItemState)ConvertHelper.ToInt32(ReviewStateControl.Value);
        }
    }
}
