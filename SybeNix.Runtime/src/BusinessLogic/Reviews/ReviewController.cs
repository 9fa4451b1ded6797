/*
 * Renders an object's review history as plain text. CreateFullReview gets the items from the
 * project's review manager and joins one block per item, each opened by a dashed rule.
 * formatOneItem writes the reviewer, date, state change and any comment for one item.
 */
using System;
using System.Text;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Reviews;

public class ReviewController
{
	public string CreateFullReview(IReviewable reviewable)
	{
		// Null objects and objects without a positive review item ID get the dash placeholder.
		if (reviewable == null || reviewable.ReviewItemID <= 0)
		{
			return "–";
		}
		ReviewItemCollection reviewItems = ((DBObjectBase)reviewable).Project.ReviewManager.GetReviewItems(reviewable);
		StringBuilder stringBuilder = new StringBuilder();
		foreach (ReviewItem item in reviewItems)
		{
			// The blank-line separator goes only between blocks, never before the first.
			if (stringBuilder.Length > 0)
			{
				stringBuilder.Append(getSeparator());
			}
			stringBuilder.AppendLine("----------------------------");
			stringBuilder.Append(formatOneItem(item));
		}
		// Trim drops the trailing newline, and an empty history also yields the dash.
		string text = stringBuilder.ToString().Trim();
		if (text.Length <= 0)
		{
			return "–";
		}
		return text;
	}

	public static string formatOneItem(ReviewItem item)
	{
		StringBuilder stringBuilder = new StringBuilder();
		User userByID = item.Project.UserManager.GetUserByID(item.ReviewUserID);
		stringBuilder.AppendLine($"{(userByID == null ? string.Format(Resources.User0, item.ReviewUserID) : userByID.NameIntelli)} / {item.ReviewDate:g} / {item.PreviousReviewState.GetEnumDescription(true)} → {item.ReviewState.GetEnumDescription(true)}");
		if (!string.IsNullOrWhiteSpace(item.ReviewComment))
		{
			stringBuilder.AppendLine();
			stringBuilder.AppendLine(item.ReviewComment);
		}
		return stringBuilder.ToString();
	}

	private static string getSeparator()
	{
		return $"{Environment.NewLine}{Environment.NewLine}";
	}
}
