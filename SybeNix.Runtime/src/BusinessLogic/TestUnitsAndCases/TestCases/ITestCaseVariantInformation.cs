/*
 * Read-only long and short titles of a test case variant.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases
{
	public interface ITestCaseVariantInformation
	{
		string TitleLong { get; }
		string TitleShort { get; }
	}
}
