using System.ComponentModel;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Main.Properties;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.BugTracker
{
    /// <summary>
    /// Target fields for bug tracker import; Attribute and Quick have no localized text.
    /// </summary>
    public enum BugTrackerImportIntoTestCasesDestinationFieldType
    {
        Attribute,

        Quick,

        /// <summary>
        /// Localized texts are shared with the Excel import enum.
        /// </summary>
        [LocalizableDescription("SR_ImportDestinationFieldType_TestCaseName", typeof(Resources))]
        TestCaseName,

        [LocalizableDescription("SR_ImportDestinationFieldType_TestCaseEstimatedDuration", typeof(Resources))]
        TestCaseEstimatedDuration,

        [LocalizableDescription("SR_ImportDestinationFieldType_TestCasePrerequisites", typeof(Resources))]
        TestCasePrerequisites,

        [LocalizableDescription("SR_ImportDestinationFieldType_TestCaseTestSteps", typeof(Resources))]
        TestCaseTestSteps,

        [LocalizableDescription("SR_ImportDestinationFieldType_TestCaseExpectedResults", typeof(Resources))]
        TestCaseExpectedResults,

        [LocalizableDescription("SR_ImportDestinationFieldType_TestCaseDescription", typeof(Resources))]
        TestCaseDescription,

        /// <summary>
        /// Places the test case in the test suite hierarchy.
        /// </summary>
        [LocalizableDescription("SR_ImportDestinationFieldType_Hierarchy", typeof(Resources))]
        Hierarchy,

        // The names the wizard's check of known destinations switches on (so they are members): the destination each
        // stands for. Remarks has no test case field of its own and stands with Hierarchy, which the import places
        // itself.
        [Browsable(false)] Name = TestCaseName,
        [Browsable(false)] Description = TestCaseDescription,
        [Browsable(false)] ExpectedResult = TestCaseExpectedResults,
        [Browsable(false)] Preconditions = TestCasePrerequisites,
        [Browsable(false)] ExecutionSteps = TestCaseTestSteps,
        [Browsable(false)] Remarks = Hierarchy
    }

    public static class BugTrackerImportIntoTestCasesDestinationFieldTypeNames
    {
        extension(BugTrackerImportIntoTestCasesDestinationFieldType)
        {
            // A mapping that creates a new attribute has the Attribute destination.
            public static BugTrackerImportIntoTestCasesDestinationFieldType CreateNewAttribute => BugTrackerImportIntoTestCasesDestinationFieldType.Attribute;
        }
    }
}
