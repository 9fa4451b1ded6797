/*
 * Lets a reviewer set a test case's review state and record a comment, then saves both through a
 * client callback. On the first request the status combo is filled with two review states and the
 * editing controls are disabled. The callback reads a JSON parameter holding comment, status and
 * test case ID. It writes the new state and the formatted comment onto the test case, then stores
 * the test case and a new review item.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using Microsoft.AspNet.FriendlyUrls;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.WebMain.Code.Base;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

namespace SybeNix.WebMain.UI.MainWindow.Reviews
{
	public partial class TestCaseReviewDetailControl : SybeNixUserControlBase
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			// The status items are added only on the first request, so postbacks do not add the
			// two states again.
			if (!IsPostBack)
			{
				initialize();
			}
		}

		private void initialize()
		{
			// Each item's value is the enum's integer, which the callback casts back to
			// ReviewItemState, so text and value come from the same enum member.
			TestCaseEditReviewStatusControl.Items.Add(
				StringHelper.GetEnumDescription(ReviewItemState.IN_ACCEPTANCE, true),
				ConvertHelper.ToInt32(ReviewItemState.IN_ACCEPTANCE));
			TestCaseEditReviewStatusControl.Items.Add(
				StringHelper.GetEnumDescription(ReviewItemState.IN_WORK, true),
				ConvertHelper.ToInt32(ReviewItemState.IN_WORK));
			EnableControls(false);
		}

		protected void TestCaseEditReviewCallback_Callback(object source, CallbackEventArgs e)
		{
			var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
			// The parameter must be a JSON object; the deserialized dictionary is read by the
			// exact keys "comment", "status" and "testCaseID", and a status of the IN_WORK integer
			// becomes ReviewItemState.IN_WORK again.
			dynamic obj = serializer.DeserializeObject(e.Parameter);
			string comment = obj["comment"] as string;
			int status = ConvertHelper.ToInt32(obj["status"]);
			int testCaseId = ConvertHelper.ToInt32(obj["testCaseID"]);
			var user = WebFormsHost.Current.CurrentProject.Settings.CurrentUser;
			var testCase = WebFormsHost.Current.CurrentProject.TestCaseManager.GetTestCaseByID(testCaseId);
			((IReviewable)testCase).ReviewState = (ReviewItemState) status;
			// The review item is built after the state change, and its formatted text becomes the
			// test case's most recent comment before either object is stored.
			var reviewItem = new ReviewItem
			{
				ObjectID = testCase.ID,
				ObjectType = ((IReviewable)testCase).ReviewItemTableName,
				ReviewComment = comment,
				ReviewDate = DateTime.Now,
				ReviewUserID = user.ID,
				OwningManager = testCase.OwningManager
			};
			((IReviewable)testCase).ReviewMostRecentComment = ReviewController.formatOneItem(reviewItem);
			// The test case, carrying its new state and comment, is stored first, and the review
			// item is stored after it.
			testCase.Store();
			reviewItem.Store();
		}

		private void EnableControls(bool value)
		{
			TestCaseEditReviewStatusControl.ClientEnabled = value;
			TestCaseEditReviewCommentControl.ClientEnabled = value;
			CmdSave.ClientEnabled = value;
		}
	}
}
