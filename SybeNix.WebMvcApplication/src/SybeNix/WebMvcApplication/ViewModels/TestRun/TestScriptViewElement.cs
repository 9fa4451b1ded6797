using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.ExceptionHandling;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Common.Settings;
using Ralvenor.VoyagerLibrary.Data.WinForms;
using Ralvenor.VoyagerLibrary.Graphics;
using Ralvenor.VoyagerLibrary.Logging;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.DataProviders;
using SybeNix.Runtime.Code.BusinessLogic.DataProviders.WebBrowser;
using SybeNix.Runtime.Code.BusinessLogic.ITestCase;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Software;
using SybeNix.Runtime.Code.BusinessLogic.TestRun;
using SybeNix.WebMvcApplication.Code.AppHost;
using SybeNix.WebMvcApplication.Code.ExceptionHandling;
using SybeNix.WebMvcApplication.Code.Helper;
using SybeNix.WebMvcApplication.ViewModels.Project;
using SybeNix.Runtime.Code.BusinessLogic.DataProviders.WebBrowser.BrowserSelection;

namespace SybeNix.WebMvcApplication.ViewModels.TestRun
{
    /// <summary>
    /// Enumeration of the type of navigation to carry out inside TestRunJumpToTestScriptView.
    /// </summary>
    public enum NavigationDirection
    {
        /// <summary>
        /// The next test script.
        /// </summary>
        Next,
        /// <summary>
        /// The previous test script.
        /// </summary>
        Prev,
        /// <summary>
        /// No further navigation inside the test run.
        /// </summary>
        None,
        /// <summary>
        /// The newer callers' name for None: stay on the current test script.
        /// </summary>
        Current = None,
    }

    /// <summary>
    /// The position of the test script inside the current test run object recursive structure.
    /// </summary>
    public enum TestCasePosition
    {
        /// <summary>
        /// The test script is located at the beginning of hierarchy level 1, e.g. the first test script is located in this position.
        /// </summary>
        First,
        /// <summary>
        /// The test script is located at the end of hierarchy level 1, e.g. the last test script is located in this position.
        /// </summary>
        Last,
        /// <summary>
        /// The test script is located in the middle of hierarchy level 1.
        /// </summary>
        Middle,
        /// <summary>
        /// The test script has no successors or predecessors to handle, e.g. the only test script lies in this position.
        /// </summary>
        FirstAndLast,
    }
}
