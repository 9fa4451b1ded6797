using System;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases
{
	/// <summary>
	/// Edit state of a TestCaseReViewItem.
	/// </summary>
	public enum TestCaseReviewItemEditState
	{
		/// <summary>
		/// Editing.
		/// </summary>
		[LocalizableDescription("SR_TestCaseReviewEditState_Editing", typeof(Resources))]
		Editing = 0,
		
		/// <summary>
		/// Ready for Review.
		/// </summary>
		[LocalizableDescription("SR_TestCaseReviewEditState_ForReview", typeof(Resources))]
		ForReview = 1,

		/// <summary>
		/// Ready to use.
		/// </summary>
		[LocalizableDescription("SR_TestCaseReviewEditState_ReadyToTest", typeof(Resources))]
		ReadyToTest = 2,

		/// <summary>
		/// Obsolete.
		/// </summary>
		[LocalizableDescription("SR_TestCaseReviewEditState_Archived", typeof(Resources))]
		Archived = 3
	}
}
