/*
 * Destinations an Excel import can write a value to; each test case destination takes its caption
 * from a LocalizableDescription key in Resources, while Attribute and Quick carry none.
 */
using SybeNix.Runtime.Code.Localization;
using SybeNix.Main.Properties;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Excel
{
    public enum ExcelImportDestinationFieldType
    {
        /// <summary>
        /// Attribute is the first member and therefore the default zero value.
        /// </summary>
        Attribute,

        Quick,

        /// <summary>
        /// The SR_ImportDestinationFieldType_ keys are the same ones the bug tracker import
        /// destinations use with the same Resources type, so both show identical captions.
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

        [LocalizableDescription("SR_ImportDestinationFieldType_Hierarchy", typeof(Resources))]
        Hierarchy,

        /// <summary>
        /// ReqChapterID, value 9, is the one destination here that the bug tracker destination list
        /// does not have.
        /// </summary>
        [LocalizableDescription("SR_ImportDestinationFieldType_ReqChapterID", typeof(Resources))]
        ReqChapterID
    }
}
