using SybeNix.RuntimeBase.Code.Collections;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;

namespace SybeNix.Main.TestPlansAndRuns.PlannedTestUnits
{
    /// <summary>
    /// A control for picking planned test suites.
    /// </summary>
    public interface IPlannedTestSuitSelectControl
    {
        /// <summary>
        /// Selected item(s), either one or null
        /// </summary>
        ITree<PlannedTestUnitOrCaseOrVariantHolder> SelectedItems { get; set; }

        /// <summary>
        /// The selected item must have a parent test suit, or not.
        /// </summary>
        bool MustHaveParentTestSuitForTestCase { get; set; }

        /// <summary>
        /// Auto initialize upon focus?
        /// </summary>
        bool AutoInitialize { get; set; }

        /// <summary>
        /// Count of all checks (not visible nodes but all nodes), not implemented so far, but necessary for change detection
        /// </summary>
        int CheckCount { get; }
    }
}
