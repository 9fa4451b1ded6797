using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.Common;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases
{
	/// <summary>
	/// Defines interface for a collection that is able to calculate
	/// it's childs' descendents.
	/// </summary>
	public interface IPlannedTestCaseVariantsDeepProvider
	{
		#region Methods (2)

		/// <summary>
		/// Returns the "Variants" of all descedent <see cref="PlannedTestCase">PlannedTestCases</see>
		/// flat, i.e.
		/// - TestUnit
		///   - TestCase ABC
		///     - TestCase DEF
		/// As a dataset this would be:
		/// </summary>
		/// <param name="itemGetInformation">Item Get Information.</param>
		/// <returns></returns>
		PlannedTestCaseVariantCollection GetAllPlannedTestCaseVariantsDeepFlat(ItemGetInformation itemGetInformation);


		/// <summary>
		/// Returns the "Variants" of all descedent <see cref="PlannedTestCase">PlannedTestCases</see>
		/// flat, i.e.
		/// - TestUnit
		///   - TestCase ABC
		///     - TestCase DEF
		/// As a dataset this would be:
		/// </summary>
		/// <param name="itemGetInformation">Item Get Information.</param>
		/// <param name="addNotTestedOnesToo">If true, also adds not tested testcases.</param>
		/// <returns></returns>
		PlannedTestCaseResultItemCollection GetAllPlannedTestCaseResultItemsDeepFlat(ItemGetInformation itemGetInformation,
			bool addNotTestedOnesToo);
		#endregion Methods
	}
}
