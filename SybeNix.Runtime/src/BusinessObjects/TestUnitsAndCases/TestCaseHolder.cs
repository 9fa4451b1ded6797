/*
 * Wraps a TestCase so it can be shown and handled as an ITitle. Both title properties and ToString
 * read through to the wrapped test case, and the debugger display shows TitleIntelligent.
 */
using System.Diagnostics;

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases
{
	using TestCases;

	[DebuggerDisplay("'{TitleIntelligent}'")]
	public class TestCaseHolder : ITitle
	{
		/*##################################################################################*/

		private readonly TestCase _testCase;

		/*##################################################################################*/

		public TestCaseHolder(TestCase testCase)
		{
			_testCase = testCase;
		}

		/*##################################################################################*/

		public TestCase TestCase
		{
			get { return _testCase; }
		}

		#region Implementation of ITitle

		public string Title
		{
			get { return TestCase.Title; }
			// Titles are read-only through the holder, and any assignment throws. A rename has to
			// go to the wrapped TestCase itself.
			set { throw new System.NotSupportedException(); }
		}

		public string TitleIntelligent
		{
			get { return TestCase.TitleIntelligent; }
		}

		#endregion

		/*##################################################################################*/

		public override string ToString()
		{
			return TitleIntelligent;
		}

		/*##################################################################################*/
	}
}
