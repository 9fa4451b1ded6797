/*
 * Rules for a test case dependency, numbered 0 to 2 by declaration order.
 */
using System.ComponentModel;
namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases
{
	public enum TestCaseDependencyRule
	{
		Hint,
		RequireSuccess, 
		RequireNonFailure,

		/// <summary>
		/// None is a non-browsable alias that equals Hint (0), and MustPass equals RequireSuccess
		/// (1).
		/// </summary>
		[Browsable(false)]
		None = Hint,

		[Browsable(false)]
		MustPass = RequireSuccess
	}
}
