namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases
{
    /// <summary>
    /// Defines an interface for item that have a TestCaseVariantInformation
    /// field.
    /// </summary>
	public interface ITestCaseVariantInformation
	{
		#region Properties (2)

		/// <summary>
		/// Title length (including number) of the base test case.
		/// </summary>
		string TitleLong { get; }


		/// <summary>
		/// Title (short) of the base test case.
		/// </summary>
		string TitleShort { get; }
		#endregion Properties
	}
}
