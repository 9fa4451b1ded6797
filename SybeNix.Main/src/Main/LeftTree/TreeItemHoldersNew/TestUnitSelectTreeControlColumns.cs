/*
 * Columns of a test unit select tree, each taking its caption from a LocalizableDescription key
 * looked up in Resources.
 */
using SybeNix.Runtime.Code.Localization;
using SybeNix.Main.Properties;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew
{
    // ReSharper disable once InconsistentNaming
    public enum TestUnitSelectTreeControlColumns
    {
        [LocalizableDescription("NameColumn", typeof(Resources))]
        NameColumn,

        /// <summary>
        /// Keys do not always match member names: LastTest uses LastTestColumn and LastTester uses
        /// LastTesterColumn, while the last three match exactly.
        /// </summary>
        [LocalizableDescription("LastTestColumn", typeof(Resources))]
        LastTest,

        [LocalizableDescription("LastTesterColumn", typeof(Resources))]
        LastTester,

        [LocalizableDescription("UsedInTestRun", typeof(Resources))]
        UsedInTestRun,

        [LocalizableDescription("TestRunSuccess", typeof(Resources))]
        TestRunSuccess,

        [LocalizableDescription("LastTestRun", typeof(Resources))]
        LastTestRun
    }
}
