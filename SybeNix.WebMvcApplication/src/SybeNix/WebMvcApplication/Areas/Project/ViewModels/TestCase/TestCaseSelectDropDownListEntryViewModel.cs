/*
 * Describes one entry of a test case selection drop-down, either a group or an item, with nesting
 * level, text and state colour.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase
{
	public sealed class TestCaseSelectDropDownListEntryViewModel
	{
		public bool IsGroup { get; set; }

		public int Key { get; set; }

		public int Level { get; set; }

		public string Value { get; set; }
		public string HexColor { get; set; }
		public string StateInfo { get; set; }
		public bool ShowStateColor { get; set; }
		public string ShowStateColorBool { get; set; }
	}
}
