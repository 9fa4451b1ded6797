using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;

namespace SybeNix.Main.TestUnitsAndCases.TestCases.Select
{
    /// <summary>
    /// A control for picking one test case.
    /// </summary>
    public interface ITestCaseSelectControl
    {
        /// <summary>
        /// Selected item(s), either one or null
        /// </summary>
        TestCaseHolder SelectedItem { get; set; }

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
