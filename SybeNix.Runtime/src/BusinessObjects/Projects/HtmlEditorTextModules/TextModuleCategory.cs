using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Projects.HtmlEditorTextModules
{
	/// <summary>
	/// Text module category.
	/// </summary>
	public enum TextModuleCategory
	{
		/// <summary>
		/// General text modules.
		/// </summary>
		[LocalizableDescription("TextModuleCategory_General", typeof(Resources))]
		General = 0,

		/// <summary>
		/// For use with test case descriptions.
		/// </summary>
		[LocalizableDescription("TextModuleCategory_TestCases", typeof(Resources))]
		TestCases = 1,

		/// <summary>
		/// For use with result item test cases.
		/// </summary>
		[LocalizableDescription("TextModuleCategory_PlannedTestCaseResultItems", typeof(Resources))]
		PlannedTestCaseResultItems = 2
	}
}
