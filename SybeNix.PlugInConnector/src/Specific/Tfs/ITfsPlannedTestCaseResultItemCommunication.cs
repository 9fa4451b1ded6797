using System.Windows.Forms;

namespace SybeNix.PlugInConnector.Specific.Tfs
{
    /// <summary>
    /// Used to communicate between our core UI and the TFS integration. In this
    /// interface are only methods which can be called to our Winforms Controls UI.
    /// </summary>
    public interface ITfsPlannedTestCaseResultItemCommunication
    {
        /// <summary>
        /// Get the TFS user control for the given planned test result item.
        /// </summary>
        /// <param name="plannedTestCaseResultItem">The given planned test result item, is normally a <see cref="ITestProtocolDataTestCaseResultItem2" />.</param>
        /// <returns>Return a TFS userControl or <c>null</c> if not available.</returns>
        Control GetPlannedTestCaseResultItemTfsEditControl (object plannedTestCaseResultItem);

        /// <summary>
        /// Notify that everything has been loaded for the given planned test result item.
        /// </summary>
        /// <param name="plannedTestCaseResult">The planned test result item, is  normally a <see cref="ITestProtocolDataTestCaseResultItem2" />.</param>
        /// <param name="plannedTestCaseResultItemUserControl">User control.</param>
        void NotifyLoaded (object plannedTestCaseResult, Control plannedTestCaseResultItemUserControl);

        /// <summary>
        /// Notify that the testResult in this planned test result item has been changed from passed to failed or so.
        /// </summary>
        /// <param name="testResult">The new test result value.</param>
        /// <param name="plannedTestCaseResultItemUserControl">User control for them planned test result item entry.</param>
        void NotifyTestResultChanged (object testResult, Control plannedTestCaseResultItemUserControl);

        /// <summary>
        /// Notify the plugin that a value in the given plannedTestCaseResult or its user control has been changed.
        /// </summary>
        /// <param name="plannedTestCaseResultItem">The properties for the given test case result. Is
        /// normally an implementation of <see cref="ITestProtocolDataTestCaseResultItem2" />.</param>
        /// <param name="plannedTestCaseResultItemUserControl">The user control in use.</param>
        void NotifyStored (object plannedTestCaseResultItem, Control plannedTestCaseResultItemUserControl);
    }
}
