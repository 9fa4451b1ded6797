/*
 * Declares flat lists of planned test case variants and result items gathered deeply, both driven
 * by an ItemGetInformation.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
    public interface IPlannedTestCaseVariantsDeepProvider
    {
        PlannedTestCaseVariantCollection GetAllPlannedTestCaseVariantsDeepFlat(
            ItemGetInformation itemGetInformation);

        /// <summary>
        /// addNotTestedOnesToo chooses whether not-tested items are added to the result items.
        /// </summary>
        PlannedTestCaseResultItemCollection GetAllPlannedTestCaseResultItemsDeepFlat(
            ItemGetInformation itemGetInformation, AddNotTestedOnesToo addNotTestedOnesToo);
    }
}
