/*
 * Opens the editor for a reviewable item, chosen by its runtime type, after checking the current
 * user's rights in the current project. A test case opens when the user may view it, and read-only
 * when they may not edit it. A requirement chapter opens only when the user may both view and edit
 * it; otherwise nothing happens. Any other type raises an exception naming the type.
 */
using System;
using static SybeNix.Main.AppHost.MainHost;
using ReqChapterEditHelper = SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.Requirements.EditHelper;
using TestCaseEditHelper = SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestUnitsAndCases.EditHelper;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Main.Reviews;

internal static class ReviewEditHelper
{
	public static void EditReviewable(IReviewable reviewable)
	{
		TestCase? tc = reviewable as TestCase;
		ReqChapter? ch = reviewable as ReqChapter;
		var currentProject = Current.CurrentProject; // MainHost

		if (tc != null)
		{
			var actionController = new TestCaseUserActionsController(currentProject, Current.CurrentUser);
			if (actionController.CanViewTestCase(tc))
				TestCaseEditHelper.EditTestCaseSimple(tc, !actionController.CanEditTestCase(tc));
		}
		else if (ch != null)
		{
			var actionController = new ReqChapterUserActionsController(currentProject, Current.CurrentUser);
			if (actionController.CanViewReqChapter(ch) && actionController.CanEditReqChapter(ch))
				ReqChapterEditHelper.EditReqChapterSimple(ch);
		}
		else
			throw new Exception(string.Format(Resources.UnknownReviewableType, reviewable.GetType()));
	}
}
